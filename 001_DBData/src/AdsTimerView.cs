/*
 * Shows how many rewarded ads the player can still watch for pet quests, or a countdown until the
 * watch limit refreshes. Setup compares the watched count in the user model with a
 * server-configured maximum. At or above that maximum, SetupTimer counts down, and at zero it
 * fetches fresh ad data, stores it in the model and calls Setup again.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AdsTimerView : MVCElement
{
    public TextMeshProUGUI m_moreText;
    public TextMeshProUGUI m_availableText;
    public TextMeshProUGUI m_timerText;
    public TimerRoutine m_timer;


    public void Setup()
    {
        // At or above the maximum, the countdown ends at the last watch time plus the refresh
        // time, both read as milliseconds.
        if (app.model.UserModel.UserQuests.AdsAmountWatched >= app.serverJsonManager.GetIntField("PetQuestAdsMaxAmount", null))
        {
            m_moreText.text = Localization.Instance.GetText("ads_missionMore");
            m_availableText.text = Localization.Instance.GetText("ads_missionIn");
            SetupTimer(DBData.DBUtils.DateTimeFromMilliseconds(app.model.UserModel.UserQuests.AdsLastTimeWatched + app.serverJsonManager.GetIntField("PetQuestAdsRefreshTime", null)));
        }
        else
        {
            // Under the limit but with no video loaded, only the unavailable message stays
            // visible.
            if (!AdsPlugin.Instance.VideoLoaded())
            {
                m_moreText.gameObject.Deactivate();
                m_timerText.gameObject.Deactivate();
                m_availableText.text = Localization.Instance.GetText("ads_missionUnavailable");
            }
            else
            {
                m_moreText.gameObject.Activate();
                m_availableText.gameObject.Activate();
                m_timerText.gameObject.Deactivate();

                // Remaining watches: for example, a maximum of 5 with 3 watched shows 2.
                m_moreText.text = (app.serverJsonManager.GetIntField("PetQuestAdsMaxAmount", null) - app.model.UserModel.UserQuests.AdsAmountWatched).ToString();
                m_availableText.text = Localization.Instance.GetText("ads_missionAvailable");
            }
        }
    }

    public void SetupTimer(DateTime endtime)
    {
        m_timerText.gameObject.Activate();

        var timeRemaining = endtime - DateTime.UtcNow;

        m_timerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}",
            timeRemaining.Hours,
            timeRemaining.Minutes,
            timeRemaining.Seconds);

        float totalElapsed = 0;
        m_timer = TimerRoutine.CreateTimer(gameObject, 1, (elapsed) =>
        {
            totalElapsed += elapsed;
            // Each tick subtracts the elapsed seconds as whole milliseconds instead of rereading
            // the clock.
            timeRemaining -= new TimeSpan(0, 0, 0, 0, (int)(elapsed * 1000));

            m_timerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}",
                timeRemaining.Hours,
                timeRemaining.Minutes,
                timeRemaining.Seconds);

            //finish counter
            if (timeRemaining.TotalSeconds <= 0)
            {
                // Setup runs only after the server returns, so the branch is chosen from the
                // refreshed counts. The timer is stopped at once so later ticks do not repeat the
                // update.
                UserDB.UpdateUserAds((userQuests) =>
                {
                    app.model.UserModel.UserQuests = userQuests;
                    Setup();
                });
                m_timer.StopTimer();
            }
        });
    }
}
