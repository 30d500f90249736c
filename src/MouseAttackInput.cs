/*
 * Names two attack input sources: Mouse at 0, Keyboard at 1.
 */
using UnityEngine;

public enum MouseAttackInput
{
	Mouse,
	Keyboard,

}
