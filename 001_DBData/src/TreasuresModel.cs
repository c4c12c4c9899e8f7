/*
 * Holds the treasure state: key-crafting seconds, chest index progress, money spent, chest wallet,
 * chest slots and per-chest loot tables. LoadModel copies server Treasures into these fields and
 * then calls TreasuresUtils.AddSecondsToKey with the last interaction time. Keys build up as
 * seconds in SecondsToKey, from which KeysAvailable and SecondsToNextKey are derived.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreasuresModel : MVCElement {

	double secondsToKey;
	public double SecondsToKey {
		get { return secondsToKey; }
		set {
			// With MaxKeysToClaimBase 3 and SecondsToCraftKey 600, values are clamped to the range
			// 0 to 1800.
			if (value > TotalSecondsLimit) {
				value = TotalSecondsLimit;
			} else if ( value < 0 ) {
				value = 0;
			}
			secondsToKey = value;
		}
	}

	public double SecondsToNextKey {
		get {
			// Seconds left in the current key: with 600 per key and 1500 stored, 1500 % 600 is
			// 300, so 300 remain.
			return SecondsToCraftKey - secondsToKey % SecondsToCraftKey;
		}
	}

	public int MaxKeysToClaimBase;
	public double SecondsToCraftKey;

	double indexIncreasePerIsland;
	public double IndexIncreasePerIsland
	{
		get { return indexIncreasePerIsland; }
		set { indexIncreasePerIsland = value; }
	}

	public double LimitOfSeconds {
		get { return app.model.TreasuresModel.MaxKeysToClaimBase * app.model.TreasuresModel.SecondsToCraftKey; }
		set { }
	}

	public bool isLimitTimePassed {
		// The setter of SecondsToKey clamps to TotalSecondsLimit, so the limit counts as passed once
		// it is reached.
		get { return SecondsToKey >= TotalSecondsLimit; }
		set { }
	}

    public double TotalSecondsLimit {
        get { return MaxKeysToClaimBase * SecondsToCraftKey; }
    }

	public int KeysAvailable
	{
		// Only whole keys count: 1500 seconds at 600 per key is 2.5, which is floored to 2.
		get { return Mathf.FloorToInt((float)(app.model.TreasuresModel.SecondsToKey / app.model.TreasuresModel.SecondsToCraftKey)); }
	}


	double chestIndexValue;
	double moneySpent;
	double moneySpentCache;

	int currentChestIndex;
	public double ChestIndexValue {
		get { return chestIndexValue; }
		set { chestIndexValue = value; }
	}

	public double MoneySpent {
		get { return moneySpent; }
		set { moneySpent = value; }
	}
	public double MoneySpentCache {
		get { return moneySpentCache; }
		set { moneySpentCache = value; }
	}


	public int CurrentChestIndex {
		get { return currentChestIndex; }
		private set { currentChestIndex = value; }
	}

	public List<int> ChestsWallet { get; private set; }
	public List<Chest> ChestSlots { get; private set; }

	public List<Chest> ChestDropCycle = new List<Chest>();

	public List<Material> ChestMaterials_bot = new List<Material>();
	public List<Material> ChestMaterials_top = new List<Material>();

	public void LoadModel(DBData.Treasures treasures) {

		LoadModel (treasures, true);

	}

	public void LoadModel(DBData.Treasures treasures, bool updateCache) {
		SecondsToKey = treasures.KeySeconds;

		CurrentChestIndex = treasures.IndexProgress;

		ChestsWallet = treasures.Chests;
		MoneySpent = treasures.MoneySpent;

		// Passing false keeps the earlier MoneySpentCache; the one-argument overload always
		// refreshes it.
		if (updateCache) {
			MoneySpentCache = treasures.MoneySpent; 
		}

		ChestSlots = treasures.ChestSlots;

		TreasuresUtils.AddSecondsToKey(treasures.LastInteraction);
	}

	public Dictionary<Chest, List<Dictionary<string, float>>> ChestLoot = new Dictionary<Chest, List<Dictionary<string, float>>>();

	public int GetKeysPerChest(IChest iChest) {
		// Throws when the chest type, level or "Keys" entry is missing, and the float is truncated
		// to int.
		return (int)ChestLoot[iChest.chestType][iChest.level]["Keys"];
	}
}
