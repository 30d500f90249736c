/*
 * Spins the main transform and, if one is assigned, a second transform about their up axes at
 * separate per-second rates in degrees.
 */
using UnityEngine;

public class Tornado : MonoBehaviour 
{
	public Transform _transform;
	public Transform _transform2;
	
	public float rotSpeed = -500.0f;
	public float rotSpeed2 = -900.0f;
	// Update is called once per frame
	void Update () 
	{
		_transform.Rotate(Vector3.up * rotSpeed * Time.deltaTime);
		if(_transform2 != null)
		{
			_transform2.Rotate(Vector3.up * rotSpeed2 * Time.deltaTime);
		} 	
	}
}
