/*
 * Puts the caster into stealth for up to 8 seconds. Nearby hostiles that hold aggression toward it
 * are made to drop it. The loop runs until the timer expires, stealth is broken elsewhere, or the
 * caster dies.
 */
using UnityEngine;
using System.Collections;

public class CA_StealthAttack : CharacterAbility
{
	public override void FireAbility(CharController c,bool network)
	{
		base.FireAbility(c, network);
		
		StartCoroutine(StealthAttack(c, network));
	}
	
	IEnumerator StealthAttack(CharController c,bool network=false)
	{
		if(!network)
			UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED STEALTH!", c.rpgCharacter.name));
		
		float timer			= 8;
		c.isStealthed		= true;
		c.specialAttackActive	= true;
		EnemyController e;
		//strip out enemies that are near.
		for(int i=0; i<c.nearbyHostiles.Count; i++)
		{
			// Each enemy that tracked the caster is told the caster died and deregisters it. It
			// then re-runs its trigger entry with the caster's collider.
			e		= c.nearbyHostiles[i];
			if(e != null)
				if(e.aggression.ContainsKey(c))
				{
					e.NotifyTargetDied(c);
					e.DeregisterCharacter(c);
					e.OnTriggerEnter(c._collider);
				}
		}
		
		AudioSource effect	= SoundManager.inst.PlaySpecialAttackCached(_transform.position, c.rpgCharacter.charClass, c.rpgCharacter.charGender, 0);
		c.stealthParticle.Play(true);
		// At 60 fps the 8-second timer lasts about 480 frames.
		while(timer > 0 && c.isStealthed && !c.isDead){
			timer		-= Time.deltaTime;
			yield return null;
		}
		//kill our custom created audio looper.
		if(c.isStealthed)
			c.BreakStealth();
		c.specialAttackActive	= false;
		if(effect!=null) effect.Stop();
	}
}
