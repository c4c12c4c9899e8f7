/*
 * Offers the same three play methods with empty bodies, so calling them leaves skeletonAnimation
 * unchanged.
 */
using UnityEngine;

public class UnityAnimationEventHandler : MonoBehaviour {
	public Spine.Unity.SkeletonAnimation skeletonAnimation;

	public void PlayOnceSpineAnimation (string animationName) {
	}

	public void PlayOnceSpineAfterAnimation (string animationName) {
	}

	public void PlayLoopSpineAnimation(string animationName) {
	}
}
