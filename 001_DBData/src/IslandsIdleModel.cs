/*
 * Holds idle-mode economy data: last interaction time, the piggy bank amount, per-worker rate
 * lists, per-island multipliers and wallet sizes. GetWorkerPrice combines the worker rate lists
 * with an island's multiplier to price one worker, and GetTotalPiggyBankLimit picks a wallet size
 * by the player island number read through app.model.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DBData;

public class IslandsIdleModel : MVCElement, ResetableModel
{
    [SerializeField]
    DateTime lastInteraction;

    [SerializeField]
    int updatedIsland = -1;

    [SerializeField]
    double piggyBankAmount;

    [SerializeField]
    double teste;

    [SerializeField]
    List<int> initialWorkerRates;

    [SerializeField]
    List<int> increaseWorkerRates;

    [SerializeField]
    List<float> rateToCostMultipliers;

    [SerializeField]
    List<int> walletSizes;

    [SerializeField]
    List<int> workersPerIslands;

    [SerializeField]
    List<int> workersPrices;

    [SerializeField]
    int minimumAmmountToCollect = 5000;


    #region Properties

    public DateTime LastInteraction
    {
        get { return lastInteraction; }
        set { lastInteraction = value; }
    }

    public double PiggyBankAmount
    {
        get { return piggyBankAmount; }
        set { piggyBankAmount = value; }
    }

    /// <summary>
    /// Writes the same field as PiggyBankAmount but also pushes the new amount to the workers HUD,
    /// so app.hudManager and its handlers must exist whenever this is set.
    /// </summary>
    public double PiggyBankAmountUpdateHUD
    {
        get { return piggyBankAmount; }
        set
        {
            piggyBankAmount = value;
            app.hudManager.screenNavigationHandler.workersHUDHandler.UpdateIdlePiggyValue(piggyBankAmount);
        }
    }

    public List<int> InitialWorkerRates
    {
        get { return initialWorkerRates; }
        set { initialWorkerRates = value; }
    }

    public List<int> IncreaseWorkerRates
    {
        get { return increaseWorkerRates; }
        set { increaseWorkerRates = value; }
    }

    public int UpdatedIsland
    {
        get { return updatedIsland; }
        set { updatedIsland = value; }
    }

    public List<float> RateToCostMultipliers
    {
        get { return rateToCostMultipliers; }
        set { rateToCostMultipliers = value; }
    }

    public List<int> WalletSizes
    {
        get { return walletSizes; }
        set { walletSizes = value; }
    }

    public List<int> WorkersPerIslands
    {
        get { return workersPerIslands; }
        set { workersPerIslands = value; }
    }

    public List<int> WorkersPrices
    {
        get { return workersPrices; }
        set { workersPrices = value; }
    }

    public int MinimumAmmountToCollect
    {
        get { return minimumAmmountToCollect; }
        set { minimumAmmountToCollect = value; }
    }

    #endregion

    /// <summary>
    /// Both workerNumber (and workerNumber - 1 above zero) must index the two rate lists, and
    /// islandNumber must index rateToCostMultipliers.
    /// </summary>
    public float GetWorkerPrice(int islandNumber, int workerNumber)
    {
        float _initialCost = 0f;
        // With no earlier worker the subtracted cost stays 0, giving multiplier × (initial[0] +
        // increase[0] × island).
        if (workerNumber > 0)
            _initialCost = initialWorkerRates[workerNumber - 1] + increaseWorkerRates[workerNumber - 1] * islandNumber;

        // Example: island 2, worker 1, initial [100, 300], increase [10, 20], multiplier 1.5:
        // previous cost 100 + 10×2 = 120, adjusted 300 − 120 = 180, island part 20×2 = 40, price
        // 1.5 × 220 = 330.
        float _increaseAdjustedCost = initialWorkerRates[workerNumber] - _initialCost;
        float _priceBasedOnIslandNumber = increaseWorkerRates[workerNumber] * islandNumber;

        float _priceMultiplier = rateToCostMultipliers[islandNumber];

        return _priceMultiplier * (_increaseAdjustedCost + _priceBasedOnIslandNumber);
    }

    public void ResetModel()
    {
    }

    /// <summary>
    /// Indexes walletSizes by the player island's number read through app.model, widening the int
    /// to long.
    /// </summary>
    public long GetTotalPiggyBankLimit()
    {
        return walletSizes[app.model.IslandsModel.PlayerIsland.IslandNumber];
    }

    public struct jsonFieldNames
    {
        public const string initialWorkerRates = "Idle_InitialWorkerRate";
        public const string increaseWorkerRates = "Idle_IncreaseWorkerRate";
        public const string rateToCostMultipliers = "Idle_RateToCostMultiplier";
        public const string walletSizes = "Idle_WalletSize";
    }
}
