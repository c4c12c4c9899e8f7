// Stand-in for the game's GameSparks server (its cloud-code event scripts, its player database and its web
// callbacks), in-process and plain. It keeps the players' records (seeded from data/new_player.json and
// data/players.json, saved as gameserver.json in Application.persistentDataPath so that a second start
// continues), signs devices in, answers each event key that the game sends with the ScriptData keys that the
// game reads, doing the bookkeeping that the request names, pushes script messages to a signed-in player, and
// answers the game server's web addresses through UnityEngine.Engine.WebHandler. Values come from the request,
// data/config.json, data/promotions.json or the records; it holds no game balancing of its own.
// The GameSparks SDK stand-in talks to it in JSON text, as over the network: Handle(request) -> reply.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GameServer
{
	public partial class Server
	{
		private static Server s_instance;
		private static bool s_webRegistered;

		/// <summary>
		/// A script message for a player: (player id, message JSON). The SDK stand-in delivers the ones for its
		/// signed-in player.
		/// </summary>
		public static event Action<string, string> MessageSent;

		private readonly string m_dataFolder;
		private readonly JObject m_config;
		private readonly JObject m_newPlayer;
		private readonly JObject m_seed;
		private readonly JObject m_promotions;
		private JObject m_store;
		private readonly Dictionary<string, Func<Call, JObject>> m_events = new Dictionary<string, Func<Call, JObject>>();

		/// <summary>
		/// Brings the server up once (the SDK calls this on its first use); it also answers the web addresses.
		/// </summary>
		public static void Start()
		{
			if (s_instance == null)
			{
				s_instance = new Server();
			}
			if (!s_webRegistered)
			{
				s_webRegistered = true;
				Func<string, byte[], WebAnswer> previous = Engine.WebHandler;
				Engine.WebHandler = (url, postData) =>
				{
					WebAnswer answer = Instance.AnswerWeb(url, postData);
					return answer != null || previous == null ? answer : previous(url, postData);
				};
			}
		}

		public static Server Instance
		{
			get
			{
				Start();
				return s_instance;
			}
		}

		/// <summary>
		/// For tests: drops the running server and starts again from the saved file in persistentDataPath (or
		/// from data/ when there is none), as a second start of the game would.
		/// </summary>
		public static Server Restart()
		{
			s_instance = null;
			Start();
			return s_instance;
		}

		private Server()
		{
			m_dataFolder = Path.Combine(AppContext.BaseDirectory, "data");
			m_config = ReadDataObject("config.json");
			m_newPlayer = ReadDataObject("new_player.json");
			m_seed = ReadDataObject("players.json");
			m_promotions = ReadDataObject("promotions.json");
			RegisterEvents();
			Load();
		}

		public static string SavePath
		{
			get { return Path.Combine(Application.persistentDataPath, "gameserver.json"); }
		}

		/// <summary>
		/// The game configuration (data/config.json).
		/// </summary>
		public JObject Config
		{
			get { return m_config; }
		}

		/// <summary>
		/// A player's stored record, or null.
		/// </summary>
		public JObject GetPlayer(string playerId)
		{
			return string.IsNullOrEmpty(playerId) ? null : Players[playerId] as JObject;
		}

		/// <summary>
		/// The ids of all stored players, the signed-up ones and the others from data/players.json.
		/// </summary>
		public List<string> PlayerIds
		{
			get
			{
				List<string> ids = new List<string>();
				foreach (JProperty property in Players.Properties())
				{
					ids.Add(property.Name);
				}
				return ids;
			}
		}

		/// <summary>
		/// The player that a device signed in as, or null.
		/// </summary>
		public string GetPlayerIdOfDevice(string deviceId)
		{
			return J.Str(J.Obj(m_store, "Devices"), deviceId);
		}

		private JObject Players
		{
			get { return J.Obj(m_store, "Players"); }
		}

		// ---- requests

		/// <summary>
		/// Answers one request (its JSON text, as the SDK sends it) for the connection signed in as
		/// sessionPlayerId (null before sign-in); returns the reply's JSON text.
		/// </summary>
		public string Handle(string requestJson, string sessionPlayerId)
		{
			JObject request = JObject.Parse(requestJson);
			string requestClass = J.Str(request, "@class") ?? string.Empty;
			JObject reply;
			try
			{
				switch (requestClass)
				{
					case ".LogEventRequest":
						reply = HandleEvent(request, sessionPlayerId);
						break;
					case ".DeviceAuthenticationRequest":
						reply = SignInDevice(request);
						break;
					case ".FacebookConnectRequest":
					case ".GooglePlayConnectRequest":
						reply = RefuseSocialSignIn(requestClass);
						break;
					case ".PushRegistrationRequest":
						reply = RegisterPush(request, sessionPlayerId);
						break;
					case ".LeaderboardDataRequest":
						reply = LeaderboardData(request);
						break;
					default:
						reply = Error("@class", "UNKNOWN");
						break;
				}
			}
			catch (ServerError error)
			{
				reply = Error(error.Key, error.Message);
			}
			catch (Exception exception) when (exception is InvalidCastException || exception is FormatException || exception is ArgumentException || exception is NullReferenceException)
			{
				// A request that a script cannot read fails as a script error, as on the real server.
				reply = Error("error", exception.GetType().Name + ": " + exception.Message);
			}
			reply["@class"] = requestClass.Replace("Request", "Response");
			if (requestClass == ".DeviceAuthenticationRequest" || requestClass == ".FacebookConnectRequest" || requestClass == ".GooglePlayConnectRequest")
			{
				reply["@class"] = ".AuthenticationResponse";
			}
			Save();
			return reply.ToString(Formatting.None);
		}

		private JObject HandleEvent(JObject request, string sessionPlayerId)
		{
			string eventKey = J.Str(request, "eventKey");
			Func<Call, JObject> handler;
			if (eventKey == null || !m_events.TryGetValue(eventKey, out handler))
			{
				return Error("eventKey", "INVALID");
			}
			// The acting player is the one named by the "id" attribute when there is one, else the signed-in one.
			string playerId = J.Str(request, "id");
			if (string.IsNullOrEmpty(playerId))
			{
				playerId = sessionPlayerId;
			}
			if (string.IsNullOrEmpty(sessionPlayerId) && eventKey != "GetLanguages" && eventKey != "GetMetaJson" && eventKey != "GetBundlesVersion")
			{
				return Error("authentication", "NOTAUTHORIZED");
			}
			Call call = new Call(eventKey, request, playerId, GetPlayer(playerId), sessionPlayerId);
			JObject scriptData = handler(call) ?? new JObject();
			return new JObject { { "scriptData", scriptData } };
		}

		private void On(string eventKey, Func<Call, JObject> handler)
		{
			m_events[eventKey] = handler;
		}

		private static JObject Error(string key, string message)
		{
			return new JObject { { "error", new JObject { { key, message } } } };
		}

		/// <summary>
		/// A refused request; its reply carries error {key: message}.
		/// </summary>
		private sealed class ServerError : Exception
		{
			public readonly string Key;

			public ServerError(string key, string message) : base(message)
			{
				Key = key;
			}
		}

		/// <summary>
		/// One event request: its key, attributes, the acting player and the signed-in player.
		/// </summary>
		private sealed class Call
		{
			public readonly string EventKey;
			public readonly JObject Request;
			public readonly string PlayerId;
			public readonly string SessionPlayerId;
			private readonly JObject m_player;

			public Call(string eventKey, JObject request, string playerId, JObject player, string sessionPlayerId)
			{
				EventKey = eventKey;
				Request = request;
				PlayerId = playerId;
				m_player = player;
				SessionPlayerId = sessionPlayerId;
			}

			/// <summary>
			/// The acting player's record; a request for a player that does not exist is refused.
			/// </summary>
			public JObject Player
			{
				get
				{
					if (m_player == null)
					{
						throw new ServerError("id", "NOT_FOUND");
					}
					return m_player;
				}
			}

			/// <summary>
			/// The request's "json" attribute (empty when there is none).
			/// </summary>
			public JObject Json
			{
				get { return Request["json"] as JObject ?? new JObject(); }
			}

			public string Attr(string name)
			{
				return J.Str(Request, name);
			}

			public double Number(string name)
			{
				return J.Num(Request, name);
			}
		}

		// ---- records

		private JObject ReadDataObject(string fileName)
		{
			string path = Path.Combine(m_dataFolder, fileName);
			return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
		}

		private void Load()
		{
			if (File.Exists(SavePath))
			{
				m_store = JObject.Parse(File.ReadAllText(SavePath));
				return;
			}
			m_store = new JObject { { "NextPlayer", 1 }, { "Devices", new JObject() }, { "Players", new JObject() } };
			JObject others = J.Obj(m_seed, "Players");
			foreach (JProperty property in others.Properties())
			{
				JObject record = (JObject)m_newPlayer.DeepClone();
				record.Merge(property.Value, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
				Players[property.Name] = record;
			}
		}

		private void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(SavePath));
			File.WriteAllText(SavePath, m_store.ToString(Formatting.Indented));
		}

		private static double Now
		{
			get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
		}

		/// <summary>
		/// Copies of the named parts of a record: {key: record[key]} for each key that it holds.
		/// </summary>
		private static JObject Parts(JObject record, params string[] keys)
		{
			JObject result = new JObject();
			foreach (string key in keys)
			{
				JToken value = J.Get(record, key);
				if (value != null)
				{
					result[key] = value.DeepClone();
				}
			}
			return result;
		}

		// ---- pushes

		/// <summary>
		/// Sends a script message with the data {"data": data} to a player (delivered if that player is signed
		/// in).
		/// </summary>
		private static void Push(string playerId, JObject data)
		{
			JObject message = new JObject
			{
				{ "@class", ".ScriptMessage" },
				{ "extCode", "Notification" },
				{ "data", new JObject { { "data", data } } },
			};
			if (MessageSent != null)
			{
				MessageSent(playerId, message.ToString(Formatting.None));
			}
		}
	}
}
