// Photon PUN's own enum from the first commit, moved from src so that the Photon stand-in can use it.
using UnityEngine;

/// <summary>
/// au is 5 and none is 4, so values are not in declaration order.
/// </summary>
public enum CloudRegionCode
{
	eu = 0,
	us = 1,
	asia = 2,
	jp = 3,
	au = 5,
	none = 4
}
