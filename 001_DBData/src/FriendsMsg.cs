/*
 * Carries a social notice as an upper message: it stores the social info, the VIP flag and the
 * text until CreateView instantiates the prefab and passes them to its FriendsMsgHUD component.
 */
using System;
using UnityEngine;

public class FriendsMsg : UpperMessage
{
    DBData.SocialInfo m_socialInfo;
    bool m_isVIP;
    string m_message;
    public FriendsMsg(float showTimer, DBData.SocialInfo socialInfo, bool isVIP, string message)
    {
        ShowTimer = showTimer;
        m_socialInfo = socialInfo;
        m_message = message;
        m_isVIP = isVIP;
    }

    public override TypeEnum Type { get { return TypeEnum.Social; } }

    public override GameObject CreateView(GameObject prefab)
    {
        m_gameObject = GameObject.Instantiate(prefab);
        FriendsMsgHUD hud = m_gameObject.GetComponent<FriendsMsgHUD>();
        hud.Setup(m_socialInfo, m_isVIP, m_message);

        return m_gameObject;
    }
}
