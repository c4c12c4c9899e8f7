/*
 * Skill actions: one or several fireballs, a war cry, and one or several hits.
 */
using UnityEngine;

public enum SkillActionType
{
    MultipleFireBalls,
    FireBall,
    WarCry,
    Hit,
    MultipleHits
}
