using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One news feed entry: its view references, filled by SetupData.
/// </summary>
public class FeedHUDHandler : MonoBehaviour
{
    public TextMeshProUGUI txTitle;
    public TextMeshProUGUI txDate;
    public TextMeshProUGUI txDescription;
    public Image imgDescription;
    public GameObject imgLoadingObj;

    private FeedNews m_feedItem;

    /// <summary>
    /// Shows one feed entry: title, text and date, and its picture, which is downloaded (or read
    /// from the cache) while the loading object shows.
    /// </summary>
    public void SetupData(FeedNews feedItem)
    {
        m_feedItem = feedItem;

        txTitle.text = m_feedItem.Title;
        txDescription.text = m_feedItem.Description;
        txDate.text = m_feedItem.Date.ToShortDateString();

        imgLoadingObj.Activate();
        AssetsManager.instance.AssignDownloadImage(imgDescription, m_feedItem.Image, () =>
        {
            imgLoadingObj.Deactivate();
        });
    }
}
