// Stand-in for the root-detection helper that the game reports to the server: this device is not rooted.
public static class RootUtils
{
	public static bool IsRoot()
	{
		return false;
	}
}
