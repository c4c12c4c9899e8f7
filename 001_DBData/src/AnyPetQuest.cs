using UnityEngine;

/// <summary>
/// The subtype wildcard of quests and quest events: Any.ToString() is the "Any" that
/// IQuest.IsGeneralQuest tests.
/// </summary>
public enum AnyPetQuest
{
    Any
}
