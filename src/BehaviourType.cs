/*
 * Names four behaviours; Attack, first at 0, is the default value.
 */
using UnityEngine;

public enum BehaviourType 
{
	Attack,
	Defend,
	Patrol,
	Wander
}
