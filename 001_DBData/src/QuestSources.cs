/*
 * Sources of a quest event. Any is set to 0, so a default QuestSources value means any source.
 */
using UnityEngine;

public enum QuestSources
{
    Any = 0,
    Friend,
    Revenge,
    Roulette,
    Attack,
    Steal,
    Facebook,
    Chest,
    Build,
    Repair,
    Statue,
    Vehicle,
    Scenery,
    Mascot,
    House,
    Mystery,
    Treasure,
    Idle,
    Pet,
    PetSelf,
    Shield,
    x2,
    CashKingHit,
    CashKingMiss,
    Purchase
}
