// Stand-in for the Unity engine (UnityEngine.Rigidbody): holds its values; forces change the velocity, nothing integrates it.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1f, drag;
		public bool useGravity = true, isKinematic;
		public RigidbodyConstraints constraints;
		public CollisionDetectionMode collisionDetectionMode;

		// The velocity change one physics step would give.
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			if (mode == ForceMode.Force || mode == ForceMode.Impulse) force /= mass;
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration) force *= Time.fixedDeltaTime;
			velocity += force;
		}

		// Away from the centre, fading to nothing at the radius (a radius of 0 reaches everywhere).
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 d = transform.position - (explosionPosition - Vector3.up * upwardsModifier);
			float dist = d.magnitude;
			if (explosionRadius > 0f && dist > explosionRadius) return;
			float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
			AddForce((dist > 0f ? d / dist : Vector3.up) * (explosionForce * scale), mode);
		}

		public void MovePosition(Vector3 position) { transform.position = position; }
		public void WakeUp() { }
	}
}
