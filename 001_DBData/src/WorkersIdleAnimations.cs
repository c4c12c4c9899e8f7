/*
 * Idle animation names for workers, internal to this assembly.
 */
using UnityEngine;

internal enum WorkersIdleAnimations {
    lunch_left,
    sleep_right,
    phone,
    lunch_right,
    sleep_left
}
