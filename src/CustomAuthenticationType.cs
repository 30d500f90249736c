/*
 * Byte-backed authentication kinds 0 to 2, with None pinned at byte.MaxValue (255).
 */
using UnityEngine;

public enum CustomAuthenticationType : byte
{
	Custom = 0,
	Steam = 1,
	Facebook = 2,
	None = byte.MaxValue
}
