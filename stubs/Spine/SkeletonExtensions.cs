// Stand-in for spine-unity's bone helpers (namespace Spine.Unity, SkeletonExtensions): a bone's
// position as Unity values.
using UnityEngine;

namespace Spine.Unity
{
	public static class SkeletonExtensions
	{
		public static Vector2 GetLocalPosition(this Bone bone)
		{
			return new Vector2(bone.X, bone.Y);
		}

		/// <summary>
		/// The bone's skeleton position placed by the skeleton object's transform.
		/// </summary>
		public static Vector3 GetWorldPosition(this Bone bone, Transform spineGameObjectTransform)
		{
			return spineGameObjectTransform.TransformPoint(new Vector3(bone.WorldX, bone.WorldY));
		}
	}
}
