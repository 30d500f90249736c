using UnityEngine;

public enum OnlineSetup
{
	Setup,
	Ready,
	Pinging
}
