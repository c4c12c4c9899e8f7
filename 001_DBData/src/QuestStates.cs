/*
 * Quest states: empty, in progress, completed and locked.
 */
using UnityEngine;

public enum QuestStates
{
    Empty,
    Progress,
    Completed,
    Locked
}
