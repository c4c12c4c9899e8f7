/*
 * Runs a rewarded-video offer shown as a Spine character that slides down into view, waits, then
 * slides back up. MoveBunnyDown tweens the anchor from its rect height down to -110. When that
 * tween completes, SetIdle starts a 15-second countdown that tells the app "hide.rewarded.video".
 * MoveBunnyUp stops the countdown and tweens back up, and endedMovePigUp then reports
 * "video.hidden" and deactivates the character. ShowError maps ad error codes to localized popup
 * text.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;
using TMPro;
using System.Collections;

public class RewardVideoView : MVCElement
{
    public RectTransform anchor;
    public Button rewardButton;
    public SkeletonGraphic bunnySpine;
    public Animator popUp;
    public Button btnClaim;
    public TextMeshProUGUI errorText;
    public TextMeshProUGUI rewardText;
    public Image rewardImage;
    public Image m_resourceImage;
    /// <summary>
    /// Seconds left in the countdown, decremented once per second from 15.
    /// </summary>
    private float timer;
    /// <summary>
    /// Handle to the running countdown so StopTimerCoroutine can cancel just that coroutine; null
    /// when none is running.
    /// </summary>
    private Coroutine co_timer;
    private delegate void iconPositioner();
    private iconPositioner De_iconPositioner;
    public bool _paused = false;

    private void Start()
    {
        SetResourceToWinImage(DBData.UserResourcesKey.Keys);
        bunnySpine.gameObject.Deactivate();
    }

    public void SetPause(bool pause)
    {
        _paused = pause;
        // Pausing retracts the character; unpausing does not bring it back down.
        if (_paused)
        {
            MoveBunnyUp();
        }
    }

    public void HideBunny()
    {
        // Snaps the anchor straight to the hidden height without a tween, then runs the same
        // completion as the up tween so the app still receives "video.hidden".
        StopAllCoroutines();
        OnUpdateBunny(new Vector2(anchor.anchoredPosition.x, anchor.rect.size.y));
        endedMovePigUp();
    }

    public void MoveBunnyDown()
    {
        AdsUtils.LogOfferAdEvent();
        bunnySpine.gameObject.Activate();
        bunnySpine.Initialize(false);
        bunnySpine.AnimationState.ClearTracks();
        bunnySpine.AnimationState.SetAnimation(0, "arrive", false);
        bunnySpine.AnimationState.AddAnimation(0, "idle", true, 0);
        // The anchor is placed at the hidden height first so the tween always starts off-screen,
        // e.g. a 200-unit-tall rect drops from y 200 to -110.
        anchor.anchoredPosition = new Vector2(anchor.anchoredPosition.x, anchor.rect.size.y);
        // iTween calls OnUpdateBunny and SetIdle by name, so those public method names must not
        // change.
        iTween.ValueTo(gameObject, iTween.Hash("from", new Vector2(anchor.anchoredPosition.x, anchor.rect.size.y), "to", new Vector2(anchor.anchoredPosition.x, -110f), "time", 1f, "easeType", iTween.EaseType.easeOutElastic, "onupdate", "OnUpdateBunny", "oncompletetarget", gameObject, "oncomplete", "SetIdle"));
    }

    public void OnUpdateBunny(Vector2 newPosition)
    {
        anchor.anchoredPosition = newPosition;
    }

    public void MoveBunnyUp()
    {
        StopTimerCoroutine();
        // Starts from the current position, so it also works if called mid-descent.
        iTween.ValueTo(gameObject, iTween.Hash("from", new Vector2(anchor.anchoredPosition.x, anchor.anchoredPosition.y), "to", new Vector2(anchor.anchoredPosition.x, anchor.rect.size.y), "time", 1f, "easeType", iTween.EaseType.easeOutElastic, "onupdate", "OnUpdateBunny", "oncompletetarget", gameObject, "oncomplete", "endedMovePigUp"));

    }

    public void StopTimerCoroutine()
    {
        if (co_timer != null)
        {
            StopCoroutine(co_timer);
            co_timer = null;
        }
    }

    public void endedMovePigUp()
    {
        app.InGamePlayNotify("video.hidden");
        bunnySpine.gameObject.Deactivate();
    }

    public void SetIdle()
    {
        // The countdown begins only after the arrival tween has finished.
        co_timer = StartCoroutine(Co_MoveUpTimer());
    }

    public void WatchVideoAction()
    {
        popUp.gameObject.Activate();
        app.InGamePlayNotify("try.to.watch.rewarded.video");
    }

    public void UpdateIconPosition()
    {
        Bone bone = bunnySpine.Skeleton.FindBone("b_icon");
        Vector3 point = bone.GetLocalPosition();
        float x, y;
        bone.LocalToWorld(point.x, point.y, out x, out y);
    }

    public void SetResourceToWinImage(DBData.UserResourcesKey resourceType)
    {
        string skinName = "Resource";
        // Keys and Spins use a Spine skin named after the enum value and hide the overlay image;
        // any other resource uses the "Resource" skin plus a sprite.
        if (resourceType == DBData.UserResourcesKey.Keys || resourceType == DBData.UserResourcesKey.Spins)
        {
            m_resourceImage.gameObject.Deactivate();
            skinName = resourceType.ToString();
        }
        else
        {
            m_resourceImage.gameObject.Activate();
            m_resourceImage.sprite = MVCApplication.instance.inGameObjectReferences.GetImageColor(resourceType).sprite;
        }
        // The skin is also stored as initialSkinName so that re-initialization keeps the chosen
        // skin.
        bunnySpine.initialSkinName = skinName;
        bunnySpine.Skeleton.SetSkin(skinName);
    }

    IEnumerator Co_MoveUpTimer()
    {
        // Fifteen one-second waits, so the hide request comes about 15 seconds after arrival.
        timer = 15;
        while (timer > 0)
        {
            yield return new WaitForSeconds(1f);
            timer--;
        }
        app.InGamePlayNotify("hide.rewarded.video");
    }

    public void ShowError(int code)
    {
        popUp.gameObject.Activate();
        popUp.SetTrigger("ShowError");
        // Code 31 and code 32 get their own messages; any other code falls back to the
        // unknown-error text.
        if (code == 31)
            errorText.text = Localization.Instance.GetText("ads_adNotFinish");
        else if (code == 32)
            errorText.text = Localization.Instance.GetText("ads_noAdsAvailable");
        else
            errorText.text = Localization.Instance.GetText("ads_unknownError");
    }
}
