// Part of the game-server stand-in (in-process, see Server.cs): signing in, the game configuration, the
// languages and the web addresses (game version, localization texts).
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GameServer
{
	public partial class Server
	{
		// ---- sign-in

		/// <summary>
		/// A device signs in as its player; an unknown device becomes a new player made from
		/// data/new_player.json.
		/// </summary>
		private JObject SignInDevice(JObject request)
		{
			string deviceId = J.Str(request, "deviceId");
			if (string.IsNullOrEmpty(deviceId))
			{
				throw new ServerError("deviceId", "REQUIRED");
			}
			string playerId = GetPlayerIdOfDevice(deviceId);
			bool newPlayer = playerId == null;
			if (newPlayer)
			{
				playerId = CreatePlayer();
				J.Obj(m_store, "Devices")[deviceId] = playerId;
			}
			JObject player = GetPlayer(playerId);
			JObject socialInfo = J.Obj(player, "SocialInfo");
			return new JObject
			{
				{ "authToken", "token-" + playerId },
				{ "displayName", J.Str(socialInfo, "DisplayName") ?? string.Empty },
				{ "newPlayer", newPlayer },
				{ "userId", playerId },
				{ "scriptData", new JObject
					{
						{ "FacebookId", J.Str(socialInfo, "FacebookId") ?? string.Empty },
						{ "GoogleId", J.Str(socialInfo, "GoogleId") ?? string.Empty },
					}
				},
			};
		}

		private string CreatePlayer()
		{
			long number = (long)J.Num(m_store, "NextPlayer", 1);
			m_store["NextPlayer"] = number + 1;
			string playerId = "5c1b" + number.ToString("x20");
			JObject record = (JObject)m_newPlayer.DeepClone();
			record["CreationDate"] = J.Number(Now);
			J.Set(record, "PlayerStatus.LastLogin", J.Number(Now));
			J.Set(record, "SocialInfo.FriendCode", playerId.Substring(playerId.Length - 8).ToUpperInvariant());
			Players[playerId] = record;
			return playerId;
		}

		/// <summary>
		/// A social sign-in needs the social network to check its token; there is no network, so it fails.
		/// </summary>
		private static JObject RefuseSocialSignIn(string requestClass)
		{
			return Error(requestClass == ".FacebookConnectRequest" ? "accessToken" : "code", "NOTAUTHENTICATED");
		}

		private JObject RegisterPush(JObject request, string sessionPlayerId)
		{
			JObject player = GetPlayer(sessionPlayerId);
			if (player == null)
			{
				return Error("authentication", "NOTAUTHORIZED");
			}
			J.Set(player, "Push." + (J.Str(request, "deviceOS") ?? "FCM"), J.Str(request, "pushId"));
			return new JObject { { "registrationId", sessionPlayerId + "-" + (J.Str(request, "deviceOS") ?? "FCM") } };
		}

		// ---- meta events

		/// <summary>
		/// The whole game configuration (data/config.json).
		/// </summary>
		private JObject GetMetaJson(Call call)
		{
			return new JObject { { "json", m_config.DeepClone() } };
		}

		/// <summary>
		/// The languages (data/languages.json), one object per language.
		/// </summary>
		private JObject GetLanguages(Call call)
		{
			string path = Path.Combine(m_dataFolder, "languages.json");
			JArray languages = File.Exists(path) ? JArray.Parse(File.ReadAllText(path)) : new JArray();
			return new JObject { { "result", languages } };
		}

		/// <summary>
		/// The asset bundles' versions: the blank bundles of data/bundles, version 1, for this build's version.
		/// </summary>
		private JObject GetBundlesVersion(Call call)
		{
			JObject bundles = new JObject();
			foreach (string file in Directory.GetFiles(Path.Combine(m_dataFolder, "bundles")))
				bundles[Path.GetFileName(file)] = new JObject { { "version", 1 }, { "preload", false } };
			return new JObject { { "json", new JObject { { "bundles", new JObject { { "art", bundles } } }, { "versions", new JArray(Application.version) } } } };
		}

		// ---- web addresses

		/// <summary>
		/// Answers the game server's callback addresses (https://KEY.live|preview.gamesparks.net/callback/KEY/NAME/SECRET);
		/// null for any other address.
		/// </summary>
		private WebAnswer AnswerWeb(string url, byte[] postData)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !uri.Host.EndsWith(".gamesparks.net", StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}
			string[] segments = uri.AbsolutePath.Trim('/').Split('/');
			string callback = segments.Length >= 3 && segments[0] == "callback" ? segments[2] : string.Empty;
			switch (callback)
			{
				case "gameversion":
					return new WebAnswer { text = GameVersionText() };
				case "localization":
					string text = LocalizationText(QueryValue(uri, "language"));
					return text == null ? new WebAnswer { error = "404 Not Found" } : new WebAnswer { text = text };
				default:
					return new WebAnswer { error = "404 Not Found" };
			}
		}

		/// <summary>
		/// The build versions that the server accepts: this build's own version, for live, review and preview.
		/// </summary>
		private static string GameVersionText()
		{
			JObject result = new JObject
			{
				{ "BuildVersionLive", Application.version },
				{ "BuildVersionReview", Application.version },
				{ "BuildVersionPreview", Application.version },
			};
			return new JObject { { "result", result } }.ToString(Formatting.None);
		}

		/// <summary>
		/// data/localization/N.json for the asked language; a language with no texts gets the first available
		/// language of data/languages.json.
		/// </summary>
		private string LocalizationText(string language)
		{
			string folder = Path.Combine(m_dataFolder, "localization");
			string path = Path.Combine(folder, (language ?? string.Empty) + ".json");
			int number;
			if (!int.TryParse(language, out number) || !File.Exists(path))
			{
				path = null;
				foreach (JToken entry in (JArray)GetLanguages(null)["result"])
				{
					string candidate = Path.Combine(folder, J.Num(entry, "_id", -1) + ".json");
					if (J.Bool(entry, "IsAvailable") && File.Exists(candidate))
					{
						path = candidate;
						break;
					}
				}
			}
			return path == null ? null : File.ReadAllText(path);
		}

		private static string QueryValue(Uri uri, string name)
		{
			foreach (string pair in uri.Query.TrimStart('?').Split('&'))
			{
				int equals = pair.IndexOf('=');
				if (equals > 0 && pair.Substring(0, equals) == name)
				{
					return Uri.UnescapeDataString(pair.Substring(equals + 1));
				}
			}
			return null;
		}
	}
}
