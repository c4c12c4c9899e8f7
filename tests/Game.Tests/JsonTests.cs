/*
 * Tests of the game's JSONManager, which reads typed fields, lists and maps from one shared config
 * string, either at its root or in a JSONObject handed in, and of Treasures.FromJson, which fills
 * its fields from a JSON string and keeps its defaults where fields are missing.
 */
using System.Collections.Generic;
using DBData;
using Xunit;

namespace Game.Tests
{
	// the game's JSONManager and a DBData parser reading through the JSONObject stand-in.
	public class JsonTests
	{
		/// <summary>
		/// a verbatim string, so each doubled quote is one quote; it holds one field of each shape
		/// that the tests read.
		/// </summary>
		const string Config = @"{
			""MaxSpins"": 50.9,
			""Name"": ""Kingdom \""One\"""",
			""Rate"": 0.25,
			""VIP"": true,
			""StartTime"": 1546300800123,
			""Prices"": [100, 250, 1000],
			""PetOrder"": [2, 0],
			""Grid"": [[1, 2], [], [3]],
			""Friends"": [""f1"", ""f2""],
			""Buildings"": { ""farm"": [1, 2, 3], ""mill"": [] },
			""Names"": { ""en"": ""Hello"", ""pt"": ""Olá"" },
			""Levels"": [ { ""Cost"": 10 }, { ""Cost"": 20 } ],
			""Island"": { ""Id"": 3, ""Owner"": { ""DisplayName"": ""Ana"" } }
		}";

		[Fact]
		public void ReadsTypedFieldsFromTheRootOrAGivenObject()
		{
			JSONManager json = new JSONManager(Config);

			Assert.True(json.HasField("VIP"));
			Assert.False(json.HasField("Missing"));
			// 50.9 read as an int comes back as 50, the fraction dropped.
			Assert.Equal(50, json.GetIntField("MaxSpins"));
			Assert.Equal("Kingdom \"One\"", json.GetStringField("Name"));
			// the value's raw JSON form, its outer quotes and escaped quotes kept, unlike
			// GetStringField.
			Assert.Equal("\"Kingdom \\\"One\\\"\"", json.GetJSONString("Name"));
			Assert.Equal(0.25f, json.GetFloatField("Rate"));
			Assert.True(json.GetBoolField("VIP"));
			// this value is past the int range, so it is read as a double.
			Assert.Equal(1546300800123d, json.GetDoubleField("StartTime"));

			// a nested object is read through the external-object forms, or printed and parsed again
			JSONObject island = json.GetJSONObject("Island");
			Assert.Equal(3, json.GetIntField("Id", island));
			JSONManager owner = new JSONManager(json.GetJSONString("Owner", island));
			Assert.Equal("Ana", owner.GetStringField("DisplayName"));
		}

		[Fact]
		public void ReadsListsAndMaps()
		{
			JSONManager json = new JSONManager(Config);

			Assert.Equal(new List<int> { 100, 250, 1000 }, json.GetIntList("Prices"));
			Assert.Equal(new List<string> { "f1", "f2" }, json.GetStringList("Friends"));
			// each number becomes the PetType with that value: 2 gives Duck, 0 gives Pig.
			Assert.Equal(new List<PetType> { PetType.Duck, PetType.Pig }, json.GetEnumList<PetType>("PetOrder"));
			List<List<int>> grid = json.GetListOfIntList("Grid");
			Assert.Equal(3, grid.Count);
			Assert.Equal(new List<int> { 1, 2 }, grid[0]);
			Assert.Empty(grid[1]);

			Dictionary<string, List<int>> buildings = json.GetDictionaryOfIntList("Buildings");
			// the keys compare as a sequence, so they must come in the document's order.
			Assert.Equal(new[] { "farm", "mill" }, buildings.Keys);
			Assert.Equal(new List<int> { 1, 2, 3 }, buildings["farm"]);
			Assert.Empty(buildings["mill"]);
			Assert.Equal("Olá", json.GetDictionaryOfString("Names")["pt"]);
			Dictionary<string, JSONObject> names = json.GetDicionaryOfJSONObject("Names");
			Assert.Equal("Hello", names["en"].str);

			List<JSONObject> levels = json.GetJObjectList("Levels");
			Assert.Equal(2, levels.Count);
			Assert.Equal(20, json.GetIntField("Cost", levels[1]));
		}

		[Fact]
		public void TreasuresParserKeepsDefaultsForMissingFields()
		{
			Treasures read = Treasures.FromJson(@"{""KeySeconds"": 1546300800123, ""Chests"": [2, 0, 1, 0],
				""MoneySpent"": 700, ""ChestSlots"": [""Gold"", ""Empty"", ""Pet""]}");

			Assert.Equal(1546300800123d, read.KeySeconds);
			Assert.Equal(new List<int> { 2, 0, 1, 0 }, read.Chests);
			Assert.Equal(700, read.MoneySpent);
			Assert.Equal(new List<Chest> { Chest.Gold, Chest.Empty, Chest.Pet }, read.ChestSlots);
			// IndexProgress is not in the input and stays 0.
			Assert.Equal(0, read.IndexProgress);

			// with nothing to read, Chests still holds four zeros and ChestSlots is empty.
			Treasures empty = Treasures.FromJson("");
			Assert.Equal(new List<int> { 0, 0, 0, 0 }, empty.Chests);
			Assert.Empty(empty.ChestSlots);
		}
	}
}
