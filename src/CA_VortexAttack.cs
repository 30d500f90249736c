/*
 * Pulls enemies toward the caster and then blasts them away. Enemies within 10 units on the
 * caster's attackMask are collected once at the start. Every frame until the animation sets
 * vacuumPushBack, each one is pushed toward the caster with a ramping velocity change while the
 * caster's own velocity is zeroed. Afterwards the land effect spawns, a local caster damages each
 * enemy, every instance applies an outward impulse, and a local caster's invulnerability is
 * lifted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CA_VortexAttack: CharacterAbility
{
	public GameObject vortexEffect;
	public GameObject vortexLandEffect;
	
	int specialVacuum			= Animator.StringToHash("Special Attacks.SpecialVacuum");
	
	public override void FireAbility(CharController c,bool network)
	{
		base.FireAbility(c, network);
		StartCoroutine(VortexAttack(c, network));
	}
	
	IEnumerator VortexAttack(CharController c,bool network=false)
	{
		if(!network)
			UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED VORTEX!", c.rpgCharacter.name));
		c.blockInput			= true;
		c.invulnerable			= true;
		
		Collider[] nearby		= Physics.OverlapSphere(c._transform.position, 10f, c.attackMask);
		// Enemies entering range after this point are not pulled or hit.
		List<EnemyController> controllers = new List<EnemyController>();
		
		EnemyController e = null;
		for(int i=0; i<nearby.Length; i++)
		{
			e				= nearby[i].GetComponent<EnemyController>();
			if(e != null)
				controllers.Add(e);
		}
		
		GameObject go = null;
		if(!c.isDead){
			go = Instantiate(vortexEffect, c._transform.position, c._transform.rotation) as GameObject;
			if(LevelManager.inst!=null) LevelManager.inst.AddPlayOnlyGameObject(go);
		}
		
		SoundManager.inst.PlaySpecialAttack(c._transform.position, c.rpgCharacter.charClass, c.rpgCharacter.charGender, 1);
		
		float rampValue			= 0;
		
		if(!c.isDead)
			c._animator.Play(specialVacuum);
		
		
		while(!c.vacuumPushBack && !c.isDead){
			// Lerping toward 1 by deltaTime eases the pull in. At 60 fps the value is about 0.017
			// after one frame and about 0.64 after one second.
			rampValue		= Mathf.Lerp(rampValue, 1f, Time.deltaTime);
			for(int i=0; i<controllers.Count; i++){
				if(controllers[i] != null && controllers[i]._rigidbody != null)
				{
					Vector3 dir	= (c._transform.position - controllers[i]._transform.position).normalized;

					// Pull grows with distance. An enemy 8 units away with rampValue 0.5 gets 8 ×
					// 0.1 × 0.5 = 0.4 velocity change toward the caster this frame.
					controllers[i]._rigidbody.AddForce(dir * (Vector3.Distance(c._transform.position, controllers[i]._transform.position) * .1f * rampValue), ForceMode.VelocityChange);
				}
			}
			// Zeroed each frame so the caster stays in place while enemies are drawn in.
			c._rigidbody.velocity	= Vector3.zero;
			yield return null;
		}
		
		c.vacuumPushBack			= false;
		
		if(c.vortexLandEffect != null && !c.isDead){
			go = Instantiate(vortexLandEffect, c._transform.position, c._transform.rotation) as GameObject;
			if(LevelManager.inst!=null) LevelManager.inst.AddPlayOnlyGameObject(go);
		}
		
		if(!c.isDead){
			// When a DragonController exists, the caster also deals a radial melee hit at its own
			// position.
			if(DragonController.inst!=null)
				c.DeployMeleeRadialDamage(true, null, -1, c._transform.position, c._transform.position, 0, 1.5f);
			for(int i=0; i<controllers.Count; i++){
				if(controllers[i]!=null){
					// Damage comes only from the local caster, while the outward 1.5 impulse is
					// applied on every instance.
					if(!network)
						c.TriggerDamage(controllers[i], 1.5f, 1, true, false);
					Vector3 dir	= (controllers[i]._transform.position - c._transform.position).normalized;
					controllers[i]._rigidbody.AddForce(dir * 1.5f, ForceMode.Impulse);
				}
			}
		}
		
		if(!network){
			c.invulnerable	= false;
			OnFinishedAbility();
		}
	}
}
