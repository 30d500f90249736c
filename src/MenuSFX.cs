/*
 * Names seven menu sound effects, numbered implicitly 0 to 6.
 */
using UnityEngine;

public enum MenuSFX
{
	Back,
	Click,
	Move,
	Error,
	Swoosh,
	Ding,
	StartAhhhShort
}
