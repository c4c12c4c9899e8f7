/*
 * UI animation kinds: entering or exiting a screen.
 */
using UnityEngine;

public enum UIAnimationType
{
	EnterScreen,
	ExitScreen
}
