/*
 * Carries a rank change as an upper message: the constructor stores show time, division and both
 * ranks, and CreateView instantiates the prefab and hands those values to its ChangeRankUpMsgHUD
 * component, which the prefab must carry.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class ChangeRankUpMsg : UpperMessage
{
    int m_division;
    int m_rank;
    int m_previousRank;

    public ChangeRankUpMsg(float showTime, int division, int rank, int previousRank)
    {
        ShowTimer = showTime;
        m_division = division;
        m_rank = rank;
        m_previousRank = previousRank;
    }

    public override UpperMessage.TypeEnum Type { get { return UpperMessage.TypeEnum.ChangeRank; } }

    public override GameObject CreateView(GameObject prefab)
    {
        m_gameObject = GameObject.Instantiate(prefab);
        ChangeRankUpMsgHUD changeRankHUD = m_gameObject.GetComponent<ChangeRankUpMsgHUD>();
        changeRankHUD.Setup(m_division, m_rank, m_previousRank);
        return m_gameObject;
    }

}
