/*
 * Holds a Light reference that Reset fills from this GameObject's own Light.
 */
using UnityEngine;

public class LightController : MonoBehaviour 
{
 	public Light _light;
	public bool shouldUseShadows;
	
	void OnEnable () 
	{
 	}
	
	void Reset()
	{
		_light = GetComponent<Light>();
	}
}
