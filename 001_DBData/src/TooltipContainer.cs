/*
 * Shows a tooltip by activating its mask, the HUD's tooltip overlay and the contextual objects and
 * texts, and hides it again in Close. OpenTooltip hooks Close to the overlay's click and to the
 * back-button priority.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TooltipContainer : MVCElement
{
    [SerializeField] List<GameObject> m_contextualObjects;
    [SerializeField] GameObject m_tooltipMask;
    [SerializeField] List<TextMeshProUGUI> m_contextualTexts;
    [SerializeField] List<string> m_contextualLocalization;

    public void OpenTooltip()
    {
        m_tooltipMask.Activate();
        app.hudManager.bgOverlayTooltip.Activate();
        app.hudManager.bgOverlayTooltip.GetComponent<Button>().onClick.AddListener(Close);
        app.hudManager.interactionManager.AddBackButtonPriority(Close);

        for (int i = 0; i < m_contextualObjects.Count; i++)
        {
            m_contextualObjects[i].Activate();
        }

        for (int i = 0; i < m_contextualTexts.Count; i++)
        {
            m_contextualTexts[i].gameObject.Activate();
            // m_contextualLocalization is read at the same index as m_contextualTexts, so it needs
            // at least as many keys as there are texts.
            m_contextualTexts[i].text = Localization.Instance.GetText(m_contextualLocalization[i]);
        }
    }

    public void Close()
    {
        // The mask, overlay and contextual objects are deactivated, and the text objects stay
        // active.
        m_tooltipMask.Deactivate();
        app.hudManager.bgOverlayTooltip.Deactivate();

        for (int i = 0; i < m_contextualObjects.Count; i++)
        {
            m_contextualObjects[i].Deactivate();
        }
    }
}
