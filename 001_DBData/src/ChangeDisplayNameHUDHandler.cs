/*
 * Shows a panel for changing the display name. Open records whether the panel may be cancelled and
 * sets the callback, ChangeName sends the input to UserSocial, and Close undoes the back-button
 * setup that Open made.
 */
using UnityEngine;
using TMPro;
using System;

public class ChangeDisplayNameHUDHandler : MVCElement
{
    public GameObject m_closeButton;
    public GameObject m_invalidName;

    public TMP_InputField m_inputfield;

    public Action<bool> m_nameChanged;

    private bool m_canCancel;

    /// <summary>
    /// A panel that can't be cancelled blocks the back button until Close; one that can be
    /// cancelled makes the back button call Close.
    /// </summary>
    public void Open(bool canCancel, Action<bool> nameChanged)
    {
        m_canCancel = canCancel;
        m_nameChanged = nameChanged;
        if (!m_canCancel)
        {
            app.hudManager.interactionManager.BlockBackButton = true;
        }
        else {
            app.hudManager.interactionManager.AddBackButtonPriority(Close);
        }
        gameObject.SetActive(true);
        m_closeButton.SetActive(canCancel);
    }

    public void ChangeName()
    {
        // Input that is blank or only whitespace is ignored, but the untrimmed text is what gets
        // sent.
        if (!string.IsNullOrEmpty(m_inputfield.text.Trim()))
        {
            UserSocial.ChangeDisplayName(m_inputfield.text, (changed) => {
                if (changed)
                {
                    // The panel is closed before the callback runs, so the callback sees it
                    // already hidden.
                    Close();
                    m_nameChanged.Invoke(changed);
                }
                else
                {
                    m_inputfield.text = string.Empty;
                    if (m_invalidName != null) {
                        m_invalidName.SetActive(true);
                    }
                }
            });
        }
    }

    public void Close()
    {
        if (!m_canCancel)
        {
            app.hudManager.interactionManager.BlockBackButton = false;
        }
        // Runs in both modes; for a panel that can't be cancelled, nothing was registered, so this
        // has nothing to remove.
        app.hudManager.interactionManager.RemoveBackButtonPriority(Close);
        gameObject.SetActive(false);
    }
}
