using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds only the view references for one news feed entry.
/// </summary>
public class FeedHUDHandler : MonoBehaviour
{
    public TextMeshProUGUI txTitle;
    public TextMeshProUGUI txDate;
    public TextMeshProUGUI txDescription;
    public Image imgDescription;
    public GameObject imgLoadingObj;

    private FeedNews m_feedItem;
}
