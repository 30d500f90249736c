/*
 * Names two logic block rules: AllInput 0, AnyInput 1.
 */
using UnityEngine;

public enum LogicBlockType
{
	AllInput,
	AnyInput
}
