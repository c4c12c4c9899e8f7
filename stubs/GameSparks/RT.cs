// Stand-in for the GameSparks SDK's real-time namespace (GameSparks.RT): the game imports it and uses
// none of it; this type only makes the namespace exist in the stand-ins' assembly.
namespace GameSparks.RT
{
	internal static class RealTimeNotUsed
	{
	}
}
