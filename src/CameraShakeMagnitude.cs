/*
 * Names three shake sizes, Small through Large, numbered 0 to 2.
 */
using UnityEngine;

public enum CameraShakeMagnitude
{
	Small,
	Medium,
	Large
}
