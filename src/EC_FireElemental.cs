/*
 * Gives a fire enemy a summon attack on its own fireball cooldown, falling back to the base attack
 * otherwise. DeployAttack with type 0 or 1 fires a projectile from that fire point toward a lead
 * position. A higher type has the owner network-spawn falling fireballs above each character
 * within cast range.
 */
using UnityEngine;

public class EC_FireElemental : EnemyController
{
	public Transform[] firePoints;
	public Projectile fireballProjectile;
	public float projectileMoveSpeed = 3f;
	private float nextFireballAttack;
	public float fireballFrequency = 6f;
	public float maxCastRange = 12f;
	public AudioClip fireballClip;
	public AudioClip summonClip;
	private int anim_summon = Animator.StringToHash("Attacks.Summon");

	public override void DeployAttack(int type)
	{
		// Types below 2 also serve as indices into firePoints.
		if (type < 2)
		{
			UpdateLineOfSight(true);
			if (targetController != null)
			{
				// Deploy projectile
				Projectile p = Instantiate(rangedProjectile, firePoints[type].position, _transform.rotation) as Projectile;
				p.damage = GetDamageAmount();
				p.enemyOwner = this;
				p.transform.LookAt(GetRangedLeadPos(true, null));
				p._rigidbody.velocity = p.transform.forward * projectileMoveSpeed;
				// With gravity off, the projectile keeps a straight line at projectileMoveSpeed.
				p._rigidbody.useGravity = false;
				PlayAttackSound(1);
				// Destroys the projectile GameObject after 3 seconds.
				Destroy(p.gameObject, 3f);
			}
		}
		else
		{
			// Drop Fireballs
			if (_pview.isMine && targetController != null)
			{
				for (int i = 0; i < LevelManager.inst._characters.Count; i++)
				{
					if (Vector3.Distance(_transform.position, LevelManager.inst._characters[i]._transform.position) < maxCastRange)
					{
						// The spawn point starts about 15 above the character, is offset 1 to 3
						// units in a random direction, and then has its height set to exactly 15.
						Vector3 pos = LevelManager.inst._characters[i]._collider.bounds.center + (Vector3.up * 15f) + (Random.onUnitSphere * Random.Range(1f, 3f));
						pos.y = 15f;
						// The parent marker id is passed to the spawned fireball as instantiation
						// data.
						object[] data = new object[1] { parentMarker.id };
						PhotonNetwork.Instantiate(fireballProjectile.gameObject.name, pos, fireballProjectile.transform.rotation, 0, data);
						SoundManager.inst.PlayProximityClipAtPos(fireballClip, new Vector3(pos.x, _transform.position.y, pos.z), 1f, 1f);

					}
				}
			}
		}
	}
	public override void StartAttack()
	{
		nextAttackTime = Time.time + actualAttackSpeed;
		// Once the fireball cooldown has passed, the summon animation replaces the normal attack.
		if (Time.time > nextFireballAttack)
		{
			nextFireballAttack = Time.time + fireballFrequency;
			_animator.CrossFade(anim_summon, 0.2f);
			if (NM.inst.isOnlineGame && !NM.inst.inTransition)
				_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anim_summon, 0.2f, 0, 0f);
			SoundManager.inst.PlayProximityClipAtPos(summonClip, _transform.position, 1f, 1f);
		}
		else
			base.StartAttack();
		
	}
}
