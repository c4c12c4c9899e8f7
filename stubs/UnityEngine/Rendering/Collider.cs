// Stand-in for Unity's UnityEngine.Collider and RaycastHit2D: there is no physics, so a collider is a
// plain component that nothing ever touches, and a hit is an empty value.
namespace UnityEngine
{
	public class Collider : Component
	{
	}

	public struct RaycastHit2D
	{
	}
}
