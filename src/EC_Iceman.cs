/*
 * Runs a ranged caster that, every mineFrequency seconds, tries a summon in place of its normal
 * attack. StartAttack picks mine tiles near characters in range, and DeployAttack with type 2 or
 * higher has the owning client spawn one frost mine over the network on each picked tile. Types 0
 * and 1 fire a straight projectile from the matching fire point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EC_Iceman : EnemyController {

	public Transform[] firePoints;
	public FrostElementalMine frostMine;
	public float projectileMoveSpeed = 3f;
	float nextMineAttack;
	public float minePlacementRadius = 2f;

	public float mineFrequency = 6f;

	public float maxCastRange = 12f;

	public AudioClip summonClip;
	public LayerMask tileClearMask;
	// Animations
	int anim_summon = Animator.StringToHash ("Attacks.Summon");

	List<Tile> mineTiles = new List<Tile>();

	public override void StartAttack ()
	{
		nextAttackTime = Time.time + actualAttackSpeed;

		// The mine timer is reset even when no tile qualifies, so in that case the normal attack
		// runs and the next mine attempt waits a full mineFrequency.
		if (Time.time > nextMineAttack) {
			nextMineAttack = Time.time + mineFrequency;
			FindMineTiles();
			if (mineTiles.Count > 0) {
				_animator.CrossFade (anim_summon, 0.2f);
				if (NM.inst.isOnlineGame && !NM.inst.inTransition) {
					_pview.RPC ("Network_CrossfadeAnimation", PhotonTargets.Others, anim_summon, 0.2f, 0, 0f);
				}
				
				SoundManager.inst.PlayProximityClipAtPos (summonClip, this._transform.position, 1f, 1f);
			} else {
				base.StartAttack ();
			}
			return;
		} 

		base.StartAttack ();
	}

	IEnumerator SpawnMines () {

		int iceminereference = 0;
		// Spawns one mine per picked tile, with 0.1 s between spawns.
		while (iceminereference < mineTiles.Count) {
			
			object[] data = { parentMarker.arrayIndex }; // Pass through the parent battle manager array reference
			GameObject fm = PhotonNetwork.Instantiate (frostMine.gameObject.name, mineTiles[iceminereference]._centerTop, Quaternion.identity, 0, data);
			
			yield return new WaitForSeconds(0.1f);
			iceminereference++;
		}
	}

	/// <summary>
	/// Characters beyond maxCastRange are skipped without lowering targetCount, so with the default
	/// of 4 the first character in range can get up to four tiles, the next up to three, and so on.
	/// The colliders around the position GetRangedLeadPos gives for each character are each visited
	/// once, starting from a random index and wrapping at the end.
	/// </summary>
	public void FindMineTiles (int targetCount = 4) {
		mineTiles.Clear ();		
		Collider[] hitCheck = null;
	
		//Hit characters included in battle
		for (int c = 0; c < LevelManager.inst._characters.Count; c++) {

			if ( LevelManager.inst._characters[c] == null || Vector3.Distance(_transform.position, LevelManager.inst._characters[c]._transform.position) > maxCastRange)
				continue;

			Vector3 castPos = GetRangedLeadPos(true, LevelManager.inst._characters[c]);

			hitCheck = Physics.OverlapSphere(castPos, minePlacementRadius);
			int pos = Random.Range(0, hitCheck.Length);
			int count = 0;
			for (int i=0; i<hitCheck.Length; i++) {
				pos++;
				if (pos >= hitCheck.Length) pos = 0;

				if (count < targetCount) {
					Tile t = hitCheck[pos].GetComponent<Tile>();
					// A tile qualifies if it is not already chosen, is not lava, is not blocked by
					// a prop, and has nothing in tileClearMask between 3 and 0.25 units above its
					// top centre.
					if (t != null
					    && !mineTiles.Contains(t)
					    && t._Type != TileType.Lava
					    && t._blockedByProp == null
						&& !Physics.Linecast(t._centerTop + Vector3.up * 3f, t._centerTop + Vector3.up * 0.25f, tileClearMask)) {

						mineTiles.Add(t);
						count++;
					}
				}
			}
			
			targetCount--;
		}
	}

	public override void DeployAttack (int type) {
		if (type < 2) {
			UpdateLineOfSight ( true );
			if ( targetController != null ) {
				Projectile clone = Instantiate(rangedProjectile, firePoints[type].position, _transform.rotation) as Projectile;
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
			// Drop
			// Only the owner for the creature can do this!
			if (_pview.isMine)
				StartCoroutine(SpawnMines());
		}
	}
}
