/*
 * Holds shield and star totals as doubles and a serialized Island reference, each behind a plain
 * get/set property with no checks; ResetModel leaves all three unchanged.
 */
using UnityEngine;
using System;

[Serializable]

public class GameplayModel : MVCElement, ResetableModel
{
    #region Variables

    private double shields = 0;

    private double stars = 0;

    [SerializeField]
    private Island cashKingIsland;

    #endregion

    #region Properties

    public double Shields
    {
        get { return shields; }
        set { shields = value; }
    }

    public double Stars
    {
        get { return stars; }
        set { stars = value; }
    }

    public Island CashKingIsland
    {
        get { return cashKingIsland; }
        set { cashKingIsland = value; }
    }
    #endregion

    public void ResetModel()
    {
    }
}
