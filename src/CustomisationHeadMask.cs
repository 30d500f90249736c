/*
 * Names head mask choices valued 0 to 4; DontChange is the default.
 */
using UnityEngine;

public enum CustomisationHeadMask
{
	DontChange = 0,
	DefaultMale = 1,
	DefaultFemale = 2,
	RogueMale  = 3,
	RogueFemale  = 4
}
