/*
 * Names three shader choices, Diffuse through Transparent, numbered 0 to 2.
 */
using UnityEngine;

public enum CustomShader
{
	Diffuse,
	SelfIllum,
	Transparent
}
