/*
 * Holds island state for play: the player, attack and steal islands, the building base about to be
 * hit, cash king tiers and chances, and the mystery-treasure guess record. Secret lists the
 * building numbers already picked in the mystery guess, and its count is the number of tries.
 * HasFoundSecret checks whether it holds the building type of the player island's mystery base,
 * and IslandMysteryOver ends the guess after three tries or a find. ResetCashKingIslands walks the
 * steal islands and zeroes their cash king data.
 */
using System.Collections.Generic;
using UnityEngine;
using DBData;
using System;

[System.Serializable]

public class IslandsModel : MVCElement, ResetableModel
{
    #region Variables

    [SerializeField]
    private BuildingBase buildingBaseToBeHit;

    [SerializeField]
    private Island playerIsland;

    [SerializeField]
    private Island attackIsland;

    [SerializeField]
    private List<Island> stealIslands;

    [SerializeField]
    private int numberOfIslands;

    [SerializeField]
    private int currentIslandNumber;

    [SerializeField]
    private int lastUnlockedIslandNumber;

    [SerializeField]
    private List<CashKingTier> cashKingTiers;

    [SerializeField]
    private List<List<float>> cashKingTiersChance;

    private List<int> islandChestReward;

    private List<List<List<double>>> buildingsPrices;

    private MethodSequencer islandCompletedMS;

    [SerializeField]
    private int islandCompleteGuessTries = 0;

    public List<int> Secret = new List<int>();

    public SocialIsland FirstAttackIsland = new SocialIsland();

    public bool isPowerShotEnabled;

    #endregion

    #region Properties

    public BuildingBase BuildingBaseToBeHit
    {
        get { return buildingBaseToBeHit; }
        set { buildingBaseToBeHit = value; }
    }

    public Island PlayerIsland
    {
        get { return playerIsland; }
        set { playerIsland = value; }
    }

    public Island AttackIsland
    {
        get { return attackIsland; }
        set { attackIsland = value; }
    }

    public List<Island> StealIslands
    {
        get { return stealIslands; }
        set { stealIslands = value; }
    }

    public int NumberOfIslands
    {
        // This and CurrentIslandNumber both read the player island's number, so PlayerIsland must
        // be assigned before either is read; their setters write fields these getters never read.
        get { return playerIsland.IslandNumber; }
        set { numberOfIslands = value; }
    }

    public int CurrentIslandNumber
    {
        get { return playerIsland.IslandNumber; }
        set { currentIslandNumber = value; }
    }

    public int LastUnlockedIslandNumber
    {
        get { return lastUnlockedIslandNumber; }
        set { lastUnlockedIslandNumber = value; }
    }

    public List<CashKingTier> CashKingTiers
    {
        get { return cashKingTiers; }
        set { cashKingTiers = value; }
    }

    public List<List<float>> CashKingTiersChance
    {
        get { return cashKingTiersChance; }
        set { cashKingTiersChance = value; }
    }

    public List<int> IslandChestReward
    {
        get { return islandChestReward; }
        set { islandChestReward = value; }
    }

    public List<List<List<double>>> BuildingsPrices
    {
        get { return buildingsPrices; }
        set { buildingsPrices = value; }
    }

    public int IslandCompleteGuessTries
    {
        // Recomputes the count from Secret on each read (0 when Secret is null), so a value set
        // through the setter lasts only until the next read.
        get
        {
            if (Secret == null)
                islandCompleteGuessTries = 0;
            else
                islandCompleteGuessTries = Secret.Count;

            return islandCompleteGuessTries;
        }
        set { islandCompleteGuessTries = value; }
    }
    #endregion

    public void ResetCashKingIslands() {

        // Every steal island needs a CashKingIsland component among its children; each one has its
        // money set to 0 and its cash king flag cleared.
        for (int i = 0; i < stealIslands.Count; i++) {
            CashKingIsland cshIsland = stealIslands[i].GetComponentInChildren<CashKingIsland>();

            cshIsland.money = 0;
            cshIsland.isCashKing = false;

        }

    }

    public void ResetModel()
    {
    }

    public bool IslandMysteryOver()
    {
        // Example: Secret [2, 5] with the mystery base showing type 5 ends the guess by a find;
        // three entries in Secret end it regardless.
        if (app.model.IslandsModel.IslandCompleteGuessTries >= 3)
        {
            return true;
        }
        else if (HasFoundSecret())
        {
            return true;
        }

        return false;
    }

    public bool HasFoundSecret()
    {
        return Secret.Contains(GetCurrentIslandWithMystery());
    }

    /// <summary>
    /// Returns the building type, as an int, of the first base marked as holding the mystery
    /// treasure, or 0 when no base is marked.
    /// </summary>
    public int GetCurrentIslandWithMystery()
    {
        for (int i = 0; i < playerIsland.BuildingBases.Count; i++)
        {
            if (playerIsland.BuildingBases[i].HoldsMysteryTreasue)
            {
                return (int)playerIsland.BuildingBases[i].CurrentActiveBuilding.BuildingType;
            }
        }

        return 0;
    }

    public bool WasBuildingWasSelectecOnMystery(int buildingNumber)
    {
        return Secret.Contains(buildingNumber);
    }

    public struct CashKingTier
    {
        public int min;
        public int max;
    }
}
