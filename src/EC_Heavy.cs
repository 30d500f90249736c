/*
 * Drives a melee heavy that picks its swing animation from where the target stands: a frontal
 * attack within 10 degrees of facing, otherwise a 90 or 180 degree swing to the left or right,
 * mirrored to other clients by RPC. OnAttackStartEnd with state 0 disarms the weapon, resets the
 * per-swing hit list and queues the next swing. StartHeavySpin turns the body, and LateUpdate
 * stops the turn once the target is nearly straight ahead. An occasional taunt sets blockInput,
 * which ResetIdle clears later.
 */
using UnityEngine;
using System.Collections.Generic;

public class EC_Heavy : EnemyController {
	
	[InspectorNote ("Heavy", "Large enemy that swings weapon in arcs")]
	public bool noteHeavy;

	public bool canTaunt;
	float nextTaunt;
	public float tauntFrequency = 10f;
	public float tauntChance = 30f;
	public string[] availableTaunts;
	int[] tauntHashes;
	public Collider hitCollider;
	
	int anim_Left90 = Animator.StringToHash ("Attacks.90 Left");
	int anim_Right90 = Animator.StringToHash ("Attacks.90 Right");
	
	int anim_Left180 = Animator.StringToHash ("Attacks.180 Left");
	int anim_Right180 = Animator.StringToHash ("Attacks.180 Right");
	
	public float pushBackForce = 5f;

	protected virtual int anim_AttackFrontal {
		get {
			return Animator.StringToHash ("Attacks.Frontal Attack");
		}
	}

	bool left, spinning;
	
	float spin = 90f;

	/// <summary>
	/// While attacking, base.LateUpdate is skipped and only damage over time, effects and the
	/// height-death check run; the spin stop check runs in both cases.
	/// </summary>
	protected override void LateUpdate() {
		if (spinning && (targetController != null) && Vector3.Angle(targetController._transform.position - _transform.position, _transform.forward) < 5f) StopHeavySpin();

		if (attacking) {
			ProcessDots();
			ProcessEffects(false);
			CheckHeightDeath();
		}
		else
			base.LateUpdate();
	}
	
	public override void SetupEnemy ()
	{
		base.SetupEnemy ();
		ToggleWeaponCollider(0);
		
		// 2013-08-25: Moved Hash conversions out to setup to avoid processing during gameplay
		tauntHashes = new int[availableTaunts.Length];
		for (int i = 0; i < tauntHashes.Length; i++)
			tauntHashes[i] = Animator.StringToHash(availableTaunts[i]);

		// The first taunt can come after half to all of tauntFrequency, for example 5 to 10 s with
		// the default of 10.
		nextTaunt = Random.Range(tauntFrequency * 0.5f, tauntFrequency);
	}

	protected override void State_CombatSteering() {
		if (attacking) return;
		if (canTaunt && EvaluateTaunt()) return;
		base.State_CombatSteering();
	}
	
	protected override void State_CombatPathfinding() {
		if (attacking) return;
		if (canTaunt && EvaluateTaunt()) return;
		base.State_CombatPathfinding ();
	}
	
	/// <summary>
	/// Each call counts nextTaunt down by the frame time. Once it has run out, a taunt only fires
	/// while the target is between 30% and 80% of the awake radius (3 to 8 units for a radius of
	/// 10); outside that band the timer stays expired and the check repeats on every call. Inside
	/// the band the timer is reset to 1 to 1.5 times tauntFrequency before the percentage roll, so
	/// a failed roll still waits the full interval.
	/// </summary>
	bool EvaluateTaunt () {
		if (nextTaunt > 0) {
			nextTaunt -= Time.deltaTime;
		}
		else {
			if (rangeFromTarget > awakeCollider.radius * 0.3f && rangeFromTarget < awakeCollider.radius * 0.8f)
			{
				nextTaunt = tauntFrequency + tauntFrequency * Random.Range(0f, 0.5f);
				if (Random.Range(0f, 100f) < tauntChance)
				{
					if (tauntHashes.Length <= 0)
						return false;

					int tauntRef = tauntHashes [Random.Range (0, tauntHashes.Length)];
					_animator.CrossFade (tauntRef, 0.2f);
					// ResetIdle clears this flag on its fourth call after it is set.
					blockInput = true;

					if (_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition) {
						_pview.RPC ("Network_CrossfadeAnimation", PhotonTargets.Others, tauntRef, 0.2f, 0, 0f);
					}

					if (targetController != null)
						_transform.LookAt (new Vector3 (targetController._transform.position.x, _transform.position.y, targetController._transform.position.z));
	
					return true;
				}
			}
		}
		return false;
	}

	public override void SwitchAIState (EnemyStates newState)
	{
		if (attacking) return;
		base.SwitchAIState (newState);
	}

	protected override void State_Attacking() {
		moved = false;
		// Attack
		if (Time.time > nextAttackTime && !defending && rangeFromTarget < meleeAttackRange && targetController != null) {
			nextAttackTime = Time.time + actualAttackSpeed;
		
			// Is the target in front
			float aggroVisionToEnemy = Vector3.Angle (_transform.position - targetController._transform.position, -_transform.forward);
			if (aggroVisionToEnemy < 10f)
			{
				if (_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition) {
					_pview.RPC ("Network_CrossfadeAnimation", PhotonTargets.Others, anim_AttackFrontal, 0.2f, 0, 0f);
				}
				_animator.CrossFade (anim_AttackFrontal, 0.2f);
				PlayAudio_Attack(true);
			}
			else {
				// A negative dot product with the local right axis means the target is on the
				// left; for example, a target 120 degrees to the left gets anim_Left180.
				left = Vector3.Dot (transform.TransformDirection (Vector3.right), targetController._transform.position - transform.position) < 0;
				if (left) {
					int attackRef = aggroVisionToEnemy < 90f ? anim_Left90 : anim_Left180;
					if (_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition) {
						_pview.RPC ("Network_CrossfadeAnimation", PhotonTargets.Others, attackRef, 0.2f, 0, 0f);
					}
					_animator.CrossFade (attackRef, 0.2f);
					PlayAudio_Attack(true);
				}
				else {
					int attackRef = aggroVisionToEnemy < 90 ? anim_Right90 : anim_Right180;
					if (_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition) {
						_pview.RPC ("Network_CrossfadeAnimation", PhotonTargets.Others, attackRef, 0.2f, 0, 0f);
					}
					_animator.CrossFade (attackRef, 0.2f);
					PlayAudio_Attack(true);
				}
			}
		}
		else if (rangeFromTarget > meleeAttackRange)
			SwitchAIState(EnemyStates.CombatSteering);
	}

	List<CharController> hitCharacters = new List<CharController>();

	public override void TriggerDamage (CharController target, float multiplier = 1)
	{
		// Only the client that owns the target applies the hit, and hitCharacters limits it to one
		// hit per character per swing.
		if (target._pview.isMine && !hitCharacters.Contains(target)) {
			hitCharacters.Add(target);
			base.TriggerDamage (target, 1f);
			target.KnockbackCharacter((target._transform.position - _transform.position).normalized, pushBackForce);
		}
	}

	public void StartHeavySpin (float angle) {
		spinning = true;
		// Tweens the body's local Y angle by angle degrees over 0.4 s, negated when the last side
		// chosen was left.
		spin = angle * 4;
		GoKitTweenExtensions.localEulerAnglesTo(this._transform, 0.4f, new Vector3(0f, left ?  -angle : angle), true);
	}

	public void StopHeavySpin () {
		spinning = false;
		Go.killAllTweensWithTarget(_transform);
	}

	public override void StunUnit (float time)
	{
		base.StunUnit (time);
		if (stunned) {
			ToggleWeaponCollider(0);
			attacking = false;
			StopHeavySpin();
		}
	}

	public override void ToggleWeaponCollider (int state)
	{
		// Only state 1 arms the weapon, and any other value disarms it. Continuous dynamic
		// detection while armed keeps the fast swing from passing through targets between physics
		// steps.
		hitCollider.enabled = state == 1;
		
		_rigidbody.collisionDetectionMode = state == 1 ? CollisionDetectionMode.ContinuousDynamic : CollisionDetectionMode.Discrete;
	}

	public override void OnAttackStartEnd (int state)
	{
		// State 0 disarms the weapon and empties hitCharacters so the next swing can hit everyone
		// again. It also sets the attack cooldown and then either starts a frontal attack or
		// records the side for the next spin.
		if (state == 0) {
			ToggleWeaponCollider(0);
			hitCharacters.Clear();
		}

		// Fire weapon swing loop
		if (state == 0 && targetController != null)
		{
			nextAttackTime = Time.time + actualAttackSpeed;
			
			// Is the target in front
			float aggroVisionToEnemy = Vector3.Angle (_transform.position - targetController._transform.position, -_transform.forward);
			if (aggroVisionToEnemy < 10f)
			{
				if (_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition) {
					_pview.RPC ("Network_CrossfadeAnimation", PhotonTargets.Others, anim_AttackFrontal, 0.2f, 0, 0f);
				}
				_animator.CrossFade (anim_AttackFrontal, 0.2f);
				PlayAudio_Attack(true);
			}
			else {
				left = Vector3.Dot (transform.TransformDirection (Vector3.right), targetController._transform.position - transform.position) < 0;
			}
		}

		base.OnAttackStartEnd (state);
	}

	int idleCount;

	public override void ResetIdle ()
	{
		base.ResetIdle ();
		if (hitCollider.enabled) ToggleWeaponCollider(0);

		// After playing a cheer a few times, revert so heavy can start attacking
		if (blockInput) {
			idleCount++;
			// After four idle resets following a taunt, blockInput is cleared and the count starts
			// over.
			if (idleCount > 3) {
				blockInput = false;
				idleCount = 0;
			}
		}
	}

	protected override void OnExitedCombat ()
	{
		base.OnExitedCombat ();
		ToggleWeaponCollider (0);
	}
}
