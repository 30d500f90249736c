/*
 * Moves a shard blast forward for a set time, damaging what it passes through, then bursts. When
 * it expires, the owning client deals radial melee damage at its position, a death effect spawns
 * and the object is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShardBlastEffect : MonoBehaviour 
{
	public CharController owner;
	public Transform _transform;
	public ParticleSystem _emitter;
	public GameObject deathEffect;
	public 	List<Collider> hitColliders = new List<Collider>();
	
	
	public float time = 2.0f;
	public float speed = 5.0f;
	public float scaleSpeed = 2.0f;
	public Vector3 startSize = new Vector3(0.2f, 0.2f, 0.2f);
	/// <summary>
	/// Kept high until Start sets the real time, so Update cannot expire the blast before then.
	/// </summary>
	private float killTime = 999.0f;
	
	void Start ()
	{
		_transform.localScale = startSize;
		_emitter.Play(true);
		killTime = Time.time + time;
	}	
	
	void Update () 
	{
		_transform.Translate(_transform.forward * Time.deltaTime * speed, Space.World);
		
 		if(Time.time > killTime)
		{
			if(owner != null && owner._pview.isMine == true)
			{
				owner.DeployMeleeRadialDamage(true,null, -1.0f, _transform.position, _transform.position, 0, 1.0f);
			}
			
			if(deathEffect != null)
			{
				Instantiate(deathEffect, _transform.position, deathEffect.transform.rotation);
			}
			Destroy(gameObject);
		}
	}
	
	void OnTriggerEnter(Collider other) 
	{
		if(DragonController.inst == null)
		{
			// Every collider is recorded once, enemy or not, so no enemy takes damage twice;
			// dragon hits are not recorded, so every entry deals damage.
			if(hitColliders.Contains(other) == false)
			{				
				EnemyController eController = other.GetComponent<EnemyController>();
				if(eController != null)
				{
					owner.TriggerDamage(eController, 4.0f, 4.0f);
				}			
	 			hitColliders.Add(other);
	 		}
 		}
 		else if(other.gameObject.CompareTag("Dragon") == true)
 		{
 			owner.TriggerDragonDamage(1.8f);
 		}
 	} 
        
  	void OnDestroy()
 	{
 	}
}
