/*
 * Six pet species, and the sound cues for pets, from a giggle to a level-up.
 */
using UnityEngine;

public enum PetType
{
    Pig,
    Wolf,
    Duck,
    Elephant,
    Fox,
    Parrot
}

public enum PetSounds
{
    Giggle,
    StartSteal,
    StartAttack,
    SmallWin,
    BigWin,
    Alert,
    Rope,
    Sleep,
    Unlock,
    LevelUp
}
