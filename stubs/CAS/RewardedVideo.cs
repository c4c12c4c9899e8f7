// Stand-in for the CAS ad SDK's rewarded video (namespace CAS): a video loads on a later frame, and a
// loaded video, once shown, is watched to the end on a later frame and then closes. Showing with no
// video loaded fails with AdErrorCode.VIDEO_NOT_AVAILABLE.
using System;
using UnityEngine;

namespace CAS
{
	// The error codes that the SDK reports to its callbacks.
	public static class AdErrorCode
	{
		public const int VIDEO_WATCHED_NOT_FINISHED = 31;
		public const int VIDEO_NOT_AVAILABLE = 32;
	}

	public static class RewardedVideo
	{
		static bool s_loaded;

		public static bool IsLoaded
		{
			get { return s_loaded; }
		}

		// onFailed gets an AdErrorCode when no video can be loaded; here one always can.
		public static void Load(Action onLoaded, Action<int> onFailed)
		{
			Debug.Log("CAS: loading a rewarded video");
			Engine.After(0, delegate ()
			{
				s_loaded = true;
				Debug.Log("CAS: rewarded video loaded");
				if (onLoaded != null)
				{
					onLoaded();
				}
			});
		}

		// onCompleted runs when the video was watched to the end, then onClosed when it closes;
		// onFailed gets an AdErrorCode instead when it cannot be shown or was not finished.
		public static void Show(Action onCompleted, Action<int> onFailed, Action onClosed)
		{
			if (!s_loaded)
			{
				Debug.Log("CAS: no rewarded video loaded to show");
				Engine.After(0, delegate ()
				{
					if (onFailed != null)
					{
						onFailed(AdErrorCode.VIDEO_NOT_AVAILABLE);
					}
				});
				return;
			}

			s_loaded = false;
			Debug.Log("CAS: showing the rewarded video");
			Engine.After(0, delegate ()
			{
				Debug.Log("CAS: rewarded video watched to the end");
				if (onCompleted != null)
				{
					onCompleted();
				}
				if (onClosed != null)
				{
					onClosed();
				}
			});
		}
	}
}
