// Stand-in for the GameSparks SDK's GameSparks.Core.GSData and GSRequestData: a string-keyed dictionary
// of JSON values (strings, numbers, booleans, nested GSData and lists) with typed nullable getters and
// its JSON text (written with Newtonsoft.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
	[JsonConverter(typeof(GSDataJsonConverter))]
	public class GSData
	{
		protected readonly Dictionary<string, object> data;

		public GSData()
		{
			data = new Dictionary<string, object>();
		}

		public GSData(IDictionary<string, object> values)
		{
			data = new Dictionary<string, object>(values);
		}

		public IDictionary<string, object> BaseData
		{
			get { return data; }
		}

		public string JSON
		{
			get { return JsonConvert.SerializeObject(data, GSJson.Settings); }
		}

		public bool ContainsKey(string key)
		{
			return data.ContainsKey(key);
		}

		private object Value(string key)
		{
			object value;
			return data.TryGetValue(key, out value) ? value : null;
		}

		public string GetString(string key)
		{
			return Value(key) as string;
		}

		public double? GetNumber(string key)
		{
			return GetDouble(key);
		}

		public double? GetDouble(string key)
		{
			object value = Value(key);
			return GSJson.IsNumber(value) ? Convert.ToDouble(value) : (double?)null;
		}

		public float? GetFloat(string key)
		{
			double? value = GetDouble(key);
			return value.HasValue ? (float)value.Value : (float?)null;
		}

		public long? GetLong(string key)
		{
			double? value = GetDouble(key);
			return value.HasValue ? (long)value.Value : (long?)null;
		}

		public int? GetInt(string key)
		{
			double? value = GetDouble(key);
			return value.HasValue ? (int)value.Value : (int?)null;
		}

		public bool? GetBoolean(string key)
		{
			object value = Value(key);
			return value is bool ? (bool)value : (bool?)null;
		}

		public GSData GetGSData(string key)
		{
			return GSJson.AsGSData(Value(key));
		}

		public List<GSData> GetGSDataList(string key)
		{
			IList list = Value(key) as IList;
			if (list == null)
			{
				return null;
			}
			List<GSData> result = new List<GSData>();
			foreach (object item in list)
			{
				result.Add(GSJson.AsGSData(item));
			}
			return result;
		}

		public List<string> GetStringList(string key)
		{
			IList list = Value(key) as IList;
			if (list == null)
			{
				return null;
			}
			List<string> result = new List<string>();
			foreach (object item in list)
			{
				result.Add(item as string);
			}
			return result;
		}

		public List<int> GetIntList(string key)
		{
			IList list = Value(key) as IList;
			if (list == null)
			{
				return null;
			}
			List<int> result = new List<int>();
			foreach (object item in list)
			{
				result.Add((int)Convert.ToDouble(item));
			}
			return result;
		}

		public override string ToString()
		{
			return JSON;
		}
	}

	/// <summary>
	/// The data a request carries. The Add methods return the object so that calls can be chained.
	/// </summary>
	[JsonConverter(typeof(GSDataJsonConverter))]
	public class GSRequestData : GSData
	{
		public GSRequestData AddString(string key, string value)
		{
			data[key] = value;
			return this;
		}

		public GSRequestData AddNumber(string key, long value)
		{
			data[key] = value;
			return this;
		}

		public GSRequestData AddNumber(string key, double value)
		{
			data[key] = value;
			return this;
		}

		public GSRequestData AddBoolean(string key, bool value)
		{
			data[key] = value;
			return this;
		}

		public GSRequestData AddObject(string key, GSData value)
		{
			data[key] = value;
			return this;
		}

		public GSRequestData AddStringList(string key, List<string> value)
		{
			data[key] = new List<object>(value);
			return this;
		}

		public GSRequestData AddNumberList(string key, List<int> value)
		{
			data[key] = value.ConvertAll(v => (object)(long)v);
			return this;
		}

		/// <summary>
		/// Any value: a number, a string, a boolean, GSData, a list or an array. An enum goes out as its
		/// name, as text.
		/// </summary>
		public GSRequestData Add(string key, object value)
		{
			data[key] = value is Enum ? value.ToString() : value;
			return this;
		}
	}

	/// <summary>
	/// JSON helpers shared by the SDK stand-in: JSON text to GSData values and back.
	/// </summary>
	internal static class GSJson
	{
		public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			Formatting = Formatting.None,
			FloatFormatHandling = FloatFormatHandling.DefaultValue,
		};

		public static bool IsNumber(object value)
		{
			return value is long || value is int || value is double || value is float || value is decimal
				|| value is short || value is byte || value is uint || value is ulong || value is sbyte || value is ushort;
		}

		/// <summary>
		/// Reads a JSON object's text as GSData (null for empty text).
		/// </summary>
		public static GSData Parse(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}
			JToken token = JsonConvert.DeserializeObject<JToken>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
			return AsGSData(FromToken(token));
		}

		public static object FromToken(JToken token)
		{
			if (token == null)
			{
				return null;
			}
			switch (token.Type)
			{
				case JTokenType.Object:
					GSData obj = new GSData();
					foreach (JProperty property in ((JObject)token).Properties())
					{
						obj.BaseData[property.Name] = FromToken(property.Value);
					}
					return obj;
				case JTokenType.Array:
					List<object> list = new List<object>();
					foreach (JToken item in (JArray)token)
					{
						list.Add(FromToken(item));
					}
					return list;
				case JTokenType.Integer:
					return token.Value<long>();
				case JTokenType.Float:
					return token.Value<double>();
				case JTokenType.String:
					return token.Value<string>();
				case JTokenType.Boolean:
					return token.Value<bool>();
				default:
					return null;
			}
		}

		public static GSData AsGSData(object value)
		{
			if (value is GSData)
			{
				return (GSData)value;
			}
			IDictionary<string, object> dictionary = value as IDictionary<string, object>;
			return dictionary != null ? new GSData(dictionary) : null;
		}
	}

	/// <summary>
	/// Writes GSData as the JSON object of its values.
	/// </summary>
	internal class GSDataJsonConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return typeof(GSData).IsAssignableFrom(objectType);
		}

		public override bool CanRead
		{
			get { return false; }
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			serializer.Serialize(writer, ((GSData)value).BaseData);
		}
	}
}
