/*
 * Fills one row of a friends leaderboard with rank, name, star count, picture and an optional
 * global rank, or an empty placeholder that keeps only the rank. Both fill methods reset the
 * background to the same fixed colour, and the array of items to hide is switched on or off to
 * move between the filled and empty layouts.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class FriendLeadeboardItem : MonoBehaviour
{
    [SerializeField] UserPictureHUD m_picture;
    [SerializeField] TextMeshProUGUI m_displayName;
    [SerializeField] TextMeshProUGUI m_starText;
    [SerializeField] TextMeshProUGUI m_rankNumber;
    [SerializeField] TextMeshProUGUI m_globalRank;
    [SerializeField] TextMeshProUGUI m_emptyMessageText;
    [SerializeField] Image m_backgroundImage;
    [SerializeField] GameObject[] m_itemsToHideOnEmpty;


    public void FillData(int rank, int exp, DBData.SocialInfo socialInfo, bool isVIP, int globalRank = 0)
    {
        SetBgColor(new Color(1f, 0.8745098f, 0.6392157f));

        // Re-shows the items FillEmptyData hid, since a row can be reused after being shown empty.
        for (int i = 0; i < m_itemsToHideOnEmpty.Length; i++)
        {
            m_itemsToHideOnEmpty[i].Activate();            
        }

        m_emptyMessageText.gameObject.Deactivate();
        m_rankNumber.text = rank.ToString();
        m_displayName.text = NameFormatter.SupressLastName(socialInfo.DisplayName.EncodeGS());
        m_starText.text = exp.ToString();
        m_picture.GetUserPicture(socialInfo, isVIP);

        // Zero, the default, or a negative value hides the global rank; positive values are put
        // into the localized global-rank text.
        if(globalRank > 0)
        {
            m_globalRank.gameObject.Activate();
            m_globalRank.text = string.Format(Localization.Instance.GetText("leaderboard_globalRank"), globalRank);
        }else
        {
            m_globalRank.gameObject.Deactivate();
        }
    }

    /// <summary>
    /// Only the rank is written; the other fields keep their old text but stay hidden with the
    /// listed items.
    /// </summary>
    public void FillEmptyData(int rank)
    {
        SetBgColor(new Color(1f, 0.8745098f, 0.6392157f));

        for (int i = 0; i < m_itemsToHideOnEmpty.Length; i++)
        {
            m_itemsToHideOnEmpty[i].Deactivate();
        }

        m_emptyMessageText.gameObject.Activate();

        m_rankNumber.text = rank.ToString();
    }

    public void UpdateRank(int rank)
    {   
        m_rankNumber.text = rank.ToString();
    }

    public void SetBgColor(Color color)
    {
        m_backgroundImage.color = color;
    }
}
