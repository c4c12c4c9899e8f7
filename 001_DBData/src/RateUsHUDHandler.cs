/*
 * Shows a rate-us popup whose star row follows the server's RateStars field and logs the offer,
 * accept and close events to analytics. Once the player accepts, it opens the store link and
 * stores a flag that makes later Open calls go straight to the callback.
 */
using Firebase.Analytics;
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;

public class RateUsHUDHandler : MVCElement
{
    public GameObject m_stars;

    /// <summary>
    /// Kept across opens: an Open without a callback leaves the previous one in place, and Close
    /// calls it after hiding the popup.
    /// </summary>
    private Action OnClose;

    private string rateUsAskedKey = "RateUs_Asked";

    public void Open(Action closeCB = null)
    {
        bool showStars = false;

        if (app.serverJsonManager.HasField("RateStars"))
        {
            // Without the field the stars stay hidden.
            showStars = app.serverJsonManager.GetBoolField("RateStars");
        }

        m_stars.SetActive(showStars);

        // A stored ask flag skips the popup before its screen is set.
        if (PlayerPrefs.GetInt(rateUsAskedKey, 0) != 0)
        {
            if (closeCB != null)
                closeCB();
            return;
        }

        FlowManager.SetScreen(FlowManager.screen.RateUs);

        app.hudManager.interactionManager.DisableAllTouches();

        FirebaseAnalytics.LogEvent("RateUs_Offered");

        SoundManager.instance.PlaySoundEffect("Play_PopUpOpen");

        gameObject.Activate();

        if (closeCB != null)
            OnClose = closeCB;
    }

    /// <summary>
    /// Cancel does not set the asked flag, so the popup can be offered again.
    /// </summary>
    public void Cancel()
    {
        FirebaseAnalytics.LogEvent("RateUs_Closed");
        Close();
    }

    public void RateUs()
    {
        Application.OpenURL(Constants.StoreLink);

        PlayerPrefs.SetInt(rateUsAskedKey, 1);

        FirebaseAnalytics.LogEvent("RateUs_Accepted");

        Close();
    }

    private void Close()
    {
        FlowManager.BackPreviousScreen();
        app.hudManager.interactionManager.EnableAllTouches();
        SoundManager.instance.PlaySoundEffect("Play_PopUpClose");
        gameObject.Deactivate();
        if (OnClose != null)
            OnClose();
    }
}
