// Stand-in for the Spine runtime's skeleton (namespace Spine: Skeleton, Bone). No skeleton data is
// loaded, so a skeleton has no bones of its own: FindBone gives each asked name one bone, kept
// for the skeleton's life, at the skeleton's origin with no rotation until the game moves it.
// A bone has no parent here, so its world transform is its local one.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class Skeleton
	{
		private readonly Dictionary<string, Bone> bones = new Dictionary<string, Bone>();

		internal Skeleton(string skinName)
		{
			SkinName = skinName;
		}

		/// <summary>
		/// The name of the skin last set.
		/// </summary>
		public string SkinName { get; private set; }

		public Bone FindBone(string boneName)
		{
			Bone bone;
			if (!bones.TryGetValue(boneName, out bone))
			{
				bone = new Bone(boneName);
				bones[boneName] = bone;
			}
			return bone;
		}

		public void SetSkin(string skinName)
		{
			SkinName = skinName;
		}
	}

	public class Bone
	{
		internal Bone(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		public float X { get; set; }

		public float Y { get; set; }

		/// <summary>
		/// In degrees, counter-clockwise.
		/// </summary>
		public float Rotation { get; set; }

		public float WorldX
		{
			get { return X; }
		}

		public float WorldY
		{
			get { return Y; }
		}

		/// <summary>
		/// A point in the bone's own axes to the skeleton's: rotated by the bone, then moved to it.
		/// </summary>
		public void LocalToWorld(float localX, float localY, out float worldX, out float worldY)
		{
			double radians = Rotation * Math.PI / 180.0;
			float cos = (float)Math.Cos(radians);
			float sin = (float)Math.Sin(radians);
			worldX = localX * cos - localY * sin + WorldX;
			worldY = localX * sin + localY * cos + WorldY;
		}
	}
}
