/// <summary>
/// Mission condition kinds in lower case, ending with empty; MissionConditions pairs each one with
/// a prefab.
/// </summary>
public enum ConditionType
{
    attack,
    buildingHouse,
    buildingMascot,
    buildingScenery,
    buildingStatue,
    buildingVehicle,
    cashKingHit,
    cashKingMiss,
    easySteal,
    facebook,
    powerAttack,
    repair,
    shield,
    steal,
    upgrade,
    wheel,
    worker,
    treasure,
    empty,
}
