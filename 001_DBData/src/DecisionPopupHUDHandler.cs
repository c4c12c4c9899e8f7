/*
 * Shows a localized two-choice popup and reports the chosen button through a callback. SetupOpen
 * translates the four text keys, activates the popup and stores the callback. AnswerButton passes
 * the choice to that callback and then hides the popup.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DecisionPopupHUDHandler : MVCElement
{
    public TextMeshProUGUI m_txTitle;
    public TextMeshProUGUI m_txQuestion;
    public TextMeshProUGUI m_txAccept;
    public TextMeshProUGUI m_txReject;
    private System.Action<bool> m_AnswerAction;

    public void SetupOpen(string title, string question, string accept, string reject, System.Action<bool> answerCB = null)
    {
        m_txTitle.text = Localization.Instance.GetText(title);
        m_txQuestion.text = Localization.Instance.GetText(question);
        m_txAccept.text = Localization.Instance.GetText(accept);
        m_txReject.text = Localization.Instance.GetText(reject);

        gameObject.Activate();

        // When answerCB is null, the previously stored callback stays in place and receives the
        // next answer.
        if (answerCB != null)
        {
            m_AnswerAction = answerCB;
        }
    }

    void Close()
    {
        gameObject.Deactivate();
    }

    /// <summary>
    /// The callback runs before Close, while the popup is still active.
    /// </summary>
    public void AnswerButton(bool answer)
    {
        if (m_AnswerAction != null)
        {
            m_AnswerAction(answer);
        }
        Close();
    }
}
