/*
 * Names five input modes; Controller, at 0, is the default value.
 */
using UnityEngine;


public enum InputMode
{
	Controller,
	Mouse,
	Touch,
	Kinect,
	Tech
}
