/*
 * Screens for the upper game area: map and workers.
 */
using UnityEngine;

public enum UpperGameScreens {
    Map,
    Workers
}
