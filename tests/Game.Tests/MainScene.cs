using System;
using System.IO;
using System.Reflection;
using GameServer;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	// The tests that start the game as the host program does: each test has a data folder of its own (a new
	// player), removed afterwards; a start forgets what earlier starts in this test process left in the game's
	// static fields; a player is continued with an edited record; and the look-ups that these tests share.
	public abstract class MainScene : IDisposable
	{
		protected readonly string m_folder;
		readonly ITestOutputHelper m_output;

		// name: the data folder's prefix; output: where the exceptions that the frames logged are written
		protected MainScene(string name, ITestOutputHelper output = null)
		{
			m_output = output;
			m_folder = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", m_folder);
		}

		public virtual void Dispose()
		{
			if (m_output != null)
				foreach (string exception in Engine.Exceptions)
					m_output.WriteLine(exception);
			Engine.Reset();
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
			if (Directory.Exists(m_folder))
				Directory.Delete(m_folder, true);
		}

		// ---- starts

		// a start of the game as the host's, in a process that has run earlier starts
		public static void Start()
		{
			ForgetEarlierStarts();
			Boot.Start();
		}

		// The game's static fields outlive Engine.Reset in one test process; a new start of the game has them
		// as a new process does: the friends, the users' info and the league rooms not cached, the promotion
		// popup's guard down, and no wheel views of earlier starts subscribed to the wheel's static events
		// (Engine.Reset sends no OnDisable; each would spend a spin).
		static void ForgetEarlierStarts()
		{
			foreach (FieldInfo field in new[]
			{
				typeof(SocialManager).GetField("m_friends", BindingFlags.Static | BindingFlags.NonPublic),
				typeof(SocialManager).GetField("m_usersInfo", BindingFlags.Static | BindingFlags.NonPublic),
				typeof(LeaderboardManager).GetField("m_leaderboardRoom", BindingFlags.Static | BindingFlags.NonPublic),
				typeof(LeaderboardManager).GetField("m_leaderboardConfig", BindingFlags.Static | BindingFlags.NonPublic),
			})
				field.SetValue(null, Activator.CreateInstance(field.FieldType));
			typeof(LeaderboardPromotionHUDHandler).GetField("m_alreadySetup", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
			foreach (FieldInfo field in typeof(Roulette).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(field.FieldType))
					field.SetValue(null, null);
		}

		// a new player's start, run until the game waits for the player (past the name popup)
		public static void NewPlayer()
		{
			Start();
			Assert.True(Boot.Run(Boot.FrameLimit, true), Boot.Reached);
		}

		// The player that the start before made, started again as one who finished the tutorials, to the wheel
		// screen; edit changes the stored records first (given the player's record and all the players by id).
		public static void Continue(Action<JObject, JObject> edit)
		{
			JObject saved = JObject.Parse(File.ReadAllText(Server.SavePath));
			JObject players = (JObject)saved["Players"];
			JObject record = (JObject)players[Me];
			record["PlayerStatus"]["GameStatus"] = (int)GameStatus.GAMEPLAY_DEFAULT;
			record["PlayerStatus"]["InGamePlayTutorials"] = new JArray(0, 1, 2, 3);
			edit(record, players);
			File.WriteAllText(Server.SavePath, saved.ToString());

			Start();
			Assert.True(Boot.Run(Boot.FrameLimit, true), Boot.Reached);
			Assert.Equal("wheel screen", Boot.Reached);
		}

		// A start in which the guest, once signed in, is made a returning player past the tutorials (its record
		// changed by change, as the server holds it), then run to the wheel screen.
		public static MVCApplication Returning(Action<JObject> change)
		{
			Start();
			for (int i = 0; i < 600 && string.IsNullOrEmpty(Me); i++)
				Boot.Run(1, true);
			JObject record = Stored;
			record["PlayerStatus"]["GameStatus"] = (int)GameStatus.GAMEPLAY_DEFAULT;
			record["PlayerStatus"]["InGamePlayTutorials"] = new JArray(0, 1, 2, 3);
			change(record);
			Assert.True(Boot.Run(Boot.FrameLimit, true), Boot.Reached);
			Assert.Equal("wheel screen", Boot.Reached);
			return App;
		}

		// ---- look-ups

		public static MVCApplication App
		{
			get { return MVCApplication.instance; }
		}

		// the player's id and stored record
		public static string Me
		{
			get { return GamesparksPlugin.Instance.UserID; }
		}

		public static JObject Stored
		{
			get { return Server.Instance.GetPlayer(Me); }
		}

		public static double Now
		{
			get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
		}

		// the game's own copy of a resource (the inventory's)
		public static double Held(DBData.UserResourcesKey key)
		{
			double amount = -1;
			InventoryManager.instance.GetResource(key, (double value) => amount = value, true);
			return amount;
		}

		// a serialized field of a component or a prefab's part, as the scene file holds it
		public static T Get<T>(object owner, string field)
		{
			return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
		}
	}
}
