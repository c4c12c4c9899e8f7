/*
 * Chest kinds; Wood to Pet take 0 to 4, and Empty is set to 100, outside that run.
 */
using UnityEngine;

public enum Chest
{
    Empty = 100,
    Wood = 0,
    Silver = 1,
    Gold = 2,
    Royal = 3,
    Pet = 4
}
