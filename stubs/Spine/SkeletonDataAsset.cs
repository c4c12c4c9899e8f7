// Stand-in for spine-unity's data assets (namespace Spine.Unity: SkeletonDataAsset, AtlasAsset).
// There is no art here, so an asset holds no skeleton or atlas data; Clear has nothing loaded to
// drop.
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonDataAsset : ScriptableObject
	{
		public AtlasAsset[] atlasAssets = new AtlasAsset[0];

		public void Clear()
		{
		}
	}

	public class AtlasAsset : ScriptableObject
	{
		public void Clear()
		{
		}
	}
}
