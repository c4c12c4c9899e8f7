/*
 * Three quest difficulty levels: easy, medium and hard.
 */
using UnityEngine;

public enum QuestDifficulty {
    Easy,
    Medium,
    Hard
}
