/*
 * Names three difficulty settings for lives and checkpoint healing, numbered 0 to 2.
 */
using UnityEngine;

public enum DifficultyType
{
	LivesOnStart,
	CheckPointLives,
	CheckpointHealing
}
