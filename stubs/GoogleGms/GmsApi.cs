// Stand-in for the Java bindings of Google Play services (Com.Google.Android.Gms.Common.Api) that
// the game's own binding files (001_DBData/src/Com/Google/Android/Gms/...) name. There is no Java
// side here and the game makes no Play services call through them, so these types only exist.
// The game's files declare the Result interface that Play services' PendingResult<R> constrains
// R to; the stand-ins cannot see the game's types, so PendingResult<R> carries no constraint.
namespace Com.Google.Android.Gms.Common.Api
{
	/// <summary>
	/// The outcome of a Play services call.
	/// </summary>
	public class Status
	{
	}

	/// <summary>
	/// The connection to Play services; never connected here.
	/// </summary>
	public class GoogleApiClient
	{
	}

	/// <summary>
	/// A call's pending answer; with no Play services none comes.
	/// </summary>
	public class PendingResult<R>
	{
	}
}
