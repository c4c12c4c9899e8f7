/*
 * Plays Spine animations on track 0 of the assigned SkeletonGraphic. The play methods reinitialize
 * the skeleton and apply Update(0) so the first pose shows at once; the After variant queues a
 * looping animation behind the current one.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class UnityAnimSkeletonGraphicHandler : MonoBehaviour {

	public SkeletonGraphic spineSkeletonGraphic;

	public void PlayOnceSpineAnimation (string animationName) {
		spineSkeletonGraphic.Initialize (false);
		spineSkeletonGraphic.AnimationState.SetAnimation(0, animationName, false);
		spineSkeletonGraphic.Update (0.0f);
	}

	public void PlayOnceSpineAfterAnimation (string animationName) {
		spineSkeletonGraphic.AnimationState.AddAnimation(0, animationName, true, 0);
	}

	public void PlayLoopSpineAnimation(string animationName) {
		spineSkeletonGraphic.Initialize (false);
        spineSkeletonGraphic.AnimationState.SetAnimation(0, animationName, true);
		spineSkeletonGraphic.Update (0.0f);
	}
}
