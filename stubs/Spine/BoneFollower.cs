// Stand-in for spine-unity's BoneFollower (namespace Spine.Unity), which moves its object with a
// bone; the bones here never move on their own, so it has nothing to follow. The game only
// switches it on and off.
using UnityEngine;

namespace Spine.Unity
{
	public class BoneFollower : MonoBehaviour
	{
	}
}
