/*
 * Seven enemy kinds, from Goblin to Frog.
 */
using UnityEngine;

public enum EnemyType {
    Goblin,
    Dragon,
    Golem,
    Bat,
    Mole,
    Yeti,
    Frog
}
