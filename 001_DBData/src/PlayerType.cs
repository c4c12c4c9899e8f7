/*
 * Player categories: None plus three numbered types.
 */
using UnityEngine;

public enum PlayerType
{
    None,
    Type1,
    Type2,
    Type3
}
