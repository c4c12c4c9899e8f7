using System.Collections.Generic;
using System.IO;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// the boot as the host program runs it, each test with its own data folder.
	public class BootTests : MainScene
	{
		public BootTests() : base("boot")
		{
		}

		[Fact]
		public void NewPlayerReachesTheNamePopupWithTheServersNewRecord()
		{
			Start();
			Assert.True(Boot.Run(Boot.FrameLimit, false), Boot.Reached);
			Assert.Equal("name popup", Boot.Reached);

			JObject record = Stored;
			UserModel user = MVCApplication.instance.model.UserModel;
			Assert.Equal((string)record["SocialInfo"]["DisplayName"], user.SocialInfo.DisplayName);
			Assert.Equal((int)record["PlayerStatus"]["GameStatus"], (int)user.PlayerStatus.GameStatus);
			Assert.Equal((int)record["Analytics"]["Session"], user.Analytics.Session);
		}

		[Fact]
		public void ReturningPlayerReachesTheWheelWithTheStoredResources()
		{
			NewPlayer();
			string playerId = Me;

			// the player finished the tutorial and has these resources stored
			Continue((record, players) =>
			{
				record["UserResources"]["Cash"] = 1234567;
				record["UserResources"]["Gems"] = 89;
			});
			Assert.Equal(playerId, GamesparksPlugin.Instance.UserID);
			UpperHUDHandler topBar = MVCApplication.instance.hudManager.upperHUDHandler;
			string cash = NumberFormatter.ToFormattedString(1234567d), gems = NumberFormatter.ToFormattedString(89d);
			Assert.True(Engine.RunUntil(() => topBar.money.text == cash && topBar.gems.text == gems, 300), topBar.money.text + " / " + topBar.gems.text);
		}

		// a bundle lost from the device after the first load: loading again (as the download popup's button
		// restarts it) fetches only that one, and calls back once it is there
		[Fact]
		public void LoadingAgainFetchesTheOneLostBundleAndCallsBack()
		{
			NewPlayer();
			string pets = Path.Combine(Application.persistentDataPath, "pets");
			Assert.True(File.Exists(pets));
			File.Delete(pets);

			bool? fetched = null;
			AssetsManager.instance.GetVersion(() => fetched = File.Exists(pets));
			Assert.True(Engine.RunUntil(() => fetched != null, 300), "no callback");
			Assert.True(fetched, "called back before the bundle was fetched");
			Assert.Equal(new[] { "pets" }, Get<Dictionary<string, JSONObject>>(AssetsManager.instance, "BundleDict").Keys);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
