/*
 * Social profile screen. Awake builds one stats row per DBData.Stats value, and FillData fills the
 * profile header, resource counts and those rows from asynchronous sources. The edit-name button
 * is hidden while a Facebook or Google Play connection is reported, or during a 24-hour cooldown
 * after each rename. The last rename time is kept in PlayerPrefs as milliseconds since 1970 and is
 * checked on Awake, on each enable and after every rename.
 */
using Firebase.Messaging;
using Firebase.RemoteConfig;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using DBData;
using Sirenix.Utilities;
using TMPro;

public class SocialMenuHUDManager : MVCElement
{
	public UserPictureHUD m_pictureHud;
	public TextMeshProUGUI m_displayName;
	public TextMeshProUGUI m_uid;
	public TextMeshProUGUI m_friendCode;
	public TextMeshProUGUI m_stars;
	public TextMeshProUGUI m_spins;
	public TextMeshProUGUI m_coins;

	public GameObject statsPrefab;
	public GameObject m_editName;
	public GameObject m_associateButton;
	public Transform m_statsScroll;

	public TimerRoutine m_nameTimer;
	
	/// <summary>
	/// Filled once in Awake in enum order; FillStats updates these rows in place instead of
	/// creating new ones.
	/// </summary>
	private List<StatsHudHandler> m_statsList = new List<StatsHudHandler>();

	private void OnEnable()
    {
        CheckNameTimer();
    }

	void Awake()
	{
        foreach (Stats stats in Enum.GetValues(typeof(DBData.Stats)))
        {
            GameObject go = Instantiate(statsPrefab, m_statsScroll, false);
			StatsHudHandler stat = go.GetComponent<StatsHudHandler>();
			stat.SetupStats(stats);
			m_statsList.Add(stat);
        }

        CheckNameTimer();
	}

	public void ChangeName()
	{
		app.hudManager.popUpsHandler.changeDisplayNamePopup.Open(true, hasChanged => {
			if (hasChanged)
			{
                m_displayName.text = MVCApplication.instance.model.UserModel.SocialInfo.DisplayName;

                // Stored as a string that CheckNameTimer parses back into a date.
                PlayerPrefs.SetString("LastChangedName", DateTime.UtcNow.MilisecondsFrom1970().ToString());
				CheckNameTimer();
			}
		});
	}

    private void CheckNameTimer() 
    {   
        // A missing key defaults to "0", the 1970 epoch, so the cooldown counts as long expired.
        DateTime lastChanged = DBData.DBUtils.DateTimeFromMilliseconds(double.Parse(PlayerPrefs.GetString("LastChangedName", "0"))); 

        SocialManager.instance.CheckSocialConnections((fbLogged, gpLogged) => { 
            // While either connection is reported, the edit button stays hidden regardless of the
            // cooldown.
            if(fbLogged || gpLogged)
            {
                m_editName.Deactivate();
            }
            else if ((DateTime.UtcNow - lastChanged).TotalDays < 1)
            {
                m_editName.Deactivate();
                // The countdown subtracts each tick's elapsed seconds. For example, a rename 23
                // hours ago leaves 1 hour, and the button returns once the ticks add up to 3600
                // seconds.
                TimeSpan timeRemaining = lastChanged.AddDays(1) - DateTime.UtcNow;
                m_nameTimer.StartTimer(1, elapsed => {
                    timeRemaining -= new TimeSpan(0, 0, 0, 0, (int)(elapsed * 1000));
                    if (timeRemaining.TotalSeconds <= 0)
                    {
                        m_editName.Activate();
                        m_nameTimer.StopTimer();
                    }
                });
            }
            else
            {
                m_editName.Activate();
            }
        });
    }

    public void FillData()
    {
        FillSocial();
        FillStats();
    }

	private void FillSocial()
	{
		SocialManager.instance.GetSocialInfo(this.addAction<DBData.SocialInfo>(socialInfo => {
			m_displayName.text = socialInfo.DisplayName.EncodeGS();
			m_pictureHud.GetUserPicture(socialInfo, app.controller.subscriptionController.IsVIP);
			// A 16-character friend code is shown in four groups of four, so ABCD1234EFGH5678
			// becomes ABCD-1234-EFGH-5678; a code of any other length is shown unchanged.
			m_friendCode.text = string.Format("Friend Code: {0}", Regex.Replace(socialInfo.FriendCode, @"^(....)(....)(....)(....)$", "$1-$2-$3-$4"));

			// The associate button is shown only while no Facebook ID is linked.
			m_associateButton.SetActive(string.IsNullOrEmpty(socialInfo.FacebookId));
		}));

		m_uid.text = string.Format("ID: {0}", GamesparksPlugin.Instance.UserID);

		InventoryManager.instance.GetResources(this.addAction<UserResources>(resources => {
			m_stars.text = ((int)resources[UserResourcesKey.Exp]).ToString();
			m_coins.text = NumberFormatter.ToFormattedString((int)resources[UserResourcesKey.Cash]);
			m_spins.text = ((int)resources[UserResourcesKey.Spins]).ToString();
		}
		), true, true);
	}

	private void FillStats()
	{
		UserDB.GetStats(stats =>
		{
			foreach(StatsHudHandler stat in m_statsList)
			{
				// Rows whose stat is absent from the result keep their previous values.
				if(stats.ContainsKey(stat.Stats))
				{
					stat.UpdateStats(stats[stat.Stats]);
				}
			}
		});
	}

}
