/*
 * Holds roulette state and tuning and pushes per-slice data into the referenced Roulette.
 * FillRouletteData first sets each gold slice's value from wheelSliceValues at the current upgrade
 * level, then sets slice chances from wheelSliceChances at the roulette type's index.
 * rouletteUpgradeLevel also drives GetGoldSliceUpgradeValue and GetNextSliceToUpgrade, so every
 * list it indexes needs an entry for the current level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using GameSparks.Api.Responses;
using Facebook.Unity;

[System.Serializable]
public class RouletteModel : MVCElement, ResetableModel
{
    #region Variables

    public int spinsLeft;
    public int tmpSpins;
    public int currentMultiplier = 1;
    public int maxMultiplier = 2;
    public float secondsToFillSpin;
    public Roulette rouletteReference;
    public Button spinRouletteButton;
    public Text spinsLeftText;
    public DateTime nextWaveCompletionDate;
    public double timeToCompleteWave;
    public double secondsPassed;
    public List<DateTime> rouletteFutureSpins;
    public bool isRouletteAcelerating;
    public int spinsPerSession;

    /// <summary>
    /// Keyed by slice title ("Slice1" to "Slice6", "Attack", "Steal", "Shield", "Spins"); each list
    /// is indexed by (int)RouletteType.
    /// </summary>
    public Dictionary<string, List<int>> wheelSliceChances;
    /// <summary>
    /// Keyed "Slice1" to "Slice6"; each list is indexed by rouletteUpgradeLevel.
    /// </summary>
    public Dictionary<string, List<int>> wheelSliceValues;
    public List<int> wheelUpgradeOrder;

    #endregion

    #region Gold Roulette

    public int rouletteMaxSpins = 50;
    public int rouletteWinsPerSlice = 6;
    public float rouletteHeight;
    public int rouletteUpgradeLevel;

    #endregion

    #region Default Roulette

    public int spinsPerWave = 6;

    #endregion

    #region Properties
    public int SpinsLeft
    {
        get { return spinsLeft; }
        set { spinsLeft = value; }
    }
    #endregion



    public void ResetModel()
    {
    }

    #region Roulette Functions

    /// <summary>
    /// Truncates toward zero: with 600 seconds to fill and 599.4 passed, 0.6 remains and 0 is
    /// returned.
    /// </summary>
    public int GetTimeUntilSpinFill()
    {
        return (int)(secondsToFillSpin - secondsPassed);
    }

    public int GetTimeUntilSpinFillReversed()
    {
        // The two terms cancel, so this arithmetically equals secondsPassed, truncated to int.
        return (int)(secondsToFillSpin - (secondsToFillSpin - secondsPassed));
    }

    public void FillRouletteData(RouletteType type = RouletteType.Default)
    {
        FillRouletteSliceValue();

        FillRouletteSliceChances(type);
    }

    public void FillRouletteSliceValue()
    {
        var _currentRoulette = rouletteReference;

        var _currentLevel = rouletteUpgradeLevel;

        var _wheelValues = wheelSliceValues;

        // Gold slice i+1 takes its value from key "Slice" + (i+1); the loop is fixed at six, so
        // both the Roulette and the dictionary need all six.
        for (int i = 0; i < 6; i++)
        {
            string _currentSliceName = "Gold" + (i + 1);
            string _currentSliceTitle = "Slice" + (i + 1);

            _currentRoulette.ChangeSliceValue(_currentSliceName, _wheelValues[_currentSliceTitle][rouletteUpgradeLevel]);
        }
    }

    public void SetRouletteVisibility()
    {
        // The roulette is shown only when the bottom screen is none of Attack, Steal or
        // Construction and the chest popup is not active.
        if  (app.hudManager.screenNavigationHandler.currentBottomGameScreen != BottomGameScreens.Attack  &&
            app.hudManager.screenNavigationHandler.currentBottomGameScreen != BottomGameScreens.Steal  &&
            app.hudManager.screenNavigationHandler.currentBottomGameScreen != BottomGameScreens.Attack &&
            app.hudManager.screenNavigationHandler.currentBottomGameScreen != BottomGameScreens.Construction &&
            !app.hudManager.popUpsHandler.chestPopUp.isActiveAndEnabled)
        {
            rouletteReference.gameObject.Activate();
        }
        else
        {
            rouletteReference.gameObject.Deactivate();
        }
    }

    /// <summary>
    /// Returns how much a gold slice's value grew at the current level. Example: Slice3 values
    /// [100, 150, 250] at level 2 give 250 − 150 = 100. Level 0 would read index −1 and throw, so
    /// callers need level 1 or above.
    /// </summary>
    public int GetGoldSliceUpgradeValue(int goldSliceNumber)
    {
        string _sliceKey = "Slice" + goldSliceNumber;

        var _maxValue = wheelSliceValues[_sliceKey][rouletteUpgradeLevel];
        var _minValue = wheelSliceValues[_sliceKey][rouletteUpgradeLevel - 1];

        return _maxValue - _minValue;
    }

    public void FillRouletteSliceChances(RouletteType type)
    {
        string _currentSliceName, _currentSliceTitle;

        var _currentRoulette = rouletteReference;

        var _currentLevel = rouletteUpgradeLevel;

        var _wheelChances = wheelSliceChances;

        var _typeIndex = (int)type;

        for (int i = 0; i < 6; i++)
        {
            _currentSliceName = "Gold" + (i + 1);
            _currentSliceTitle = "Slice" + (i + 1);

            _currentRoulette.ChangeSliceChance(_currentSliceName, _wheelChances[_currentSliceTitle][_typeIndex]);
        }

        _currentSliceName = "Attack";
        _currentSliceTitle = _currentSliceName;

        _currentRoulette.ChangeSliceChance(_currentSliceName, _wheelChances[_currentSliceTitle][_typeIndex]);

        _currentSliceName = "Steal";
        _currentSliceTitle = _currentSliceName;

        _currentRoulette.ChangeSliceChance(_currentSliceName, _wheelChances[_currentSliceTitle][_typeIndex]);

        _currentSliceName = "Shield";
        _currentSliceTitle = _currentSliceName;

        _currentRoulette.ChangeSliceChance(_currentSliceName, _wheelChances[_currentSliceTitle][_typeIndex]);

        // The MoreSpins slice reads its chances from the "Spins" key, unlike the three slices
        // above, which use their own names.
        _currentSliceName = "MoreSpins";
        _currentSliceTitle = "Spins";

        _currentRoulette.ChangeSliceChance(_currentSliceName, _wheelChances[_currentSliceTitle][_typeIndex]);
    }

    public SliceComponent GetNextSliceToUpgrade()
    {
        // wheelUpgradeOrder maps upgrade level to a gold slice number; order [3, 1, …] at level 0
        // returns slice "Gold3".
        var _nextSliceIndex = wheelUpgradeOrder[rouletteUpgradeLevel];
        return rouletteReference.GetSliceByName("Gold" + _nextSliceIndex);
    }

    #endregion

    #region Enums

    public enum SliceNames { Gold1, Gold2, Gold3, Gold4, Gold5, Wish, Guardians, MoreSpins }

    #endregion
}
