using System;
using UnityEngine;

/// <summary>
/// Lazily created singleton that owns the CAS rewarded video calls, kept across scene loads. The
/// error codes passed to onError are the SDK's (CAS.AdErrorCode: 31 not finished, 32 none
/// available).
/// </summary>
public class AdsPlugin : MonoBehaviour
{
    public static AdsPlugin s_instance = null;

    public static AdsPlugin Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject go = new GameObject("AdsPlugin");
                s_instance = go.AddComponent<AdsPlugin>();
                DontDestroyOnLoad(go);
            }

            return s_instance;
        }
    }

    public bool VideoLoaded()
    {
        return CAS.RewardedVideo.IsLoaded;
    }

    /// <summary>
    /// With show false the video is only preloaded: onRewarded is not used and onClosed runs once a
    /// video is loaded, at once when one already is. With show true the loaded video is shown:
    /// onRewarded runs when it was watched to the end, then onClosed when it closes. A failure
    /// reports the SDK's error code through onError instead.
    /// </summary>
    public void VideoReward(bool show, Action onRewarded, Action<int> onError, Action onClosed = null)
    {
        if (show)
        {
            CAS.RewardedVideo.Show(onRewarded, onError, onClosed);
        }
        else if (VideoLoaded())
        {
            if (onClosed != null)
            {
                onClosed();
            }
        }
        else
        {
            CAS.RewardedVideo.Load(onClosed, onError);
        }
    }

    private void OnDestroy()
    {
        s_instance = null;
    }
}
