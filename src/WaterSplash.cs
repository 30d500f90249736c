/*
 * Places a splash emitter at a given point and scales its particles by whether the subject is
 * moving. Moving gives sizes from 1.5 to 2.5 at 25 emission; standing still gives size 1.5 at 10.
 */
using UnityEngine;

public class WaterSplash : MonoBehaviour 
{
	public Transform _transform;
	public ParticleEmitter _particles;
	
	public void Show(bool state)
	{
		_particles.emit = state;
	}
	
	public void Position(Vector3 pos, bool isMoving)
	{ 
		if(_transform.parent != null)
		{
			// Detaches the emitter so it stays at the set world position and does not follow the
			// parent.
			_transform.parent = null;
 		}
		
		if(_particles.emit == false)
		{
			_particles.emit = true;
		}
		
		_particles.minSize = isMoving == true ? 1.5f : 1.5f;
		_particles.maxSize = isMoving == true ? 2.5f : 1.5f;
		_particles.maxEmission = _particles.minEmission = isMoving == true ? 25 : 10;
		// Lifts the splash slightly above the given point.
		pos.y += 0.05f;
		_transform.position = pos;
 	}
	
	public void Kill()
	{
		Destroy(gameObject);
 	}
}
