using UnityEngine;

/// <summary>
/// Slots of InGameplayModel.canNotify, the seven flags behind the main options badges. Other
/// callers index the slots by number: 0 idle workers, 1 island buildings, 3 social and daily,
/// 4 store, 5 pets.
/// </summary>
public enum NotificationType
{
    MainOptions = 2,
    Newsfeed = 6
}
