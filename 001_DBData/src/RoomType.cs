/*
 * Room kinds; only Combat is defined.
 */
using UnityEngine;

public enum RoomType {
    Combat
}
