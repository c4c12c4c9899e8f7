// Stand-in for the GameSparks SDK's connection (GameSparks.Core.GS): there is no network; the connection
// is to the in-process game-server stand-in (GameServer.Server). Send hands a request's JSON to the server
// and delivers the reply on a later frame; the server's pushes reach the ScriptMessage and
// SessionTerminatedMessage listeners on a later frame. GameSparksUnity's Start makes GS available.
using System;
using GameSparks.Api.Messages;
using UnityEngine;

namespace GameSparks.Core
{
	/// <summary>
	/// The live connection object; GS.Instance is null until GameSparksUnity has started.
	/// </summary>
	public class GSInstance
	{
		internal GSInstance()
		{
		}
	}

	public static class GS
	{
		public static Action<bool> GameSparksAvailable;
		public static Action<string> GameSparksAuthenticated;

		private static GSInstance s_instance;
		private static bool s_available;
		private static string s_userId;

		static GS()
		{
			GameServer.Server.Start();
			GameServer.Server.MessageSent += OnMessageSent;
		}

		public static GSInstance Instance
		{
			get { return s_instance; }
		}

		public static bool Available
		{
			get { return s_available; }
		}

		public static bool Authenticated
		{
			get { return !string.IsNullOrEmpty(s_userId); }
		}

		/// <summary>
		/// Ends the session (nobody signed in) and connects again on the next frame.
		/// </summary>
		public static void Reset()
		{
			s_userId = null;
			SetAvailable(false);
			Engine.After(0, () => SetAvailable(true));
		}

		internal static void Connect()
		{
			if (s_instance == null)
			{
				s_instance = new GSInstance();
			}
			SetAvailable(true);
		}

		internal static void Send(string requestJson, Action<GSData> onReply)
		{
			string reply = GameServer.Server.Instance.Handle(requestJson, s_userId);
			Engine.After(0, () =>
			{
				GSData response = GSJson.Parse(reply);
				if (response.GetString("@class") == ".AuthenticationResponse" && !response.ContainsKey("error"))
				{
					s_userId = response.GetString("userId");
					if (GameSparksAuthenticated != null)
					{
						GameSparksAuthenticated(s_userId);
					}
				}
				onReply(response);
			});
		}

		private static void SetAvailable(bool available)
		{
			s_available = available;
			if (GameSparksAvailable != null)
			{
				GameSparksAvailable(available);
			}
		}

		private static void OnMessageSent(string playerId, string messageJson)
		{
			Engine.After(0, () =>
			{
				if (string.IsNullOrEmpty(s_userId) || s_userId != playerId)
				{
					return;
				}
				GSData message = GSJson.Parse(messageJson);
				if (message.GetString("@class") == ".SessionTerminatedMessage")
				{
					s_userId = null;
					if (SessionTerminatedMessage.Listener != null)
					{
						SessionTerminatedMessage.Listener(new SessionTerminatedMessage());
					}
				}
				else if (ScriptMessage.Listener != null)
				{
					ScriptMessage.Listener(new ScriptMessage(message));
				}
			});
		}
	}
}
