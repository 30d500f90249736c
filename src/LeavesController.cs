/*
 * Applies one emission rate to every listed particle system and then starts or stops all of them
 * together.
 */
using UnityEngine;

public class LeavesController : MonoBehaviour 
{
	public ParticleSystem[] particles;
	
	public void SetState (float amount, bool state) 
	{
		for (int i = 0; i < particles.Length; i++) 
		{
			particles[i].emissionRate = amount;
			if(state == true)
			{
				particles[i].Play();
			}
			else
			{
				particles[i].Stop();
			}
		}
	}
}
