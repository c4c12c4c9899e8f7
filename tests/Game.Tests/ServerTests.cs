using System;
using System.IO;
using DBData;
using GameServer;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Issue 5: the game's own server calls (UserDB through GamesparksPlugin) against the server stand-in, for
	// a player signed in as the boot signs in a new one, with its own data folder.
	public class ServerTests : IDisposable
	{
		readonly string m_folder = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N"));

		public ServerTests()
		{
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", m_folder);
			Engine.Reset();
			Boot.Start();
			Assert.True(Boot.Run(Boot.FrameLimit, true), Boot.Reached);
			Assert.Equal("tutorial message", Boot.Reached);
		}

		public void Dispose()
		{
			Engine.Reset();
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
			if (Directory.Exists(m_folder))
				Directory.Delete(m_folder, true);
		}

		static JObject Record
		{
			get { return Server.Instance.GetPlayer(GamesparksPlugin.Instance.UserID); }
		}

		const int Mascot = (int)BuildingType.Mascot;

		[Fact]
		public void APurchaseChangesWhatTheNextDataReadReturns()
		{
			int island = (int)Record["ActiveIsland"]["Id"];
			double cash = (double)Record["UserResources"]["Cash"];
			double price = (double)Server.Instance.Config["Island_BuildCosts"][island][Mascot][0];
			Assert.Equal(-1, (int)Record["ActiveIsland"]["Buildings"][Mascot]);

			ActiveIsland bought = null;
			UserDB.PurchaseIslandBuilding(island, Mascot, price, price, (resources, treasures, activeIsland, division) => bought = activeIsland, error => Assert.Fail(error));
			Assert.True(Engine.RunUntil(() => bought != null, 100), "purchase reply");
			Assert.Equal(0, bought.Buildings[Mascot]);

			// the next read of the player's data (GetUserDataArray) holds the purchase
			UserResources readResources = null;
			ActiveIsland readIsland = null;
			UserDB.GetPlayerIsland((resources, activeIsland) => { readResources = resources; readIsland = activeIsland; }, error => Assert.Fail(error));
			Assert.True(Engine.RunUntil(() => readIsland != null, 100), "data reply");
			Assert.Equal(0, readIsland.Buildings[Mascot]);
			Assert.Equal(cash - price, readResources[UserResourcesKey.Cash]);
		}

		[Fact]
		public void ARefusedPurchaseReachesTheErrorCallbackAndChangesNothing()
		{
			int island = (int)Record["ActiveIsland"]["Id"];
			double cash = (double)Record["UserResources"]["Cash"];

			bool replied = false;
			string error = null;
			UserDB.PurchaseIslandBuilding(island, Mascot, cash + 1, cash + 1, (resources, treasures, activeIsland, division) => replied = true, message => error = message);
			Assert.True(Engine.RunUntil(() => error != null, 100), "error reply");

			Assert.False(replied);
			Assert.Equal("NOT_ENOUGH", (string)JObject.Parse(error)["UserResources.Cash"]);
			Assert.Equal(cash, (double)Record["UserResources"]["Cash"]);
			Assert.Equal(-1, (int)Record["ActiveIsland"]["Buildings"][Mascot]);
		}
	}
}
