using System;
using System.IO;
using GameServer;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Issue 10: the boot as the host program runs it, each test with its own data folder.
	public class BootTests : IDisposable
	{
		readonly string m_folder = Path.Combine(Path.GetTempPath(), "boot-" + Guid.NewGuid().ToString("N"));

		public BootTests()
		{
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", m_folder);
		}

		public void Dispose()
		{
			Engine.Reset();
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
			if (Directory.Exists(m_folder))
				Directory.Delete(m_folder, true);
		}

		static JObject StoredPlayer()
		{
			return Server.Instance.GetPlayer(GamesparksPlugin.Instance.UserID);
		}

		[Fact]
		public void NewPlayerReachesTheNamePopupWithTheServersNewRecord()
		{
			Boot.Start();
			Assert.True(Boot.Run(Boot.FrameLimit, false), Boot.Reached);
			Assert.Equal("name popup", Boot.Reached);

			JObject record = StoredPlayer();
			UserModel user = MVCApplication.instance.model.UserModel;
			Assert.Equal((string)record["SocialInfo"]["DisplayName"], user.SocialInfo.DisplayName);
			Assert.Equal((int)record["PlayerStatus"]["GameStatus"], (int)user.PlayerStatus.GameStatus);
			Assert.Equal((int)record["Analytics"]["Session"], user.Analytics.Session);
		}

		[Fact]
		public void ReturningPlayerReachesTheWheelWithTheStoredResources()
		{
			Boot.Start();
			Assert.True(Boot.Run(Boot.FrameLimit, true), Boot.Reached);
			string playerId = GamesparksPlugin.Instance.UserID;

			// the player finished the tutorial and has these resources stored
			JObject saved = JObject.Parse(File.ReadAllText(Server.SavePath));
			JObject record = (JObject)saved["Players"][playerId];
			record["PlayerStatus"]["GameStatus"] = (int)GameStatus.GAMEPLAY_DEFAULT;
			record["UserResources"]["Cash"] = 1234567;
			record["UserResources"]["Gems"] = 89;
			File.WriteAllText(Server.SavePath, saved.ToString());

			Boot.Start();
			Assert.True(Boot.Run(Boot.FrameLimit, true), Boot.Reached);
			Assert.Equal("wheel screen", Boot.Reached);
			Assert.Equal(playerId, GamesparksPlugin.Instance.UserID);
			UpperHUDHandler topBar = MVCApplication.instance.hudManager.upperHUDHandler;
			string cash = NumberFormatter.ToFormattedString(1234567d), gems = NumberFormatter.ToFormattedString(89d);
			Assert.True(Engine.RunUntil(() => topBar.money.text == cash && topBar.gems.text == gems, 300), topBar.money.text + " / " + topBar.gems.text);
		}
	}
}
