using System;
using System.Collections.Generic;
using DBData;
using GameSparks.Core;
using Xunit;

namespace Game.Tests
{
	// the resource names that the game matches against the server's keys.
	public class NameTests
	{
		// every key of UserResources in a player's record as the server keeps it (data/new_player.json)
		static readonly string[] ServerKeys =
		{
			"Cash", "Gems", "Keys", "Shields", "Spins", "Exp",
			"CEasySteal", "CPowerShot", "CRepairAllBuildings", "CRouletteUpgrade",
			"PPigBronze", "PPigSilver", "PPigGold", "PWolfBronze", "PWolfSilver", "PWolfGold",
			"PDuckBronze", "PDuckSilver", "PDuckGold", "PElephantBronze", "PElephantSilver", "PElephantGold",
			"PFoxBronze", "PFoxSilver", "PFoxGold", "PParrotBronze", "PParrotSilver", "PParrotGold"
		};

		[Fact]
		public void ReadsEveryResourceTheServerSends()
		{
			// as the JSON reader hands them over: whole numbers as long, one fraction as double,
			// and a key that is no resource
			Dictionary<string, object> sent = new Dictionary<string, object>();
			for (int i = 0; i < ServerKeys.Length; i++)
				sent[ServerKeys[i]] = (long)(i + 1);
			sent["Exp"] = 12.5;
			sent["LastUpdate"] = 1546300800123L;

			UserResources resources = DBUtils.UserResourcesFromGSData(new GSData(sent));

			Assert.Equal(ServerKeys.Length, resources.Count);
			Assert.Equal(1, resources[UserResourcesKey.Cash]);
			Assert.Equal(2, resources[UserResourcesKey.Gems]);
			Assert.Equal(3, resources[UserResourcesKey.Keys]);
			Assert.Equal(4, resources[UserResourcesKey.Shields]);
			Assert.Equal(5, resources[UserResourcesKey.Spins]);
			Assert.Equal(12.5, resources[UserResourcesKey.Exp]);
			Assert.Equal(7, resources[UserResourcesKey.CEasySteal]);
			Assert.Equal(10, resources[UserResourcesKey.CRouletteUpgrade]);
			Assert.Equal(0, resources[UserResourcesKey.Tokens]);

			Assert.Empty(DBUtils.UserResourcesFromGSData(null));
		}

		[Fact]
		public void EveryPetHasItsThreeTokens()
		{
			Assert.Equal(UserResourcesKey.PFoxSilver, PetType.Fox.GetToken(TokenType.Silver));

			// each pet's token is a key that the server sends, as the pet upgrade reads them
			foreach (PetType pet in Enum.GetValues(typeof(PetType)))
				foreach (TokenType token in Enum.GetValues(typeof(TokenType)))
					Assert.Contains(pet.GetToken(token).ToString(), ServerKeys);
		}
	}
}
