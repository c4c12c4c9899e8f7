// Stand-in for the Java binding class of Play Games' LoadPlayerStatsResult
// (Com.Google.Android.Gms.Games.Stats), which the game's Stats.cs names as the result type of
// loadPlayerStats. The interfaces it would implement (Stats_LoadPlayerStatsResult, Result) are
// declared in the game's own files, which the stand-ins cannot see, and no call ever produces
// one, so it only exists.
namespace Com.Google.Android.Gms.Games.Stats
{
	public class Stats_LoadPlayerStatsResultObject
	{
	}
}
