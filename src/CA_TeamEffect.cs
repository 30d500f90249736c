/*
 * Casts a configurable team buff. It shows a message, plays a class-dependent sound and an
 * optional cast object, and locks a local caster through a one-second animation. It then gives
 * every local character in the level an Effect of effectToApply lasting duration, with playerInfo
 * shown on each of their panels.
 */
using UnityEngine;
using System.Collections;

public class CA_TeamEffect : CharacterAbility
{
	public GameObject castObject;
	public float duration		=10;
	public EffectType effectToApply	= EffectType.GiftOfWarmth;
	/// <summary>
	/// Shown unchanged on each receiving player's info panel, so it should match effectToApply.
	/// </summary>
	public string playerInfo		= "RECEIVED GIFT OF WARMTH";
	
	int specialBeserk			= Animator.StringToHash("Special Attacks.SpecialBeserk");
	
	public override void FireAbility(CharController c,bool network)
	{
		base.FireAbility(c, network);
		
		StartCoroutine(ProcessEffect(c,  network));
	}
	
	IEnumerator ProcessEffect(CharController c, bool network){
		if(!network)
			UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED {1}!", c.rpgCharacter.name, abilityName));
		// Fighters and rogues both use the fighter's special-attack clip 3; every other class
		// plays its summon sound.
		if(c.rpgCharacter.charClass == Classes.Fighter || c.rpgCharacter.charClass == Classes.Rogue){
			SoundManager.inst.PlaySpecialAttack(c._transform.position, Classes.Fighter, c.rpgCharacter.charGender, 3);
		}else{
			SoundManager.inst.PlaySummon(_transform.position, c.rpgCharacter.charClass);
		}
		
		if(castObject!=null){
			GameObject go = Instantiate(castObject, _transform.position, _transform.rotation) as GameObject;
			if(LevelManager.inst!=null) LevelManager.inst.AddPlayOnlyGameObject(go);
		}
		
		if(!network){
			c.blockInput	= true;
			c.invulnerable	= true;
		}
		
		c._animator.Play(specialBeserk);
		yield return new WaitForSeconds(1f);
		
		// Runs on network calls too, but ApplyEffects only touches characters whose
		// rpgCharacter.isLocal is set, so each client buffs its own players.
		ApplyEffects();
		
		if(!network){
			c.invulnerable	= false;
			c.blockInput	= false;
			
			OnFinishedAbility();
		}
	}
	
	void ApplyEffects(){
		// Without a LevelManager no character receives the effect.
		if(LevelManager.inst!=null){
			for(int i=0; i<LevelManager.inst._characters.Count; i++){
				if(LevelManager.inst._characters[i].rpgCharacter.isLocal){

					LevelManager.inst._characters[i].AddEffect(new Effect(duration, effectToApply, 0f));   
					UIPlayerInfo.inst(LevelManager.inst._characters[i].rpgCharacter.cameraID).AddInfo(playerInfo);
				}
			}
		}
	}
	
}
