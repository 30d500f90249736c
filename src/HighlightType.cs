/*
 * Names highlight icons; None, at 0, is the default value.
 */
using UnityEngine;

public enum HighlightType
{
	None,
	Exclamation,
	Question,
	Asterix
}
