using System;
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
	public class ServerTests : MainScene
	{
		public ServerTests() : base("server")
		{
			NewPlayer();
			Assert.Equal("tutorial message", Boot.Reached);
		}

		const int Mascot = (int)BuildingType.Mascot;

		[Fact]
		public void APurchaseChangesWhatTheNextDataReadReturns()
		{
			int island = (int)Stored["ActiveIsland"]["Id"];
			double cash = (double)Stored["UserResources"]["Cash"];
			double price = (double)Server.Instance.Config["Island_BuildCosts"][island][Mascot][0];
			Assert.Equal(-1, (int)Stored["ActiveIsland"]["Buildings"][Mascot]);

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
			int island = (int)Stored["ActiveIsland"]["Id"];
			double cash = (double)Stored["UserResources"]["Cash"];

			bool replied = false;
			string error = null;
			UserDB.PurchaseIslandBuilding(island, Mascot, cash + 1, cash + 1, (resources, treasures, activeIsland, division) => replied = true, message => error = message);
			Assert.True(Engine.RunUntil(() => error != null, 100), "error reply");

			Assert.False(replied);
			Assert.Equal("NOT_ENOUGH", (string)JObject.Parse(error)["UserResources.Cash"]);
			Assert.Equal(cash, (double)Stored["UserResources"]["Cash"]);
			Assert.Equal(-1, (int)Stored["ActiveIsland"]["Buildings"][Mascot]);
		}
	}
}
