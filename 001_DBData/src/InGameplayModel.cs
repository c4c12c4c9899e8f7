/*
 * Holds battle state in public fields. ResetModel zeroes the combo values, clears the game-over
 * and special-time flags and empties battleFieldPositions; the index bounds, attack distance,
 * enemy, pool and canNotify keep their values.
 */
using System.Collections.Generic;
using UnityEngine;

public class InGamePlayModel : MVCElement, ResetableModel
{
	#region Variables
	public List<Transform> battleFieldPositions = new List<Transform>();
	public int lastIndexInsideBattleField = 6;
	public int firstIndexInsideBattleField = 1;
	public int standardAttackDistance = 2;
	public bool isGameOver = false;
	public int comboLevel = 0;
	public int comboBarValue = 0;
    public int numberOfPreCachedRewardedVideos = 1;
    public GameObject enemy;
    public bool isSpecialTime = false;
    public ObjectPool objectPool;
    public List<bool> canNotify;
    #endregion

    public void ResetModel()
    {
		comboLevel = 0;
		comboBarValue = 0;
		isGameOver = false;
		battleFieldPositions.Clear();
		isSpecialTime = false;
	}
}
