/*
 * Two counting styles: Instant and Progressive.
 */
using UnityEngine;

public enum CountType
{
    Instant,
    Progressive
}
