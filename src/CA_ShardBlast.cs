/*
 * Runs a frost ability as a coroutine. A local caster is locked, made invulnerable and shown a
 * message, and a cast object and summon sound play. After the force-push animation sets
 * triggeredShieldPush, four ShardBlastEffect instances are spawned around the caster. The
 * coroutine then waits for completedShieldPush before a local caster is unlocked and
 * OnFinishedAbility is called. Both waits also end if the caster dies.
 */
using UnityEngine;
using System.Collections;

public class CA_ShardBlast : CharacterAbility
{
	public ShardBlastEffect shieldPushEffect;

	public GameObject frostCastObject;


	int specialForcePush	= Animator.StringToHash("Special Attacks.SpecialForcePush");
	
	public override void FireAbility(CharController c,bool network)
	{
		base.FireAbility(c, network);
		StartCoroutine(ShardBlast(c, network));
	}
	
	IEnumerator ShardBlast(CharController c,bool network=false)
	{
		if(!network)
			UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED SHARD BLAST!", c.rpgCharacter.name));
		if(!network){
			// Only a non-network call sets these flags and clears them at the end, so a network
			// replay neither locks nor unlocks the character.
			c.invulnerable		= true;
			c.blockInput		= true;
		}

		GameObject fc = Instantiate(frostCastObject, _transform.position, _transform.rotation) as GameObject;
		if(LevelManager.inst!=null) LevelManager.inst.AddPlayOnlyGameObject(fc);
		
		SoundManager.inst.PlaySummon(_transform.position, c.rpgCharacter.charClass);
		
		// Cleared before the animation starts so that a true left from an earlier push cannot end
		// the final wait at once.
		c.completedShieldPush	= false;
		
		yield return null;
		
		c._animator.Play(specialForcePush);
		
		while(!c.triggeredShieldPush && !c.isDead){
			yield return null;
		}
		c.triggeredShieldPush	= false;
		if(!c.isDead)
		{
			// i picks forward, right, back and left in turn, so the four shards leave at 90-degree
			// steps around the caster.
			for(int i=0; i<4; i++){
				Vector3 direction	= c._transform.forward;
				if(i == 1){
					direction	= c._transform.right;
				}else if(i == 2){
					direction	= -c._transform.forward;
				}else if(i == 3){
					direction	= -c.transform.right;
				}
               // The y value comes from the collider's bounds centre, so shards start at body
               // height rather than at the feet.
               ShardBlastEffect go = Instantiate(shieldPushEffect, new Vector3(c._transform.position.x, c._collider.bounds.center.y, c._transform.position.z), Quaternion.LookRotation(direction)) as ShardBlastEffect;
				if(go!=null){
					go.owner	= c;
					if(LevelManager.inst!=null) LevelManager.inst.AddPlayOnlyGameObject(go.gameObject);
				}
			}			
		}
		
		while(!c.completedShieldPush && !c.isDead){
			yield return null;
		}
		c.completedShieldPush	= false;
		
		if(!network){
			c.invulnerable		= false;
			c.blockInput		= false;
			
			OnFinishedAbility();
		}
	}
}
