using UnityEngine;

/// <summary>
/// Values are implicit, so inserting a state renumbers those after it.
/// </summary>
public enum EnemyStates
{
	Idle,		// When NPC is doing nothing, standing still
	CombatPathfinding,
	CombatSteering,
	Attacking,
	Patrolling,
	Wandering,
	Fleeing,
	Defending,
	ForceWalkTo
}
