using UnityEngine;

/// <summary>
/// Ready is zero, so an unset value reads Ready, not Setup.
/// </summary>
public enum OnlineSetup
{
	Ready,
	Setup,
	Pinging
}
