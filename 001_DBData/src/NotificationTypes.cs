/*
 * Notification categories: spins, keys, immunity cash and daily reward.
 */
using UnityEngine;

public enum NotificationTypes
{
    Spins,
    Keys,
    ImmunityCash,
    DailyReward
}
