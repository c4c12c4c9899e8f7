/*
 * Models a reward chest as a kind plus a level, with each subclass mapping itself to a
 * localization key for its title. RegularChest starts at level 0 and keys by kind; PetChest adds a
 * pet type, fixes the kind to Chest.Pet and always returns the pet key; OldChest behaves as a
 * RegularChest.
 */
using UnityEngine;

public abstract class IChest {
	public Chest chestType;
	public int level;

	public abstract string GetChestTitleKey ();
}

public class RegularChest : IChest {

	public RegularChest (Chest chestType) {
		this.chestType = chestType;
		level = 0;
	}

	/// <summary>
	/// Pet falls through and returns an empty key.
	/// </summary>
	public override string GetChestTitleKey() {
		switch (chestType) {
		case Chest.Wood:
			return "gainChest_woodChest";
		case Chest.Silver:
			return "gainChest_silverChest";
		case Chest.Gold:
			return "gainChest_goldChest";
		case Chest.Royal:
			return "gainChest_royalChest";
		}
		return string.Empty;
	}
}

public class PetChest : IChest {
	public PetType petType;

	public PetChest (PetType petType, int level) {
		this.chestType = Chest.Pet;
		this.petType = petType;
		this.level = level;
	}

	public override string GetChestTitleKey() {
		return "gainChest_petChest";
	}
}

public class OldChest : RegularChest {
	public OldChest(Chest chestType) : base(chestType) {

	}
}
