using System;
using System.Globalization;
using System.Text.RegularExpressions;

using GameSparks.Core;

using UnityEngine;

using DBData;

public static class ExtensionDBData
{
	public static T GetEnum<T>(this GSData me, string name) where T : IConvertible
	{
		// A numeric value is converted directly. Otherwise the string is parsed by enum member
		// name with Enum.Parse, which is case-sensitive and throws on an unknown name.
		if (me.GetInt(name).HasValue)
		{
			return (T)Enum.ToObject(typeof(T), (int)me.GetInt(name));
		}
		else
		{
			var value = me.GetString(name);
			return (T)Enum.Parse(typeof(T), value);
		}
	}

	public static string EncodeGS(this string me)
	{

		var result = Regex.Replace(me, @"\\u(?<Value>[a-zA-Z0-9]{4})", m =>
		{
			return ((char)int.Parse(m.Groups["Value"].Value, NumberStyles.HexNumber)).ToString();
		});
		return result;
	}

	public static string LocalizationKey(this UserResourcesKey resource)
	{
		return "resource_" + resource.ToString();
	}

	public static UserResourcesKey GetToken(this PetType me, TokenType type)
	{
		// The enum name is "P" followed by the pet name and then the token type name. Any parse
		// failure is rethrown as a plain Exception, and the original error is dropped.
		string key = "P" + me + type;
		try
		{
			UserResourcesKey resource = (UserResourcesKey)Enum.Parse(typeof(UserResourcesKey), key);
			return resource;
		}
		catch
		{
			throw new Exception("token doesn't exist");
		}
	}

	public static double MilisecondsFrom1970(this DateTime dateTime)
	{
		return DBUtils.MillisecondsFrom1970(dateTime);
	}

	public static DateTime DateTimeFromMilliseconds(this double milliseconds)
	{
		return DBUtils.DateTimeFromMilliseconds(milliseconds);
	}

	public static GSRequestData ToGSRequestData(this UserResources userResources)
	{
		GSRequestData data = new GSRequestData();

		foreach (var key in userResources)
		{
			// Each resource becomes a number field named after its key's enum name, with its value
			// cast to double.
			data.AddNumber(key.Key.ToString(), (double)key.Value);
		}

		return data;
	}

	public static string GetJson(this GameSparks.Api.Responses.LogEventResponse response, string name)
	{
		string json = string.Empty;
		// Returns an empty string unless ScriptData exists, contains the name and holds non-null
		// data under it.
		if (response.ScriptData != null && response.ScriptData.ContainsKey(name) && response.ScriptData.GetGSData(name) != null)
		{
			json = response.ScriptData.GetGSData(name).JSON;
		}

		return json;
	}

	public static GSData GetGSData(this GameSparks.Api.Responses.LogEventResponse response, string name)
	{
		GSData data = null;
		// Applies the same three checks as GetJson but returns null instead of an empty string
		// when any of them fails.
		if (response.ScriptData != null && response.ScriptData.ContainsKey(name) && response.ScriptData.GetGSData(name) != null)
		{
			data = response.ScriptData.GetGSData(name);
		}

		return data;
	}
}
