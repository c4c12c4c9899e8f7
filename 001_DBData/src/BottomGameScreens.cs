/*
 * Names the four screens for the bottom game area: roulette, construction, attack and steal.
 */
using UnityEngine;

public enum BottomGameScreens {
    Roulette,
    Construction,
    Attack,
    Steal
}
