/*
 * Steps a transform 60 degrees about its forward axis every tickStep seconds. The isMaster
 * instance is published as inst, and ForceRotate steps it at once and restarts the interval.
 */
using UnityEngine;

public class LoadingIcon : MonoBehaviour {

	public static LoadingIcon inst;

	public Transform _transform;

	public bool isMaster;

	private float nextTick;
	public float tickStep = 0.33f;

	void Awake() {
		if (isMaster) {
			inst = this;
		}
	}

	public void Update() {
		if (Time.time > nextTick) {
			nextTick = Time.time + tickStep;
			_transform.Rotate(Vector3.forward * 60);
		}
	}

	public void ForceRotate() {
		if (isMaster) {
			_transform.Rotate(Vector3.forward * 60);
			nextTick = Time.time + tickStep;
		}
	}
}
