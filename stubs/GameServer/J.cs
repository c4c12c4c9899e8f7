// Part of the game-server stand-in (in-process, see Server.cs): small helpers over the JSON records
// (Newtonsoft.Json.Linq), with dotted paths such as "UserResources.Cash".
using System;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	internal static class J
	{
		/// <summary>
		/// The object under key, created empty when missing.
		/// </summary>
		public static JObject Obj(JObject parent, string key)
		{
			JObject child = parent[key] as JObject;
			if (child == null)
			{
				child = new JObject();
				parent[key] = child;
			}
			return child;
		}

		/// <summary>
		/// The array under key, created empty when missing.
		/// </summary>
		public static JArray Arr(JObject parent, string key)
		{
			JArray child = parent[key] as JArray;
			if (child == null)
			{
				child = new JArray();
				parent[key] = child;
			}
			return child;
		}

		public static bool IsNumber(JToken token)
		{
			return token != null && (token.Type == JTokenType.Integer || token.Type == JTokenType.Float);
		}

		public static double Num(JToken parent, string key, double fallback = 0)
		{
			JToken value = parent == null ? null : parent[key];
			return IsNumber(value) ? value.Value<double>() : fallback;
		}

		public static string Str(JToken parent, string key)
		{
			JToken value = parent == null ? null : parent[key];
			return value != null && value.Type == JTokenType.String ? value.Value<string>() : null;
		}

		public static bool Bool(JToken parent, string key, bool fallback = false)
		{
			JToken value = parent == null ? null : parent[key];
			return value != null && value.Type == JTokenType.Boolean ? value.Value<bool>() : fallback;
		}

		/// <summary>
		/// A whole number is kept as an integer, anything else as a double.
		/// </summary>
		public static JValue Number(double value)
		{
			if (Math.Floor(value) == value && Math.Abs(value) < 9e15)
			{
				return new JValue((long)value);
			}
			return new JValue(value);
		}

		/// <summary>
		/// The value at a dotted path, or null.
		/// </summary>
		public static JToken Get(JObject root, string path)
		{
			JToken current = root;
			foreach (string part in path.Split('.'))
			{
				JObject obj = current as JObject;
				if (obj == null)
				{
					return null;
				}
				current = obj[part];
			}
			return current;
		}

		/// <summary>
		/// Sets the value at a dotted path, creating the objects on the way.
		/// </summary>
		public static void Set(JObject root, string path, JToken value)
		{
			string[] parts = path.Split('.');
			JObject current = root;
			for (int i = 0; i < parts.Length - 1; i++)
			{
				current = Obj(current, parts[i]);
			}
			current[parts[parts.Length - 1]] = value;
		}

		/// <summary>
		/// Adds amount to the number at a dotted path (missing counts as 0); returns the new value.
		/// </summary>
		public static double Add(JObject root, string path, double amount)
		{
			JToken current = Get(root, path);
			double value = IsNumber(current) ? current.Value<double>() + amount : amount;
			Set(root, path, Number(value));
			return value;
		}
	}
}
