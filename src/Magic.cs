/*
 * Fades a light up from zero at 3 per second until it reaches 1, holds it for deadTime seconds,
 * fades it out at 2 per second, then optionally destroys the object.
 */
using UnityEngine;
using System.Collections;

public class Magic : MonoBehaviour {
	public Light light;
	public float deadTime = 4.0f;
	public bool destroyOnEnd = true;
	
	private void Awake () 
	{
		light.intensity = 0.0f;
		StartCoroutine(DoMagic());
	}
	
	IEnumerator DoMagic()
	{
		while(light.intensity < 1.0f)
		{
			yield return null;
			light.intensity += Time.deltaTime * 3.0f;
		}
		
		yield return new WaitForSeconds(deadTime);
		
		
		while(light.intensity > 0.0f)
		{
			yield return null;
			light.intensity -= Time.deltaTime * 2.0f;
		}
		if(destroyOnEnd)
		{
			Destroy(gameObject);
		}
	}
}
