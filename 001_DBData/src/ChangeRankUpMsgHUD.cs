/*
 * Shows a rank-change banner with the division's crown, the new and previous ranks and an up or
 * down message, then plays the matching animation after a delay.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class ChangeRankUpMsgHUD : MVCElement
{
    [SerializeField]
    private Image m_crown;

    [SerializeField]
    private TextMeshProUGUI m_message;

    [SerializeField]
    private TextMeshProUGUI m_rankText;

    [SerializeField]
    private TextMeshProUGUI m_PreviousRankText;

    [SerializeField]
    private Animator m_animator;

    public void Setup(int division, int rank, int previousRank)
    {
        m_crown.sprite = app.inGameObjectReferences.leaderboardDivisions[division].crownSprite;
        // Ranks arrive zero-based and are displayed one-based, so rank 0 shows as 1.
        m_rankText.text = (rank+1).ToString();
        m_PreviousRankText.text = (previousRank + 1).ToString();
        // A smaller rank number is an improvement: rank 2 coming from 5 shows rankUp, while equal
        // ranks fall into the rankDown branch.
        if(rank < previousRank)
        {
             m_message.text = Localization.Instance.GetText("message_upper_rankUp");
        }
        else
        {
            m_message.text = Localization.Instance.GetText("message_upper_rankDown");
        }
        

        this.ExecuteDelayed(() =>
        {
            if (rank < previousRank)
            {
                m_animator.SetTrigger("ShowUp");
            }
            else
            {
                m_animator.SetTrigger("ShowDown");
            }

        }, 2);
    }
}
