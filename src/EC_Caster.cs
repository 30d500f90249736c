/*
 * Drives a caster enemy that, on a cooldown, records the tiles under nearby characters, plays a
 * cast animation and later spawns an effect on each recorded tile. LateUpdate starts the cast on
 * the owning client and sends the tile IDs to other clients. On those clients, Network_CastAbility
 * refills the same tile array. OnSpecialAttackApex spawns the effects from that array, and
 * OnSpecialAttack clears the casting flag and may start a flee. While casting, LateUpdate skips
 * the base update and only runs the height death check.
 */
using UnityEngine;

public class EC_Caster : EnemyController
{
	[InspectorNote("Caster", "Periodically creates an effect at the current targets location")]
	public bool noteSpecial;
	public float castFrequency = 5f;
	public float maxFireCastRange = 32f;
	public GameObject castObject;
	public GameObject localCastObject;
	/// <summary>
	/// Time the last cast started. A new cast may begin castFrequency seconds later; for example, a
	/// cast at 10s allows the next one after 15s with the default.
	/// </summary>
	private float lastCast;
	
	public AudioClip summonClip;

	/// <summary>
	/// Set when a cast starts and cleared by OnSpecialAttack with a state other than 1. While it is
	/// true, LateUpdate skips the base update.
	/// </summary>
	public bool casting;

	private Tile workerTile;

	protected int anim_cast = Animator.StringToHash("Base Layer.Cast");
	protected int anim_closeAttack = Animator.StringToHash("Base Layer.Attack");
	
	
	
	/// <summary>
	/// Slot i belongs to character index i. It is filled by LateUpdate on the owner or by
	/// Network_CastAbility elsewhere, and read by OnSpecialAttackApex; null slots get no effect.
	/// </summary>
	private Tile[] targetTile = new Tile[4];

	protected override void LateUpdate()
	{
		if (GM.isQuitting)
			return;
		if (LevelManager.inst == null)
			return;

		if (LevelManager.inst.gameOver)
		{
			if (_animator.enabled)
				_animator.enabled = false;
			return;
		}

		// Start a cast on the targets in range
		if (!attacking && targetController != null && CurrentAIState != EnemyStates.Idle && targetController.currentTile != null && _pview.isMine && !highClimbing && !blockInput && !frozen && !electrocuted && !stunned && CurrentAIState != EnemyStates.ForceWalkTo)
		{
			// Only the owning view starts casts, and only when the unit is not attacking, idle,
			// climbing, blocked, frozen, electrocuted, stunned or force-walking. The cooldown
			// counts from the previous cast start.
			if (Time.time > lastCast + castFrequency)
			{
				lastCast = Time.time;

				// Slots are cleared first so that characters out of range, or left over from an
				// earlier cast, get no effect.
				targetTile[0] = targetTile[1] = targetTile[2] = targetTile[3] = null;

				// Get targets to summon under
				for (int i = 0; i < LevelManager.inst._characters.Count; i++)
				{
					float d = Vector3.Distance(_transform.position, LevelManager.inst._characters[i]._transform.position);
					if (d < maxFireCastRange)
					{
						targetTile[i] = LevelManager.inst._characters[i].currentTile;
					}
				}

				_animator.CrossFade(anim_cast, 0.2f);
				if (localCastObject != null)
				{
					GameObject o = Instantiate(localCastObject, _transform.position, _transform.rotation) as GameObject;
					LevelManager.inst.AddPlayOnlyGameObject(o);
				}
				

				if (NM.inst.isOnlineGame && !NM.inst.inTransition)
				{
					// Empty slots are sent as -1, which Network_CastAbility skips.
					_pview.RPC("Network_CastAbility", PhotonTargets.Others, targetTile[0] != null ? targetTile[0]._ID : -1, targetTile[1] != null ? targetTile[1]._ID : -1, targetTile[2] != null ? targetTile[2]._ID : -1, targetTile[3] != null ? targetTile[3]._ID : -1);
				}
				casting = true;
			}
		}

		// During a cast the base update is skipped, but freezing, electrocution or stun hand
		// control back to it.
		if (!casting || frozen || electrocuted || stunned)
			base.LateUpdate();
		else
			CheckHeightDeath();
	}

	public override void StartAttack()
	{
		nextAttackTime = Time.time + actualAttackSpeed;

		if (GM.CanSFX() && _audioAttack != null && _audioAttack.clip != null)
		{
			// The first argument is distance/3 clamped to 0.1..1, using the nearer local player in
			// splitscreen. For example, 1.5 units gives 0.5 and 6 units gives 1.
			float distance = Vector3.Distance(_transform.position, GM.theCharacter.controller._transform.position);
			if (CameraManager.inst.isSplitscreen)
			{
				distance = Mathf.Min(distance, Vector3.Distance(_transform.position, GM.theCharacters[1].controller._transform.position));
			}

			_audioAttack.PlayProximity(Mathf.Clamp(distance / 3f,0.1f,1f),UserManager.master.s.volumeSound);
		}

		// Close attack
		if (rangeFromTarget < rangedAttackRange * 0.15f)
		{
			// The close attack is used inside 15% of the ranged attack range, for example within 3
			// units when the range is 20.
			_animator.CrossFade(anim_closeAttack, 0.2f);
			if (_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
				_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anim_closeAttack, 0.2f, 0, 0f);
		}
		else
		{
			int animAttack = anims_RangedAttacks[Random.Range(0, anims_RangedAttacks.Length)];
			_animator.CrossFade(animAttack, 0.2f);
			if (_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
				_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, animAttack, 0.2f, 0, 0f);
		}
	}

	protected override void State_Attacking()
	{
		if (_pview.isMine)
		{
			// The owner returns to combat steering once the target is beyond the range for its
			// combat type, but not before nextSwitchState.
			if (rangeFromTarget > (combatType == CombatType.Melee ? meleeAttackRange : rangedAttackRange) && nextSwitchState < Time.time)
			{
				// Out of range
				SwitchAIState(EnemyStates.CombatSteering);
				return;
			}
		}
		// Look at target
		if (targetController != null)
		{
			_transform.LookAt(new Vector3(targetController._transform.position.x, _transform.position.y, targetController._transform.position.z));
		}
		if (Time.time > nextAttackTime && !defending)
			StartAttack();
	}

	public override void OnSpecialAttack(int state)
	{
		// State 1 marks the cast as running; any other value ends it.
		casting = state == 1;
		if (!casting)
		{
			// Sometimes flee in a random direction after finishing casting
			if (Random.Range(0,100) < 50)
			{
				SwitchAIState(EnemyStates.ForceWalkTo);
				// The unit turns to the target only to get a sideways direction for the flee path,
				// then its rotation is restored.
				Quaternion storedQ = _transform.rotation;
				_transform.LookAt(new Vector3(targetController._transform.position.x, _transform.position.y, targetController._transform.position.z));
				// Flees toward a point one unit left or right of the target-facing direction, with
				// even odds for each side.
				GetFleePath(Random.Range(0f,100f) < 50f ? _transform.position + _transform.right : _transform.position - _transform.right, 5f,2f);
				_transform.rotation = storedQ;
			}
		}
	}
	public override void OnSpecialAttackApex()
	{
		// Spawn the cast effect under each target
		for (int i = 0; i < targetTile.Length; i++)
		{
			if (targetTile[i] != null)
			{
				// The effect is raised 0.1 above the tile top.
				Vector3 pos = targetTile[i]._centerTop;
				pos.y += 0.1f;
				GameObject o = Instantiate(castObject, pos, castObject.transform.rotation) as GameObject;
				LevelManager.inst.AddPlayOnlyGameObject(o);

				SoundManager.inst.PlayProximityClipAtPos(summonClip, pos, 1f, 1f);
			}
		}
	}

	[RPC]
	public void Network_CastAbility(int tile0, int tile1, int tile2, int tile3)
	{
		// Get targets to summon under

		for (int i = 0; i < 4; i++)
		{
			// Each slot is reset first, so an ID of -1, or one outside the tile list, leaves the
			// slot null.
			targetTile[i] = null;
			int id = tile0;
			if (i == 1)
				id = tile1;
			else if (i == 2)
				id = tile2;
			else if (i == 3)
				id = tile3;

			if (id < 0 || id >= MeshBuilder.inst._tiles.Count)
				continue;
			targetTile[i] = MeshBuilder.inst._tiles[id];
		}

		_animator.CrossFade(anim_cast, 0.2f);
		if (localCastObject != null)
		{
			GameObject o = Instantiate(localCastObject, _transform.position, _transform.rotation) as GameObject;
			LevelManager.inst.AddPlayOnlyGameObject(o);
		}
	}

}
