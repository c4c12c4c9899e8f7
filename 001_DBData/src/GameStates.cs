/*
 * Top-level game states: menu, gameplay and paused.
 */
using UnityEngine;

public enum GameStates {
    Menu,
    Gameplay,
    Paused
}
