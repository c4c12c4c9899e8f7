/*
 * Shows a user's picture and name from a stored SocialInfo. StartSocialPanel stores the info
 * before filling the panel, because FillSocialPanelData and GetUserName read it from the field.
 * Subclasses can override the filling step.
 */
using UnityEngine;
using TMPro;

public class SocialHUDHandler : MonoBehaviour
{
    public UserPictureHUD userPicture;
    public TextMeshProUGUI userName;
    public TextMeshProUGUI userCash;
    public TextMeshProUGUI userStars;
    public DBData.SocialInfo socialInfo;

    public void StartSocialPanel(DBData.SocialInfo socialInfo, bool isVip = false, bool shortName = false)
    {
        this.socialInfo = socialInfo;
        FillSocialPanelData(shortName, isVip);
    }

    protected virtual void FillSocialPanelData(bool shortName, bool isVip)
    {
        userPicture.GetUserPicture(socialInfo, isVip);
        GetUserName(shortName);
    }

    protected void GetUserCash()
    {
    }

    /// <summary>
    /// A missing stars label is skipped without error.
    /// </summary>
    public void SetUserStars(int stars)
    {
        if (userStars != null)
        {
            userStars.text = stars.ToString();
        }
    }

    protected void GetUserName(bool shortName)
    {
        if (userName != null)
        {
            // The display name is passed through EncodeGS and then SupressLastName. A missing name
            // label is skipped.
            userName.text = NameFormatter.SupressLastName(socialInfo.DisplayName.EncodeGS());
        }
    }
}
