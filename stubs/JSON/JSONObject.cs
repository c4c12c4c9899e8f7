// Stand-in for the asset store's JSONObject (global namespace): one node of a parsed JSON tree.
// Parsing is handed to Newtonsoft.Json's reader; printing is done here. An OBJECT node keeps its
// keys and values in two parallel lists (keys[i] names list[i]), an ARRAY node only the list.
// A string node holds its text, unescaped, in str; a number node its value in n (double, so times
// in milliseconds since 1970 stay exact); a bool node b. Scalars have no list and no keys.
// A missing field reads as null (GetField), as in the asset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;
using Newtonsoft.Json;

public class JSONObject
{
	public enum Type
	{
		NULL,
		STRING,
		NUMBER,
		OBJECT,
		ARRAY,
		BOOL
	}

	public Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public double n;
	public bool b;

	public float f
	{
		get { return (float)n; }
	}

	/// <summary>
	/// Number of children of an object or array; -1 for a scalar, which has no list.
	/// </summary>
	public int Count
	{
		get { return list == null ? -1 : list.Count; }
	}

	/// <summary>
	/// An empty node of type NULL.
	/// </summary>
	public JSONObject()
	{
	}

	public JSONObject(string json)
	{
		Parse(json);
	}

	/// <summary>
	/// maxDepth -2 (the default) means no depth limit; the game passes only that, so the depth
	/// arguments are accepted and the whole document is always parsed.
	/// </summary>
	public static JSONObject Create(string val, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
	{
		return new JSONObject(val);
	}

	public bool HasField(string name)
	{
		return keys != null && keys.Contains(name);
	}

	/// <summary>
	/// The value of the first field with that name, or null when there is none (or this is not an
	/// object).
	/// </summary>
	public JSONObject GetField(string name)
	{
		if (keys == null)
		{
			return null;
		}
		int index = keys.IndexOf(name);
		return index < 0 ? null : list[index];
	}

	/// <summary>
	/// Compact JSON text of this node; a string node comes back quoted and escaped.
	/// </summary>
	public override string ToString()
	{
		StringBuilder builder = new StringBuilder();
		Print(builder);
		return builder.ToString();
	}

	// An empty or blank text gives a NULL node. Text that is not JSON logs a warning and also
	// leaves a NULL node.
	private void Parse(string json)
	{
		if (string.IsNullOrWhiteSpace(json))
		{
			return;
		}
		try
		{
			using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				reader.FloatParseHandling = FloatParseHandling.Double;
				reader.MaxDepth = null;
				Next(reader);
				Read(reader);
				if (reader.Read())
				{
					throw new JsonReaderException("text after the end of the JSON value");
				}
			}
		}
		catch (JsonException e)
		{
			Clear();
			UnityEngine.Debug.LogWarning("JSONObject: improper JSON (" + e.Message + "): " + json);
		}
	}

	private void Clear()
	{
		type = Type.NULL;
		list = null;
		keys = null;
		str = null;
		n = 0;
		b = false;
	}

	// Moves to the next token that is not a comment; the end of the text is an error here.
	private static void Next(JsonTextReader reader)
	{
		do
		{
			if (!reader.Read())
			{
				throw new JsonReaderException("unexpected end of the JSON text");
			}
		}
		while (reader.TokenType == JsonToken.Comment);
	}

	// Fills this node from the reader's current token (and, for containers, what follows it).
	private void Read(JsonTextReader reader)
	{
		switch (reader.TokenType)
		{
		case JsonToken.StartObject:
			type = Type.OBJECT;
			list = new List<JSONObject>();
			keys = new List<string>();
			Next(reader);
			while (reader.TokenType != JsonToken.EndObject)
			{
				keys.Add((string)reader.Value);
				Next(reader);
				JSONObject child = new JSONObject();
				child.Read(reader);
				list.Add(child);
				Next(reader);
			}
			break;

		case JsonToken.StartArray:
			type = Type.ARRAY;
			list = new List<JSONObject>();
			Next(reader);
			while (reader.TokenType != JsonToken.EndArray)
			{
				JSONObject child = new JSONObject();
				child.Read(reader);
				list.Add(child);
				Next(reader);
			}
			break;

		case JsonToken.Integer:
		case JsonToken.Float:
			type = Type.NUMBER;
			// Integers too long for a long arrive as BigInteger.
			n = reader.Value is BigInteger ? (double)(BigInteger)reader.Value : Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
			break;

		case JsonToken.String:
			type = Type.STRING;
			str = (string)reader.Value;
			break;

		case JsonToken.Boolean:
			type = Type.BOOL;
			b = (bool)reader.Value;
			break;

		case JsonToken.Null:
		case JsonToken.Undefined:
			type = Type.NULL;
			break;

		default:
			throw new JsonReaderException("unexpected " + reader.TokenType);
		}
	}

	private void Print(StringBuilder builder)
	{
		switch (type)
		{
		case Type.OBJECT:
			builder.Append('{');
			for (int i = 0; i < list.Count; i++)
			{
				if (i > 0)
				{
					builder.Append(',');
				}
				builder.Append(JsonConvert.ToString(keys[i]));
				builder.Append(':');
				list[i].Print(builder);
			}
			builder.Append('}');
			break;

		case Type.ARRAY:
			builder.Append('[');
			for (int i = 0; i < list.Count; i++)
			{
				if (i > 0)
				{
					builder.Append(',');
				}
				list[i].Print(builder);
			}
			builder.Append(']');
			break;

		case Type.STRING:
			builder.Append(JsonConvert.ToString(str));
			break;

		case Type.NUMBER:
			builder.Append(PrintNumber(n));
			break;

		case Type.BOOL:
			builder.Append(b ? "true" : "false");
			break;

		default:
			builder.Append("null");
			break;
		}
	}

	// Whole numbers print without a fraction or exponent (1700000000000, not 1.7E+12), the rest
	// in the shortest form that reads back to the same double.
	private static string PrintNumber(double value)
	{
		if (Math.Floor(value) == value && Math.Abs(value) < 1e17)
		{
			return ((long)value).ToString(CultureInfo.InvariantCulture);
		}
		if (double.IsNaN(value) || double.IsInfinity(value))
		{
			return "null";
		}
		return value.ToString("R", CultureInfo.InvariantCulture);
	}
}
