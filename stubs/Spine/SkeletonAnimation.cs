// Stand-in for spine-unity's SkeletonAnimation (namespace Spine.Unity): a skeleton with an
// animation state on a scene object. Nothing is drawn; the state is made on first use (or by
// Initialize) and its entries end by frames (see AnimationState). Initialize(true) rebuilds the
// skeleton and the state, so listeners on the old state are dropped, as in Spine. Like Spine's, it
// comes with a MeshRenderer on its object.
using System;
using UnityEngine;

namespace Spine.Unity
{
	[RequireComponent(typeof(MeshRenderer))]
	public class SkeletonAnimation : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName = "default";
		public float timeScale = 1f;

		[NonSerialized]
		public Spine.AnimationState state;
		[NonSerialized]
		private Skeleton skeleton;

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
		/// The name of the animation on track 0, or null.
		/// </summary>
		public string AnimationName
		{
			get
			{
				TrackEntry entry = AnimationState.GetCurrent(0);
				return entry == null ? null : entry.Animation.Name;
			}
		}

		/// <summary>
		/// Makes the skeleton (with initialSkinName) and the state; with overwrite false, only when
		/// there are none yet.
		/// </summary>
		public void Initialize(bool overwrite)
		{
			if (state != null && !overwrite)
			{
				return;
			}
			skeleton = new Skeleton(initialSkinName);
			state = new Spine.AnimationState(this);
		}

		/// <summary>
		/// Empties the tracks.
		/// </summary>
		public void ClearState()
		{
			if (state != null)
			{
				state.ClearTracks();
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
