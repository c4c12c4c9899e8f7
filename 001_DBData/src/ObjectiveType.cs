/// <summary>
/// Mission objective kinds in lower case, ending with empty; MissionObjectives maps each one to a
/// prefab.
/// </summary>
public enum ObjectiveType
{
    attack,
    build,
    coin,
    defend,
    key,
    social,
    spin,
    steal,
    treasure,
    wheel,
    worker,
    empty,
}
