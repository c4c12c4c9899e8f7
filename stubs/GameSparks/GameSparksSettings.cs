// Stand-in for the GameSparks SDK's GameSparksSettings: the build's connection settings as plain static
// values. This build is a live (not preview) build. Reading the settings is the SDK's first use, so it
// brings up the in-process game-server stand-in, which answers the game server's web addresses.
public class GameSparksSettings
{
	static GameSparksSettings()
	{
		GameServer.Server.Start();
	}

	public static bool PreviewBuild { get; set; } = false;

	public static bool DebugBuild { get; set; } = false;

	public static string ApiKey { get; set; } = string.Empty;

	public static string ApiSecret { get; set; } = string.Empty;

	public static string Credential { get; set; } = "device";
}
