/*
 * Names two patrol routes: Loop at 0, PingPong at 1.
 */
using UnityEngine;

public enum PatrolType
{
	Loop,
	PingPong
}
