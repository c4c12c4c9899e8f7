// Stand-in for spine-unity's SkeletonGraphic (namespace Spine.Unity): a skeleton with an animation
// state drawn as a UI graphic. Nothing is drawn; the state is made on first use (or by
// Initialize), which also starts startingAnimation on track 0 when one is named, and its entries
// end by frames (see AnimationState). Initialize(true) rebuilds the skeleton and the state, so
// listeners on the old state are dropped, as in Spine.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
	public class SkeletonGraphic : MaskableGraphic
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName = "default";
		public string startingAnimation;
		public bool startingLoop;
		public float timeScale = 1f;

		[NonSerialized]
		private Spine.AnimationState state;
		[NonSerialized]
		private Skeleton skeleton;

		public SkeletonDataAsset SkeletonDataAsset
		{
			get { return skeletonDataAsset; }
		}

		public Spine.AnimationState AnimationState
		{
			get
			{
				Initialize(false);
				return state;
			}
		}

		public Skeleton Skeleton
		{
			get
			{
				Initialize(false);
				return skeleton;
			}
		}

		/// <summary>
		/// Makes the skeleton (with initialSkinName) and the state, and starts startingAnimation;
		/// with overwrite false, only when there are none yet.
		/// </summary>
		public void Initialize(bool overwrite)
		{
			if (state != null && !overwrite)
			{
				return;
			}
			skeleton = new Skeleton(initialSkinName);
			state = new Spine.AnimationState(this);
			if (!string.IsNullOrEmpty(startingAnimation))
			{
				state.SetAnimation(0, startingAnimation, startingLoop);
			}
		}

		/// <summary>
		/// Spine advances and poses the skeleton here; nothing is posed or drawn, and the state's
		/// entries move on by frames.
		/// </summary>
		public void Update(float deltaTime)
		{
		}
	}
}
