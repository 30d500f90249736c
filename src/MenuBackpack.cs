/*
 * Lets the backpack's rigidbody fall for one second and then freezes it as kinematic. Its first
 * collision plays the loot drop sound once.
 */
using UnityEngine;
using System.Collections;

public class MenuBackpack : MonoBehaviour 
{
	public Rigidbody backpackRigidbody;
	private bool hit;
	
	// Use this for initialization
	void Start () 
	{
		StartCoroutine(DelayBackpackFreeze());
	}
	
	IEnumerator DelayBackpackFreeze()
	{
		yield return new WaitForSeconds(1.0f);
 		backpackRigidbody.useGravity = false;
		backpackRigidbody.isKinematic = true;
	}
	
	void OnCollisionEnter(Collision item)
	{
		if(hit == false)
		{
			hit = true;
			SoundManager.inst.PlaySFX(SFX.Loot_Drop, 1.0f, false);
		}
	}
}
