/*
 * Names three online setup stages: Setup 0, Ready 1, Pinging 2.
 */
using ExitGames.Client.Photon;
using UnityEngine;

public enum OnlineSetup
{
	Setup,
	Ready,
	Pinging
}
