/*
 * Names every sound and music cue, grouped by prefix into attack, steal and roulette-play sets,
 * followed by two unprefixed Battle and Steal entries and two music tracks.
 */
using UnityEngine;

public enum AudioNames
{
    Attack_Vignette,
    Attack_ButtonChangeToCannon,
    Attack_IslandTransition,
    Attack_CannonRotate,
    Attack_CannonFire,
    Attack_HitBuilding,
    Attack_TransitionBackToRoulette,
    Attack_ShieldBreak,
    Attack_TimedShieldBreak,
    Attack_PlayerAttacked,
    Steal_Win,
    Steal_ButtonChangeToScope,
    Steal_IslandTransition,
    Steal_GuessCorrectly,
    Steal_GuessIncorrectly,
    Steal_GuessAntecipation,
    Steal_TransitionBack,
    Play_SpinButtonPressDown,
    Play_SpinButtonPressUp,
    Play_WheelStartLoop,
    Play_WheelLoop,
    Play_WheelFinish,
    Play_WheelFinish2,
    Play_ButtonPressGeneric,
    Play_PopUpOpen,
    Play_PopUpClose,
    Play_WinCoinsSmall,
    Play_WinCoinsMedium,
    Play_WinCoinsBig,
    Play_WinSpins,
    Play_WinAttack,
    Play_SpinsFill,
    Play_WinShield,
    Play_ShieldHUD,
    Play_TransitionRouletteToBuild,
    Play_TransitionBuildToRoulette,
    /// <summary>
    /// Battle and Steal carry no prefix, unlike the Music_ pair after them.
    /// </summary>
    Battle,
    Steal,
    Music_Battle,
    Music_Steal
}
