// Stand-in for the GameSparks SDK's pushed messages (GameSparks.Api.Messages): GS hands each message that
// the game-server stand-in pushes to the static Listener of its kind, on a later frame.
using System;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
	/// <summary>
	/// A message that a server script sent to this player; Data is the object that the script set.
	/// </summary>
	public class ScriptMessage
	{
		public static Action<ScriptMessage> Listener;

		private readonly GSData m_message;

		public ScriptMessage(GSData message)
		{
			m_message = message;
		}

		public GSData Data
		{
			get { return m_message.GetGSData("data"); }
		}
	}

	/// <summary>
	/// Sent when the server ends this connection's session (the account signed in elsewhere).
	/// </summary>
	public class SessionTerminatedMessage
	{
		public static Action<SessionTerminatedMessage> Listener;

		public SessionTerminatedMessage()
		{
		}
	}
}
