/*
 * Four directions: up, down, left and right.
 */
using UnityEngine;

public enum Direction
{
    Up,
    Down,
    Left,
    Right
}
