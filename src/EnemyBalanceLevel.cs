/*
 * Names three balance levels, Low through High, numbered 0 to 2.
 */
using UnityEngine;

public enum EnemyBalanceLevel
{
	Low,
	Medium,
	High
}
