/*
 * Throws a venom bomb. It locks a local caster and plays the plant animation with the venom hand
 * visual. When deployRogueMine fires, it spawns the bomb effect and poisons nearby enemies. After
 * 0.8 seconds the caster is unlocked, specialAttackActive is cleared, and OnFinishedAbility is
 * called.
 */
using UnityEngine;
using System.Collections;

public class CA_Venom : CharacterAbility
{
	public GameObject venomBombEffect;
	public LayerMask enemyLayers;
	public float duration				= 10f;
	
	int anim_rogueMinePlant				= Animator.StringToHash("Special Attacks.RogueMinePlant");
	
	/// <summary>
	/// Every collider within 6 units of this ability's transform that carries an EnemyController
	/// gets a Venom Effect of duration seconds. That effect carries the caster's damage amount and
	/// the caster itself.
	/// </summary>
	void ApplyVenom(CharController c){
		Collider[] nearby	= Physics.OverlapSphere(_transform.position, 6f);
		EnemyController ec	= null;
		for(int i=0; i<nearby.Length; i++){
			ec				= nearby[i].GetComponent<EnemyController>();
			if(ec!=null){
				ec.AddEffect(new Effect(duration, EffectType.Venom, c.GetDamageAmount(), c));
			}
		}
	}
	
	public override void FireAbility(CharController c,bool network)
	{
		base.FireAbility(c, network);
		StartCoroutine(VenomAttack(c, network));
	}
	
	IEnumerator VenomAttack(CharController c,bool network=false)
	{
		if(!network)
			UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED VENOM!", c.rpgCharacter.name));
		if(!network){
			c.blockInput		= true;
			c.invulnerable		= true;
		}
		
		c.rogueHandVisualType	= RogueHandVisualType.Venom;
		// Cleared before the animation so a flag left from a previous plant cannot skip the wait.
		c.deployRogueMine		= false;
		if(!c.isDead)
			c._animator.Play(anim_rogueMinePlant);
		
		while(!c.deployRogueMine && !c.isDead){
			yield return null;
		}
		c.deployRogueMine		= false;
		
		c.electicMineInHand.SetActive(false);
		SoundManager.inst.PlaySpecialAttack(c._transform.position, c.rpgCharacter.charClass, c.rpgCharacter.charGender, 3);
		if(!c.isDead){
			// The bomb keeps the prefab's own rotation rather than the caster's facing.
			Instantiate(venomBombEffect, c._transform.position, venomBombEffect.transform.rotation);
			ApplyVenom(c);
		}
		
		float timer		= .8f;
		while(timer > 0f && !c.isDead){
			timer		-= Time.deltaTime;
			yield return null;
		}
		
		if(!network){
			c.blockInput	= false;
			c.invulnerable	= false;
		}
		c.specialAttackActive	= false;
		OnFinishedAbility();
	}
}
