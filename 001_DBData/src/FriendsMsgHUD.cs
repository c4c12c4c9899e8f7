/*
 * Shows a friend's message with their picture, and hides the picture when no social info is given.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class FriendsMsgHUD : MonoBehaviour
{
	[SerializeField]
	private UserPictureHUD m_userPicture;

	[SerializeField]
	private TextMeshProUGUI m_message;

	public void Setup(DBData.SocialInfo socialInfo, bool isVIP, string message)
    {
        m_message.text = message;

        if (socialInfo != null)
        {
            m_userPicture.GetUserPicture(socialInfo, isVIP);
        }
        else
        {
            m_userPicture.gameObject.Deactivate();
        }
    }
}
