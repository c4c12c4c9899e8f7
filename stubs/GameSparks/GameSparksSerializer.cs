// Stand-in for the GameSparks add-on GameSparksSerializer: turns an object's public fields into GSData
// (through Newtonsoft.Json; enums as their numbers).
using GameSparks.Core;
using Newtonsoft.Json;

public static class GameSparksSerializer
{
	public static GSData ObjectToGSData(object value)
	{
		return GSJson.Parse(JsonConvert.SerializeObject(value, GSJson.Settings));
	}
}
