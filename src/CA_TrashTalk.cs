/*
 * Makes nearby enemies flee. A local caster finds Enemy-tagged colliders within radius on
 * enemyMask and calls ForceFlee on each EnemyController for duration seconds. The ability then
 * plays a sound and animation, spawns the effect at the caster's feet half a second in, and
 * finishes after one second. A separate coroutine tweens pulseLight to intensity 1 over one second
 * and then back to 0.
 */
using UnityEngine;
using System.Collections;

public class CA_TrashTalk : CharacterAbility
{
	public float radius	= 5;
	public LayerMask enemyMask;
	public GameObject effect;
	public float duration	= 5;
	public Light pulseLight;
	
	int specialBeserk		= Animator.StringToHash("Special Attacks.SpecialBeserk");
	
	public override void FireAbility(CharController c,bool network)
	{
		base.FireAbility(c, network);
		StartCoroutine(ProcessFlee(c, network));
		// Both coroutines start together; the light pulse runs on every instance regardless of
		// network.
		StartCoroutine(PulseLight());
	}
	
	IEnumerator ProcessFlee(CharController c, bool network){
		if(!network){
			UIPlayerInfo.inst(c.rpgCharacter.cameraID).AddInfo(string.Format("{0} USED TRASH TALK!", c.rpgCharacter.name));
			// Fleeing is triggered only by the local caster.
			FleeEnemies(c);
		}
		
		SoundManager.inst.PlaySpecialAttack(c._transform.position, c.rpgCharacter.charClass, c.rpgCharacter.charGender, 3);
		c._animator.Play(specialBeserk);
		yield return new WaitForSeconds(.5f);
		
		if(effect!=null){
			Vector3 p	= c._collider.bounds.center;
			// Keeps the collider's horizontal centre but sets the height 0.1 above its bottom, so
			// the effect sits just over the ground.
			p.y			= c._collider.bounds.min.y + .1f;
			GameObject go	= Instantiate(effect, p, _transform.rotation) as GameObject;
			if(go!=null)
				LevelManager.inst.AddPlayOnlyGameObject(go);
		}
		
		yield return new WaitForSeconds(.5f);
		
		if(!network){
			OnFinishedAbility();
		}
	}
	
	IEnumerator PulseLight(){
		Go.to(pulseLight, 1f, new GoTweenConfig().floatProp("intensity", 1f));
		yield return new WaitForSeconds(1f);
		Go.to(pulseLight, 1f, new GoTweenConfig().floatProp("intensity", 0f));
	}
	
	void FleeEnemies(CharController c){
		// The sphere is centred on this ability's transform, and a collider must match both the
		// mask and the Enemy tag.
		Collider[] nearby 	= Physics.OverlapSphere(_transform.position, radius, enemyMask);
		
		for(int i=0; i<nearby.Length; i++){
			if(nearby[i].gameObject.CompareTag("Enemy")){
				EnemyController ec	= nearby[i].GetComponent<EnemyController>();
				if(ec!=null){
					ec.ForceFlee(duration, c);
				}
			}
		}
	}
	
}
