/*
 * Serializable integer values for rock, paper and scissor.
 */
using UnityEngine;

[System.Serializable]
public struct RockPaperScissor {
    public int Rock;
    public int Paper;
    public int Scissor;
}
