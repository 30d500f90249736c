/*
 * Holds scene references, lightbar colours, PS4 user entries and a map from words to string
 * callbacks behind a static inst field, with no behaviour of its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

public class PS4Manager : MonoBehaviour
{
	public GameObject fpsMeter;
	public Color[] lightbarColours;
	public bool menuLoaded;

	public List<PS4User> PS4Users = new List<PS4User>();
	public Dictionary<string, Action<string>> wordCheckList = new Dictionary<string, Action<string>>();
	
	//singleton
	public static PS4Manager inst;  
}
