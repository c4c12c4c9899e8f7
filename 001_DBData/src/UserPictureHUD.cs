/*
 * Shows a user's profile picture, a VIP badge and add-friend buttons. The social code comes from
 * the Facebook ID first, then the Google ID, then the friend code. The picture is set to the
 * default sprite and replaced when UserSocial returns one. Friend codes never start a download.
 * ToggleInviteButton fetches the friend list and opens the add-friend buttons only for a user who
 * is neither the local player nor already a friend. While the buttons are open, the next touch
 * closes them. SendAddFriend sends an invite with the stored code and type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UserPictureHUD : MonoBehaviour {
    public Image userPicture;
    public Image vipPass;
    public GameObject loadingImage;

    public GameObject[] addFriendButtons;

    public bool AutoAssignImage;

    private string socialCode;
    private DBData.SocialInfo m_socialInfo;
    private SocialManager.SocialCodeTypes socialType;

    private void Start()
    {
        // With AutoAssignImage set, Start loads the picture for whatever SocialInfo SocialManager
        // returns.
        if(AutoAssignImage)
            SocialManager.instance.GetSocialInfo(
                this.addAction<DBData.SocialInfo>(socialInfo => GetUserPicture(socialInfo)));
    }

    public void GetUserPicture(DBData.SocialInfo socialInfo, DBData.PurchasesInfo purchasesInfo = null)
    {
        // VIP is true only when purchases are given and they contain a VIP subscription. Null
        // purchases mean not VIP.
        GetUserPicture(socialInfo, purchasesInfo != null && purchasesInfo.Subscriptions.ContainsKey(DBData.SubscriptionTypes.VIP));
    }

    public void GetUserPicture(DBData.SocialInfo socialInfo,bool isVIP)
    {
        gameObject.SetActive(true);
        m_socialInfo = socialInfo;

        // Facebook takes precedence over Google, and Google over the friend code. A user with both
        // IDs is treated as Facebook.
        if (!string.IsNullOrEmpty(socialInfo.FacebookId))
        {
            socialCode = socialInfo.FacebookId;
            socialType = SocialManager.SocialCodeTypes.FacebookCode;
        }
        else if (!string.IsNullOrEmpty(socialInfo.GoogleId))
        {
            socialCode = socialInfo.GoogleId;
            socialType = SocialManager.SocialCodeTypes.GoogleCode;
        }
        else
        {
            socialCode = socialInfo.FriendCode;
            socialType = SocialManager.SocialCodeTypes.FriendCode;
        }

        if (loadingImage) loadingImage.Deactivate();

        // For friend codes an empty id is passed, so the picture stays at the default sprite.
        LoadPicture(socialType != SocialManager.SocialCodeTypes.FriendCode ? socialCode : string.Empty, socialType);
        if (vipPass != null)
        {
            if (isVIP)
            {
                vipPass.gameObject.Activate();
            }
            else
            {
                vipPass.gameObject.Deactivate();
            }
        }
    }

    /// <summary>
    /// The caller gives the code and type directly. The VIP badge and the stored SocialInfo are
    /// left as they were.
    /// </summary>
    public void GetUserPicture(string socialId, SocialManager.SocialCodeTypes codeType)
    {
        socialCode = socialId;
        socialType = codeType;
        if (loadingImage) loadingImage.Deactivate();
        LoadPicture(socialId, codeType);
    }

    void LoadPicture(string socialId, SocialManager.SocialCodeTypes codeType)
    {
        // The default sprite is set first, so an old picture is not shown while a download runs or
        // when the id is empty.
        userPicture.sprite = MVCApplication.instance.inGameObjectReferences.defaultProfilePicture;
        
        if (!string.IsNullOrEmpty(socialId))
        {
            UserSocial.GetPicture(socialId, codeType, this.addAction<Sprite>(sprite =>
            {
                if (loadingImage) loadingImage.Deactivate();
                userPicture.gameObject.Activate();
                userPicture.sprite = sprite;
            }));
        }
    }

    public void LoadPictureFromSprite(Sprite spriteImage)
    {
        userPicture.sprite = spriteImage;
    }

    public void ToggleInviteButton(bool forceClose = false)
    {
        SocialManager.instance.GetFriends(this.addAction<List<DBData.Friend>>(friends =>
        {
            bool _open = false;

            // Each branch checks the code against the local user's matching ID and the matching
            // field of every friend.
            if(socialType == SocialManager.SocialCodeTypes.FacebookCode)
            {
                if (!string.IsNullOrEmpty(socialCode) &&
                    socialCode != MVCApplication.instance.model.UserModel.SocialInfo.FacebookId &&
                    friends.Find(f => f.SocialInfo.FacebookId == socialCode) == null)
                {
                    // The buttons toggle: if the first one is visible they close, if not they
                    // open. forceClose always closes them.
                    _open = forceClose ? false : !addFriendButtons[0].activeInHierarchy;
                }
            }
            else if (socialType == SocialManager.SocialCodeTypes.GoogleCode)
            {
                if (!string.IsNullOrEmpty(socialCode) &&
                    socialCode != MVCApplication.instance.model.UserModel.SocialInfo.GoogleId &&
                    friends.Find(f => f.SocialInfo.GoogleId == socialCode) == null)
                {
                    _open = forceClose ? false : !addFriendButtons[0].activeInHierarchy;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(socialCode) &&
                        socialCode != GamesparksPlugin.Instance.UserID &&
                        friends.Find(f => f.Id == socialCode) == null)
                {
                    _open = forceClose ? false : !addFriendButtons[0].activeInHierarchy;
                }
            }           

            if (_open)
            {
                // The touch handler is added after a 0.1 s delay, and removed after the same delay
                // when closing.
                this.ExecuteDelayed(() =>
                {
                    MVCApplication.instance.hudManager.interactionManager.OnTouchEvent += ForceCloseButton;
                }, 0.1f);
            }
            else
            {
                this.ExecuteDelayed(() =>
                {
                    MVCApplication.instance.hudManager.interactionManager.OnTouchEvent -= ForceCloseButton;
                }, 0.1f);
            }

            // All add-friend buttons follow the same open state.
            for (int i = 0; i < addFriendButtons.Length; i++)
            {
                addFriendButtons[i].SetActive(_open);
            }
        }),null,false);
    }

    private void ForceCloseButton()
    {
        // This handler closes the buttons and then unsubscribes itself, so each subscription fires
        // once.
        ToggleInviteButton(true);
        MVCApplication.instance.hudManager.interactionManager.OnTouchEvent -= ForceCloseButton;
    }

    public void SendAddFriend()
    {
        SocialManager.SendFriendInvite(socialCode, socialType, (string msg, DBData.SocialInfo socialInfo) =>
        {
            // The VIP flag is read from whether the badge is visible. The message uses the
            // returned SocialInfo, or the stored one when the callback passes null. The buttons
            // close afterwards.
            bool isVip = vipPass.gameObject.activeInHierarchy;
            (new FriendsMsg(5, socialInfo ?? m_socialInfo, isVip, msg)).Show();
            ToggleInviteButton(true);
        });
    }
}
