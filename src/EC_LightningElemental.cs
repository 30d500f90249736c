/*
 * Runs a ranged caster that, every lightningFrequency seconds, plays a summon in place of its
 * normal attack. OnAttackStartEnd records where each character within maxCastRange stands.
 * DeployAttack with type 2 or higher strikes those spots on the owning client, then tells other
 * clients to strike their own recorded spots. After spawnAttackDelay each strike tests only local
 * characters, so each client damages just its own.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EC_LightningElemental : EnemyController {

	public Transform[] firePoints;
	public GameObject lightningProjectile;

	float nextLightningAttack;

	// Animations
	int anim_summon = Animator.StringToHash ("Attacks.Summon");

	public float projectileMoveSpeed = 3f;
	public float lightningFrequency = 6f;
	public float spawnAttackDelay = 0.3f;
	public float lightningAttackRadius = 1f;
	public float lightningShockDuration = 1f;
	public float maxCastRange = 12f;

	public AudioClip lightningClip;
	public AudioClip summonClip;

	/// <summary>
	/// Rebuilt on every OnAttackStartEnd call on each client, so strikes land where characters
	/// stood at that moment, not where they are when the lightning fires.
	/// </summary>
	List<Vector3> targetLightningPosition = new List<Vector3>();

	public override void DeployAttack (int type)
	{
		if (type < 2) {
			UpdateLineOfSight ( true );
			if ( targetController != null ) {
				// Types 0 and 1 select the fire point; the bolt flies straight at the lead
				// position without gravity and is destroyed after 3 s.
				Projectile clone = Instantiate(rangedProjectile, firePoints[type].position, _transform.rotation) as Projectile;
				LevelManager.inst.AddPlayOnlyGameObject(clone.gameObject);
				clone.damage = GetDamageAmount();
				clone.enemyOwner = this;
				clone.transform.LookAt ( GetRangedLeadPos(true, null) );
				clone._rigidbody.velocity = clone.transform.forward * projectileMoveSpeed;
				clone._rigidbody.useGravity = false;
				PlayAttackSound(1);
				Destroy(clone.gameObject, 3f);
			}
		}
		else {

			if (_pview.isMine && targetController != null) {

				for (int i=0; i<targetLightningPosition.Count; i++) {

					GameObject linY = Instantiate ( lightningProjectile, targetLightningPosition[i], lightningProjectile.transform.rotation ) as GameObject;
					if ( linY != null ) {
						LevelManager.inst.AddPlayOnlyGameObject(linY);
						StartCoroutine (DelayLightningDamage(targetLightningPosition[i]));

						// Trigger a location sound
						SoundManager.inst.PlayProximityClipAtPos (lightningClip, targetLightningPosition[i], 1f, 1f);
					}
				}

				if (NM.inst.isOnlineGame && !NM.inst.inTransition) {
					_pview.RPC ("Network_DeployLightning", PhotonTargets.Others);
				}
			}
		}
	}

	[RPC]
	public void Network_DeployLightning () {
		// Uses this client's own recorded list, since the RPC carries no positions.
		for (int i=0; i<targetLightningPosition.Count; i++) {
			
			GameObject linY = Instantiate ( lightningProjectile, targetLightningPosition[i], lightningProjectile.transform.rotation ) as GameObject;
			if ( linY != null ) {
				LevelManager.inst.AddPlayOnlyGameObject(linY);
				StartCoroutine (DelayLightningDamage(targetLightningPosition[i]));
				
				// Trigger a location sound
				SoundManager.inst.PlayProximityClipAtPos (lightningClip, targetLightningPosition[i], 1f, 1f);
			}
		}
	}

	IEnumerator DelayLightningDamage (Vector3 lightningPos) {
		yield return new WaitForSeconds(spawnAttackDelay);

		CharController targetCharCtrl = null;
		for (int i=0; i<LevelManager.inst._characters.Count; i++) {

			 targetCharCtrl = LevelManager.inst._characters[i];
			if ( targetCharCtrl != null && targetCharCtrl.rpgCharacter.isLocal) {

				// We test all characters for deployment damage
				float dist = Vector3.Distance (lightningPos, targetCharCtrl._transform.position);
				if ( dist < lightningAttackRadius) {

					// Damage deals in full if lightning centers on a unit; otherwise, if the lightning just hits the edge of the radius, deal reduced damage
					float norm = 1f - (dist / lightningAttackRadius);
					targetCharCtrl.AddEffect( new Effect(lightningShockDuration * norm, EffectType.Lightning, GetDamageAmount() * norm) );
				}
			}
		}
	}

	// thunder attack
	public override void StartAttack() {
		nextAttackTime = Time.time + actualAttackSpeed;
		
		// The timer is set before the summon, so lightning is tried at most once per
		// lightningFrequency; other attack starts in between use the base attack.
		if (Time.time > nextLightningAttack) {
			nextLightningAttack = Time.time + lightningFrequency;
			_animator.CrossFade (anim_summon, 0.2f);
			
			if (NM.inst.isOnlineGame && !NM.inst.inTransition) {
				_pview.RPC ("Network_CrossfadeAnimation", PhotonTargets.Others, anim_summon, 0.2f, 0, 0f);
			}
			
			SoundManager.inst.PlayProximityClipAtPos (summonClip, this._transform.position, 1f, 1f);
		} else {
			base.StartAttack ();
		}
	}

	public override void OnAttackStartEnd (int state) {
		base.OnAttackStartEnd (state);

		targetLightningPosition.Clear ();
		for (int c = 0; c < LevelManager.inst._characters.Count; c++) {

			if ( LevelManager.inst._characters[c] != null && Vector3.Distance(_transform.position, LevelManager.inst._characters[c]._transform.position) < maxCastRange)
				targetLightningPosition.Add (LevelManager.inst._characters[c]._transform.position);
		}
	}
}
