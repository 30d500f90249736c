/*
 * Runs a golem enemy that mixes melee rock attacks with summoning smaller golems. InitSpawnProcess
 * runs on entering combat, and on every second attack while below the spawn limit. It gathers
 * nearby clear tiles level with the target and plays the summon animation. OnSpecialAttackApex
 * then spawns two or three mini golems on those tiles from the owning client. Weapon colliders are
 * switched on and off with the attack and forced off on stun, reset or leaving combat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EC_Golem : EnemyController
{
	public Collider[] hitColliders;
	public EnemyController miniGolem;

	public AudioClip summonGolems;

	public float pushBackForce = 5f;
	/// <summary>
	/// Counts StartAttack calls; the second call starts a summon and resets the count to 0.
	/// </summary>
	private int attackCounter;

	private int[] anims_RockAttacks = new int[3]
	{
		Animator.StringToHash("Attacks.Attack 1"),
		Animator.StringToHash("Attacks.Attack 2"),
		Animator.StringToHash("Attacks.Stomp")
	};
	private int anim_Summon = Animator.StringToHash("Base Layer.Summon");
	/// <summary>
	/// Index of the previous rock attack, used to reroll repeats. Starting at 2 keeps the stomp out
	/// of the first attack.
	/// </summary>
	private int lastAttack = 2;
	public LayerMask enemyMask = (1 << 11);

	/// <summary>
	/// Filled by InitSpawnProcess and consumed by InstantiateGolems, each tile used once.
	/// </summary>
	List<Tile> validTiles = new List<Tile>();

	public override void SetupEnemy()
	{
		base.SetupEnemy();
		ToggleWeaponCollider(0);
	}

	protected override void OnEnteredCombat()
	{
		base.OnEnteredCombat();
		InitSpawnProcess();
	}

	private void InitSpawnProcess()
	{
		if (targetController == null)
			return;

		validTiles.Clear();

		Collider[] tiles = Physics.OverlapSphere(_transform.position, 2f, tileMask);
		// Scanning starts at a random index and wraps. For example, with 5 tiles and a start of 3,
		// the order is 4, 0, 1, 2, 3.
		int startID = Random.Range(0, tiles.Length);
		if (tiles.Length > 0)
		{
			for (int i = 0; i < tiles.Length; i++)
			{
				startID++;
				if (startID >= tiles.Length)
					startID = 0;

				Tile t = tiles[startID].GetComponent<Tile>();

				// Look@surrounding tiles - must be @ same height, must be clear of props and must not be occupied
				if (t != null && !t._blockedByProp && Vector3.Distance(_transform.position, t._centerTop) > 0.5f && targetController.currentTile != null && targetController.currentTile._centerTop.y == t._centerTop.y)
				{
					// Ensure there is not a prop between here and the target
					if (!Physics.Linecast(t._centerTop, targetController._collider.bounds.center, tileMask) && !Physics.Linecast(t._centerTop + Vector3.up * 3f, t._centerTop, enemyMask))
					{
						// A tile is kept when no tile collider lies between it and the target and
						// no enemy is within 3 units above it.
						validTiles.Add(t);
					}
				}
			}
		}
		// With no valid tile, no summon animation plays and input is not blocked.
		if (validTiles.Count > 0)
		{
			if (_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
				_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anim_Summon, 0.2f, 0, 0f);
			_animator.CrossFade(anim_Summon, 0.2f);
			blockInput = true;
			SoundManager.inst.PlayProximityClipAtPos(summonGolems, _transform.position, 1f, 1f);
		}
	}

	IEnumerator InstantiateGolems()
	{
		if (_pview.isMine)
		{
			// Spawn golems in different locations
			int count = Random.Range(2, 4);
			for (int i = 0; i < count; i++)
			{
				blockInput = true;
				if (validTiles.Count > 0 && spawnedEnemies.Count < actualMaxSpawnedEnemies)
				{
					Tile t = validTiles[Random.Range(0, validTiles.Count)];
					if (t != null)
					{
						SpawnEnemy(miniGolem, t._centerTop, new Vector3(0f, Random.Range(0f, 360f), 0f),false,difficulty,null);
						validTiles.Remove(t);
						// Spawns are 0.1 seconds apart, and each used tile is removed so two
						// golems never share one.
						yield return new WaitForSeconds(0.1f);
					}
				}
			}
			// Leftover tiles are dropped so the next summon searches again.
			validTiles.Clear();
		}
	}

	public override void DeployRadialDamage(float damageMultiplier = 1f, float knockbackModifier = 1f)
	{
		base.DeployRadialDamage(damageMultiplier, knockbackModifier);
	}

	public override void OnSpecialAttackApex()
	{
		// Spawn golems
		StartCoroutine(InstantiateGolems());
	}

	public override void StartAttack()
	{
		attackCounter++;
		nextAttackTime = Time.time + actualAttackSpeed;
		// Once the spawn limit is reached, only rock attacks are used.
		if (attackCounter < 2 || spawnedEnemies.Count >= actualMaxSpawnedEnemies)
		{
			PlayAttackSound(1);
			// Pick a random attack
			int attack = Random.Range(0, anims_RockAttacks.Length);
			// Rerolls until the pick differs from the previous one, so the same rock attack never
			// plays twice in a row.
			while (attack == lastAttack)
				attack = Random.Range(0, anims_RockAttacks.Length);

			lastAttack = attack;
			// Outside melee mode, the attack sound plays but no animation starts.
			if (combatType == CombatType.Melee)
			{
				int animAttack = anims_RockAttacks[attack];
				_animator.CrossFade(anims_RockAttacks[attack], 0.2f);
				if (NM.inst.isOnlineGame && !NM.inst.inTransition)
					_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, animAttack, 0.2f, 0, 0f);
			}
		}
		else
		{
			InitSpawnProcess();
			attackCounter = 0;
		}
	}

	public override void TriggerDamage(CharController target, float multiplier = 1f)
	{
		base.TriggerDamage(target, 1f);
		// Pushes the target straight away from the golem with pushBackForce.
		target.KnockbackCharacter((target._transform.position - _transform.position).normalized, pushBackForce);

	}
	public override void ToggleWeaponCollider(int state)
	{
		for (int i = 0; i < hitColliders.Length; i++)
		{
			hitColliders[i].enabled = (state == 1);
		}
		// Continuous detection while the weapon is active lets fast swings register contacts.
		if (state == 1)
			_rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		else
			_rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
	}

	public override void StunUnit(float time)
	{
		base.StunUnit(time);
		// Cleanup runs only if the stun took effect.
		if (stunned)
		{
			ToggleWeaponCollider(0);
			attacking = false;
		}
	}

	public override void ResetIdle()
	{
		base.ResetIdle();
		attacking = false;
		blockInput = false;
		// The first collider's state stands for all of them.
		if (hitColliders[0].enabled)
		{
			ToggleWeaponCollider(0);
		}
	}

	protected override void OnExitedCombat()
	{
		base.OnExitedCombat();
		ToggleWeaponCollider(0);
	}
}
