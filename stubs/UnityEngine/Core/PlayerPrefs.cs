// Stand-in for Unity's UnityEngine.PlayerPrefs: ints and strings by key, kept in playerprefs.json in
// Application.persistentDataPath (written at each change, read when first asked and again whenever that path
// changes), so a second start continues where the first stopped.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		static string s_file;
		static Dictionary<string, object> s_values;

		static Dictionary<string, object> Values()
		{
			string file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
			if (s_values != null && file == s_file)
				return s_values;
			s_file = file;
			s_values = new Dictionary<string, object>();
			if (File.Exists(file))
			{
				JObject saved = JObject.Parse(File.ReadAllText(file));
				foreach (JProperty p in saved.Properties())
				{
					if (p.Value.Type == JTokenType.Integer)
						s_values[p.Name] = p.Value.Value<int>();
					else
						s_values[p.Name] = p.Value.Value<string>();
				}
			}
			return s_values;
		}

		static void Write()
		{
			File.WriteAllText(s_file, JsonConvert.SerializeObject(s_values, Formatting.Indented));
		}

		static void Set(string key, object value)
		{
			Values()[key] = value;
			// Each change rewrites the whole file at once in this stub, where Unity keeps changes
			// in memory until PlayerPrefs.Save or a normal quit writes them.
			Write();
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			object value;
			return Values().TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Set(key, value ?? "");
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			object value;
			return Values().TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Values().ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (Values().Remove(key))
				Write();
		}
	}
}
