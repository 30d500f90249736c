/*
 * Raises the light at 4 per second up to lightMaxValue, lowers it at 2 per second to zero, waits
 * one second, then destroys the object.
 */
using UnityEngine;
using System.Collections;

public class SpawnEffect : MonoBehaviour 
{
	public Light effectLight;
	public float lightMaxValue = 4.0f;
	
	// Use this for initialization
	IEnumerator Start () 
	{
		while(effectLight.intensity < lightMaxValue)
		{
			yield return null;
			effectLight.intensity += Time.deltaTime * 4.0f;
		}
 
		while(effectLight.intensity > 0.0f)
		{
			yield return null;
			effectLight.intensity -= Time.deltaTime * 2.0f;
		}
 		
		yield return new WaitForSeconds(1.0f);
		Destroy(gameObject);
	}
}
