/*
 * Three sections of the gameplay screen: upper, lower and treasure.
 */
using UnityEngine;

public enum GameplayScreenSection {
    Upper,
    Lower,
    Treasure
}
