/*
 * Plays a stomp animation and waits one second. It then deals radial melee damage at the caster's
 * starting spot once per second for iterations rounds before finishing.
 */
using UnityEngine;
using System.Collections;

public class CA_Stomp : CharacterAbility
{
	public float radius					= 5f;
	public LayerMask enemyMask;
	public float iterations				= 5;
	
	public GameObject stompEffect;
	
	int specialStomp					= Animator.StringToHash("Special Attacks.SpecialStomp");
	
	public override void FireAbility(CharController c,bool network)
	{
		base.FireAbility(c, network);
		StartCoroutine(Stomp(c, network));
	}
	
	IEnumerator Stomp(CharController c,bool network=false)
	{
		if(!network)
			UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED STOMP!", c.rpgCharacter.name));
		c._animator.Play(specialStomp);
		yield return new WaitForSeconds(1f);
		
		// Captured once, so every pulse lands where the stomp began even if the caster moves.
		Vector3 pos				= c._transform.position;
		// With iterations at 5 the loop runs i = 0 to 4. That gives five pulses, each followed by
		// a 1-second wait, about 6 seconds including the first delay.
		for(int i=0; i<iterations; i++){
			StompNow(c, network, pos);
			
			yield return new WaitForSeconds(1f);
		}
		
		OnFinishedAbility();
	}
	
	void StompNow(CharController c,bool network, Vector3 pos)
	{
		CameraManager.inst.ShakeCamera(c.rpgCharacter.cameraID, 0f, 0.3f, 0.6f);
		c.DeployMeleeRadialDamage(!network, stompEffect, -1f, pos, pos, 0f, 2f);
	}
}
