/*
 * An empty component, and a record pairing an id with position, rotation and scale.
 */
using UnityEngine;

public class Custom_Icon_Maker : MonoBehaviour
{
}


public class IconSettings
{
	
	public string id;
	public Vector3 pos;
	public Vector3 rot;
	public Vector3 scl;
}
