/*
 * Serializable island with its social info; stars and isVIP are runtime-only and skipped by
 * serialization.
 */
using DBData;

[System.Serializable]
public struct SocialIsland
{
	public Island island;
	public SocialInfo social;

	[System.NonSerialized]
	public double stars;
	[System.NonSerialized]
	public bool isVIP;
}
