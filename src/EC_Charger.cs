/*
 * Adds a charge attack to a heavy enemy. On a cooldown, when the target is in sight and between
 * the minimum and maximum charge range, the unit checks for a flat, clear path and plays a
 * build-up animation. ToggleChargeMovement moves the state to Charging and records the start point
 * and distance. LateUpdate then drives the unit forward past that distance and slides it to a stop
 * while Resetting. Collisions while charging hit players or break destructibles. While a charge
 * state other than None is active and the unit can act, the base update is skipped.
 */
using UnityEngine;

public class EC_Charger : EC_Heavy
{
	[InspectorNote("Charger", "Stops and runs at it's target at preset intervals, damaging them if it collides")]
	public bool noteCharger;
	public float minChargeFrequency = 5f;
	public float chargeSpeed = 4f;
	public float minChargeRange = 5f;
	public float maxChargeRange = 6f;
	/// <summary>
	/// Earliest time of the next charge check. It is set on every attempt, so a failed path check
	/// also waits minChargeFrequency.
	/// </summary>
	private float chargeTick;
	private Vector3 chargeTarget = Vector3.zero;
	private Vector3 chargeStart = Vector3.zero;
	private EnemyController.ChargeState chargeState;
	private float totalChargeDist;
	/// <summary>
	/// Fraction of chargeSpeed used while Resetting. It drops by 10 per second, so the slide lasts
	/// about 0.1 seconds.
	/// </summary>
	private float speedDampener = 1f;
	public LayerMask chargeCollisionMask;

	protected int anim_chargeBuildUp = Animator.StringToHash("Base Layer.ChargeBuildUp");
	protected int anim_chargeHold = Animator.StringToHash("Base Layer.ChargeHold");
	protected int anim_chargeEnd = Animator.StringToHash("Base Layer.ChargeEnd");
	protected int anim_chargeConnect = Animator.StringToHash("Base Layer.ChargeConnect");
	public float capsuleRadius = 2f;
	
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
		// Called here because the charge branches below return before the base update.
		CheckHeightDeath();
		if (targetController != null && CurrentAIState != EnemyStates.Idle && !highClimbing && !blockInput && !frozen && !electrocuted && !stunned)
		{
			if (chargeTick < Time.time && targetInSight && chargeState == ChargeState.None && rangeFromTarget < maxChargeRange && rangeFromTarget > minChargeRange)
			{
				// The cooldown restarts whether or not the path check passes.
				chargeTick = Time.time + minChargeFrequency;
				if (CheckCharge())
				{
					_animator.CrossFade(anim_chargeBuildUp, 0.2f);
					chargeState = ChargeState.BuildingUp;
					Debug.Log("CHARGING! " + totalChargeDist);
					return;
				}
			}

			if (chargeState == ChargeState.BuildingUp)
			{
				// Keeps facing the target during build-up, because Charging moves along the facing
				// held when the charge starts.
				_transform.LookAt(targetController._transform.position, Vector3.up);
				return;
			}
			if (chargeState == ChargeState.Charging)
			{
				// Charge forwards until we get to point
				if (Vector3.Distance(_transform.position, chargeStart) < totalChargeDist + 0.5f)
				{
					// Moves until 0.5 beyond the target distance measured at charge start; for
					// example, a target 5.5 away gives a 6-unit run.
					_transform.Translate(_transform.forward * chargeSpeed * Time.deltaTime, Space.World);
				}
				else
				{
					// At destination
					Debug.Log("Charge ended!");
					_animator.Play(anim_chargeEnd);
					chargeState = ChargeState.Resetting;
					speedDampener = 1f;
				}
				return;
			}
			if (chargeState == ChargeState.Resetting)
			{
				if (speedDampener > 0f)
				{
					_transform.Translate(_transform.forward * chargeSpeed * speedDampener * Time.deltaTime, Space.World);
					// At 60 fps, each frame removes about 0.17 of the speed fraction until it
					// reaches zero.
					speedDampener = Mathf.Clamp(speedDampener - Time.deltaTime * 10f, 0f, 1f);
				}
				return;
			}
		}

		base.LateUpdate();
	}

	private bool CheckCharge()
	{
		// Check height, bail if height isn't the same
		float yDiff = Mathf.Abs(targetController._transform.position.y - _transform.position.y);
		// Charges only on level ground: a height difference over 0.1 fails.
		if (yDiff > 0.1f)
		{
			uTools.Log("Failed charge - bad yDiff: " + yDiff, Color.cyan);
			return false;
		}

		// Check for obstacles
		RaycastHit hit;
		// The capsule's end centres sit rStep inside the collider's top and bottom, and the
		// capsule is swept toward the target over the whole range. Any hit on the mask fails the
		// check.
		float rStep = capsuleRadius + 0.1f;
		if (Physics.CapsuleCast(new Vector3(_collider.bounds.center.x, _collider.bounds.max.y - rStep, _collider.bounds.center.z), new Vector3(_collider.bounds.center.x, _collider.bounds.min.y + rStep, _collider.bounds.center.z), capsuleRadius, (targetController._transform.position - _transform.position).normalized, out hit, rangeFromTarget, chargeCollisionMask))
		{
			return false;
		}
		// Check raycast at points ahead of the unit, to see if the ground comes to an end
		Vector3 intervalStep = ((targetController._transform.position - _transform.position).normalized) * (rangeFromTarget / 5f);
		// Five probes are placed at fifths of the range, the last one at the target distance. Each
		// casts down just past half the collider height, and missing floor under any probe fails
		// the check.
		Vector3 startPos = _collider.bounds.center;
		for (int i = 0; i < 5; i++)
		{
			startPos += intervalStep;
			if (!Physics.Raycast(startPos, -Vector3.up, out hit, (_collider.bounds.size.y*0.5f)+0.1f, chargeCollisionMask))
			{
				uTools.Log("Failed charge - gap in ground", Color.cyan);
				return false;
			}
		}

		return true;
	}
	public override void OnCollisionEnter(Collision collision)
	{
		if (chargeState == ChargeState.Charging)
		{
			if (collision.transform.CompareTag("Player"))
			{
				// Hit player, cease movement + Knockback
				_animator.Play(anim_chargeConnect);
				chargeState = ChargeState.Resetting;
				if (targetController != null)
				{
					CharController hitController = collision.transform.GetComponentInParent<CharController>();
					if (hitController != null)
					{
						// Pushes the player along the reversed contact normal with force 8, then
						// applies this enemy's damage.
						hitController.KnockbackCharacter(-collision.contacts[0].normal, 8f);
						hitController.DamageCharacter(GetDamageAmount(), this, 0, true, true, true);
					}
				}
			}
			else if (collision.transform.parent != null && collision.transform.parent.gameObject.layer == LayerMask.NameToLayer("Destruct"))
			{
				// A Breakable on the parent of a Destruct-layer collider is destroyed outright by
				// maximum damage.
				Breakable b = collision.transform.parent.GetComponent<Breakable>();
				if (b != null)
				{
					// Destroy struct
					b.Damage(float.MaxValue);
				}
			}
		}
	}

	public override void ToggleChargeMovement(int state)
	{
		// Charging captures the start point and the current distance to the target. None, or a
		// lost target, returns the AI to combat steering.
		chargeState = (ChargeState)state;
		if (chargeState == ChargeState.Charging && targetController != null)
		{
			chargeTarget = targetController._transform.position;
			chargeStart = _transform.position;
			totalChargeDist = Vector3.Distance(chargeTarget, chargeStart);
		}
		else if (chargeState == ChargeState.None || targetController == null)
		{
			SwitchAIState(EnemyStates.CombatSteering);
		}
	}
	public override void StunUnit(float time)
	{
		// Stuns are ignored during any charge state.
		if (chargeState == ChargeState.None)
			base.StunUnit(time);
	}

	protected override void OnExitedCombat()
	{
		base.OnExitedCombat();
		// Clears the charge so that re-entering combat starts without one.
		chargeState = ChargeState.None;
	}
}
