// Stand-in for Unity's UnityEngine.SocialPlatforms.GameCenter namespace. The game only imports it
// (RateUsHUDHandler) and calls nothing in it; this platform class is here so that the namespace exists.
namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
	}
}
