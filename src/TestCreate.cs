/*
 * Spawns 50,000 prefab copies at random positions under this object, all in one frame, and logs
 * the game time that passes around that work.
 */
using UnityEngine;
using System.Collections;

public class TestCreate : MonoBehaviour
{

public Transform prefab;
// Use this for initialization
IEnumerator Start ()
{
	yield return null;
	float starttime = Time.time;
	Debug.Log("Start "+starttime);
	yield return null;
	int counter = 50000;
	while(counter > 0)
	{
		// Integer arguments select the int overload, whose upper bound is exclusive, so x and z
		// fall in -10..9 and y in -10..-1.
		Vector3 pos = new Vector3(Random.Range(-10,10),Random.Range(-10,0),Random.Range(-10,10));
		Transform t = (Transform)Instantiate(prefab,pos,Quaternion.identity);
		t.parent = transform;
		counter --;
	}
	yield return null;
	Debug.Log("Done "+(Time.time - starttime));
}
}
