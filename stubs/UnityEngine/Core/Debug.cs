// Stand-in for Unity's UnityEngine.Debug and LogType: writes the game's log to the console, as a player's log
// shows it, and hands every message to Application.logMessageReceived(Threaded).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		static bool s_inCallback;

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message)
		{
			Write(Text(message), "", LogType.Log);
		}

		public static void LogWarning(object message)
		{
			Write(Text(message), "", LogType.Warning);
		}

		public static void LogError(object message)
		{
			Write(Text(message), "", LogType.Error);
		}

		public static void LogException(Exception exception)
		{
			Write(exception.GetType().Name + ": " + exception.Message, GameFrames(exception.StackTrace), LogType.Exception);
		}

		// the stack trace without the frames of reflection and of the stand-in's own engine loop
		internal static string GameFrames(string stackTrace)
		{
			if (stackTrace == null)
				return "";
			List<string> kept = new List<string>();
			foreach (string line in stackTrace.Split('\n'))
			{
				string t = line.TrimStart();
				if (t.StartsWith("at System.Reflection.") || t.StartsWith("at System.RuntimeMethodHandle.")
					|| t.StartsWith("at UnityEngine.Messages.") || t.StartsWith("at UnityEngine.Coroutines.")
					|| t.StartsWith("at UnityEngine.Engine."))
					continue;
				kept.Add(line.TrimEnd('\r'));
			}
			return string.Join("\n", kept);
		}

		static void Write(string message, string stackTrace, LogType type)
		{
			switch (type)
			{
				case LogType.Log:
					Console.WriteLine(message);
					break;
				case LogType.Exception:
					Console.WriteLine(message);
					if (stackTrace.Length > 0)
						Console.WriteLine(stackTrace);
					break;
				default:
					Console.WriteLine(type + ": " + message);
					break;
			}
			// a handler that logs must not call itself again
			if (s_inCallback)
				return;
			s_inCallback = true;
			try
			{
				Application.RaiseLog(message, stackTrace, type);
			}
			catch (Exception e)
			{
				Console.WriteLine("Exception in a log handler: " + e);
			}
			finally
			{
				s_inCallback = false;
			}
		}
	}
}
