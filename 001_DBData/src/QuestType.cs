/*
 * Quest kinds: earning or spending a resource, or performing one of several named actions.
 */
using UnityEngine;

public enum QuestType
{
    EarnResource,
    SpendResource,
    OpenAction,
    EvolveAction,
    DiscardAction,
    SpinAction,
    AttackAction,
    StealAction,
    BuildAction,
    RepairAction,
    InviteAction,
    ClickAction,
    BuyWorkerAction
}
