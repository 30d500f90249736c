/*
 * Fires one ProjectilePrefab from Nozzle's position and rotation on Space, playing the attached
 * Animation and ignoring Space while that animation is still playing.
 */
using UnityEngine;

public class TankWeaponController : MonoBehaviour
{
	public TankProjectile ProjectilePrefab;
	public Transform Nozzle;
	Animation _animation;

	void Awake()
	{
		// Awake caches the Animation component; Update reads it on every frame, so the object
		// needs one attached.
		_animation = GetComponent<Animation>();
	}

	void Update () 
	{
		if(!_animation.isPlaying && Input.GetKeyDown(KeyCode.Space))
		{
			_animation.Play();
			GameObject.Instantiate(ProjectilePrefab, Nozzle.position, Nozzle.rotation);
		}
	}
}
