using UnityEngine;

public class RotateItem : MonoBehaviour {

	public Transform _transform;
	public float _speed=25;

	
	// Update is called once per frame
	void Update () {
	
		// deltaTime makes _speed degrees per second; 25 gives a full turn in 14.4 seconds.
		_transform.Rotate(Vector3.up*_speed*Time.deltaTime);
	}
}
