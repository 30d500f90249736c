/*
 * Names seven text-check outcomes, with OK at 0 as the default value.
 */
using UnityEngine;


public enum BadWordResult
{
	OK = 0,
	EMPTY = 1,
	SHORT = 2,
	NONASCII = 3,
	PUNCTUATION = 4,
	RESERVED = 5,
	BAD = 6,
}
