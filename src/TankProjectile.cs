/*
 * Flies forward at Speed units per second and destroys itself Lifetime seconds after Start.
 */
using UnityEngine;

public class TankProjectile : MonoBehaviour {

	public float Speed;
	public float Lifetime;


	void Start ()
	{
		// Invoke finds DestroySelf by its name string, so renaming that method stops the timed
		// destruction.
		Invoke("DestroySelf", Lifetime);
	}

	void DestroySelf()
	{
		Destroy(gameObject);
	}

	void Update ()
	{
		transform.position += transform.forward * Speed * Time.deltaTime;
	}
}
