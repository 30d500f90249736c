using UnityEngine;

/// <summary>
/// Steers a thrown shuriken toward the collider it was aimed at, keeping its speed.
/// </summary>
public class Projectile_Shuriken : MonoBehaviour
{
	public Collider target;
	/// <summary>How fast the heading turns toward the target, per second.</summary>
	public float turnRate = 10f;
	private Rigidbody _rigidbody;

	void Awake()
	{
		_rigidbody = GetComponent<Rigidbody>();
	}

	void FixedUpdate()
	{
		if (target == null || !target.enabled || _rigidbody == null)
			return;
		float speed = _rigidbody.velocity.magnitude;
		Vector3 wanted = (target.bounds.center - transform.position).normalized * speed;
		_rigidbody.velocity = Vector3.Lerp(_rigidbody.velocity, wanted, Mathf.Clamp01(turnRate * Time.fixedDeltaTime));
	}
}
