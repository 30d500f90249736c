/*
 * Plants an electric mine. It sets the mine hand visual, plays the plant animation, and locks a
 * local caster. Once the animation sets deployRogueMine, a local caster spawns the mine over
 * Photon and becomes its owner. After a 0.5-second recovery the caster is unlocked and
 * specialAttackActive is cleared.
 */
using UnityEngine;
using System.Collections;

public class CA_StunMine : CharacterAbility
{
	public ElectricMine electricMinePrefab;

	int anim_rogueMinePlant		= Animator.StringToHash("Special Attacks.RogueMinePlant");
	
	public override void FireAbility(CharController c,bool network)
	{
		base.FireAbility(c, network);
		StartCoroutine(DeployElectricMine(c, network));
	}
	
	IEnumerator DeployElectricMine(CharController c, bool network=false)
	{
		if(!network)
			UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED STUN MINE!", c.rpgCharacter.name));
		c.rogueHandVisualType	= RogueHandVisualType.ElectricMine;
		if(!c.isDead)
			c._animator.Play(anim_rogueMinePlant);
		if(!network){
			c.blockInput	= true;
			c.invulnerable	= true;
		}
		
		// Ends when the animation raises deployRogueMine or the caster dies. The flag is reset
		// afterwards so the next plant waits again.
		while(!c.deployRogueMine && !c.isDead){
			yield return null;
		}
		c.deployRogueMine		= false;
		
		if(!network && !c.isDead){
			// Only the local caster spawns through PhotonNetwork, so replays on other clients add
			// no second mine. The spot is 0.5 ahead and 0.15 right of this ability's transform.
			GameObject go = PhotonNetwork.Instantiate(electricMinePrefab.gameObject.name, _transform.position+(_transform.forward*.5f)+(_transform.right*.15f), _transform.rotation, 0);
			ElectricMine em = go.GetComponent<ElectricMine>(); 
			if(em!=null){
				em.owner	= c;
			}
		}
		
		SoundManager.inst.PlaySpecialAttack(_transform.position, c.rpgCharacter.charClass, c.rpgCharacter.charGender, 1);
		c.electicMineInHand.SetActive(false);
		float timer		= .5f;
		// The recovery ends early if the caster dies.
		while(timer > 0f && !c.isDead){
			timer		-= Time.deltaTime;
			yield return null;
		}
		
		if(!network){
			c.blockInput	= false;
			c.invulnerable	= false;
		}
		c.specialAttackActive	= false;
	}
}
