/*
 * Runs a boss dragon fight as a Unity component. A trigger picks up the player, FixedUpdate keeps
 * a smoothed, lead-predicted ground position for them, and Update runs one of four behaviour
 * states that start attacks through Animator triggers and cross-fades. Animation event handlers
 * for stomps, tail slam, wing bash, fireball and fire breath apply damage, knockback, sound,
 * camera shake and vibration at the matching frames. Health is loaded from saved player data, and
 * reaching zero starts a death coroutine that drops loot and raises an exit door. State changes
 * made through SwitchState only take effect while the Animator rests in an idle state and is not
 * in a transition.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DragonController : MonoBehaviour
{
	/// <summary>
	/// Update calls the State_ method matching this value each frame; SwitchState and
	/// OnPlayerKilled are the places in this class that assign it.
	/// </summary>
	public enum State
	{
		AttackingLong,
		AttackingClose,
		/// <summary>
		/// Entered when the player stands on top of the dragon or lands too many hits at close
		/// range; the dragon waits, then takes off breathing fire.
		/// </summary>
		DangerClose,
		Moving
	}

	public DragonController.State state;

	/// <summary>
	/// Last attack reported by the SetLastAttack animation event, also read by ToggleFire to pick
	/// the breath sound and by TriggerCameraShake.
	/// </summary>
	public DragonAttackType attackType;

	[HideInInspector]
	public Animator _animator;

	[HideInInspector]
	public Transform _transform;

	public SkinnedMeshRenderer _skinRenderer;
	public Collider _collider;

	public Transform target;

	private CharController targetController;

	/// <summary>
	/// Ground-level point ahead of the target, predicted from its recent movement; fireballs aim at
	/// it and flattenedTargetPos eases toward it.
	/// </summary>
	private Vector3 targetLeadPos;

	private Vector3 oldTargetPos;

	/// <summary>
	/// Scales how far ahead the prediction reaches; the attack states overwrite it with 45 (close
	/// range), 75 (fireball) or 150 (long breath).
	/// </summary>
	public float leadAmount = 5f;

	/// <summary>
	/// Holds at most the last five attacks, because SetLastAttack drops the oldest; close-range
	/// selection uses it to limit repeats.
	/// </summary>
	public Queue<DragonAttackType> attackHistory = new Queue<DragonAttackType>();

	/// <summary>
	/// Angle between the target-to-dragon vector and the dragon's back (or forward) axis, so 0
	/// means the target is straight ahead while forwardAttack is true.
	/// </summary>
	public float angleToTarget;

	public float distanceToTarget;

	/// <summary>
	/// Counted by DamageUnit and reset by every successful SwitchState; more than 5 while attacking
	/// close sends the dragon into DangerClose.
	/// </summary>
	private int hitsTakenThisState;

	/// <summary>
	/// Ground-plane distance to the smoothed lead point; DangerClose starts landing once it exceeds
	/// 10.
	/// </summary>
	public float flattenedDistanceToTarget;

	private float thisLifeStartTime;

	/// <summary>
	/// Seconds since the current target was acquired; Update skips state logic for the first 0.5 s
	/// and ignores the on-top check for the first 2 s.
	/// </summary>
	public float thisLifeDuration
	{
		get
		{
			return Time.time - this.thisLifeStartTime;
		}
	}

	/// <summary>
	/// Angles to the dragon's side axes, compared with right in Update and DangerClose to decide
	/// which way the target lies.
	/// </summary>
	public float left;

	public float right;

	public float moveSpeed = 50f;

	/// <summary>
	/// Set to 1 or -1 while DangerClose spins the dragon and back to 0 whenever a state starts an
	/// attack or turn.
	/// </summary>
	public int rotationDirection;

	public bool dead;

	public bool forwardAttack = true;

	/// <summary>
	/// Pushed to the Animator every frame; set when a close-range target is behind, cleared by
	/// UpdateTailSwipeCount.
	/// </summary>
	private bool useTailSwipe;

	public float fireAttackFrequency = 5f;

	public CapsuleCollider[] tailColliders;

	/// <summary>
	/// Original tail collider radii captured in Start so Update can scale from them instead of
	/// compounding.
	/// </summary>
	private float[] tailBaseSizes;

	/// <summary>
	/// Time before which no new timed attack starts; shared by the close and long attack states so
	/// switching does not reset the cooldown.
	/// </summary>
	private float fireAttackTick;

	/// <summary>
	/// Seconds spent idling in DangerClose; after 2 the dragon takes off.
	/// </summary>
	private float dangerCloseTime;

	public bool attackingTail;

	public bool attackingWing;

	private Color startSkinColor;

	public Light fireLight;

	public ParticleSystem fireBreathExand;

	public ParticleSystem[] fireBreath;

	public Transform projectileOriginPoint;

	public Transform fireMover;

	public ParticleSystem groundSlamParticle;

	public Transform tailSlamTarget;

	public Multiplier damageNumberPrefab;

	public Transform numberPopUpPos;

	public Transform tailAimer;

	public Transform headAimer;

	public Transform neckAimer;

	public float aimerLerpSpeed = 5f;

	public Transform pointer;

	public float footSlamSplashRange = 5f;

	public Transform leftFootPoint;

	public Transform rightFootPoint;

	public Transform backLeftFootPoint;

	public Transform backRightFootPoint;

	public Transform rightCapsuleOrigin;

	public Transform leftCapsuleOrigin;

	public Transform lootDropPoint;

	public Transform tailSlamCastPoint;

	public float tailSlamCastLength = 4f;

	/// <summary>
	/// Used for both the tail slam sphere cast and the wing bash capsule cast.
	/// </summary>
	public LayerMask tailSlamDamageMask = 16384;

	public ParticleSystem footParticles;

	public Vector3 headEuler = Vector3.zero;

	public Vector3 neckEuler = Vector3.zero;

	public Projectile fireballPrefab;

	public float minParticleDamageFrequency = 0.2f;

	/// <summary>
	/// Next time at which particle collisions may deal damage again, spaced by
	/// minParticleDamageFrequency.
	/// </summary>
	private float particleDamageTick;

	/// <summary>
	/// Evaluated at the character's level by GetParticleDamageMultiplier: level 0 gives 1 and level
	/// 100 gives 5.
	/// </summary>
	public AnimationCurve particleDamageMultiplier = new AnimationCurve(new Keyframe[]
	{
		new Keyframe(0f, 1f),
		new Keyframe(100f, 5f)
	});

	/// <summary>
	/// Last value from GetParticleDamageMultiplier, read by OnParticleCollision; it holds -1 until
	/// that method is called.
	/// </summary>
	private float levelBalancedParticleMultiplier = -1f;

	/// <summary>
	/// Runtime-made transform the camera follows, placed at a point weighted two thirds toward the
	/// player.
	/// </summary>
	private Transform cameraTarget;

	public Collider[] leftWingColliders;

	public Collider[] rightWingColliders;

	public Collider deathCollider;

	/// <summary>
	/// Set by an animation event during the death animation; DeathProcess waits for it before
	/// dropping loot.
	/// </summary>
	public bool startDropppingLoot;

	public GameObject exitDoorObject;

	/// <summary>
	/// Accumulated in Update while a target is engaged; ObscuredFloat stores the value in a masked
	/// form in memory.
	/// </summary>
	public ObscuredFloat timeSurvived = 0f;

	public ObscuredFloat damageDealt = 0f;

	/// <summary>
	/// Incremented by OnPlayerKilled, which KillDragon also calls.
	/// </summary>
	public int deaths;

	/// <summary>
	/// Candidates for the timed close-range attack, cycled in State_AttackingClose and filtered by
	/// attackHistory.
	/// </summary>
	private List<DragonAttackType> closeRangeFrontalAttacks = new List<DragonAttackType>
	{
		DragonAttackType.ShortPanBreath,
		DragonAttackType.ShortFireball,
		DragonAttackType.WingGust,
		DragonAttackType.TripleStomp
	};

	private List<DragonAttackType> closeRangeAngledAttacks = new List<DragonAttackType>
	{
		DragonAttackType.WingForwardBash,
		DragonAttackType.SingleFootStomp
	};

	private List<DragonAttackType> longRangeAttacks = new List<DragonAttackType>
	{
		DragonAttackType.LongFireball,
		DragonAttackType.LongFireBreath
	};

	/// <summary>
	/// Points to the most recently awakened dragon.
	/// </summary>
	public static DragonController inst = null;

	/// <summary>
	/// Full-path hash of the layer 0 state, refreshed in Update before the states run; IsIdle and
	/// CheckTail compare against it.
	/// </summary>
	private int currentAnimation;

	/// <summary>
	/// Hashes of Animator parameter names, passed to SetBool, SetFloat, SetInteger and SetTrigger.
	/// </summary>
	private int MoveDirection = Animator.StringToHash("MoveDirection");

	private int BreatheFire = Animator.StringToHash("BreatheFire");

	private int BreatheFirePan = Animator.StringToHash("BreatheFirePan");

	private int TailSwipeLeft = Animator.StringToHash("TailSwipeLeft");

	private int TailSwipeRight = Animator.StringToHash("TailSwipeRight");

	private int TailSlam = Animator.StringToHash("TailSlam");

	private int TailColliderSize = Animator.StringToHash("TailColliderSize");

	private int ForwardAttack = Animator.StringToHash("ForwardAttack");

	private int BreatheFireball = Animator.StringToHash("BreatheFireball");

	private int Flying = Animator.StringToHash("Flying");

	private int YHeight = Animator.StringToHash("YHeight");

	private int ShuffleDirection = Animator.StringToHash("ShuffleDirection");

	private int BreatheFireLong = Animator.StringToHash("BreatheFireLong");

	private int UseTailSwipe = Animator.StringToHash("UseTailSwipe");

	private int DangerIdle = Animator.StringToHash("DangerIdle");

	/// <summary>
	/// Full-path state hashes: compared with nameHash or passed to CrossFade, so they must match
	/// the Animator's layer and state names exactly.
	/// </summary>
	private int Idle = Animator.StringToHash("Base Layer.Idle");

	private int BackIdle = Animator.StringToHash("Base Layer.Back Idle");

	private int MoveLeft = Animator.StringToHash("Base Layer.Move Left");

	private int MoveRight = Animator.StringToHash("Base Layer.Move Right");

	private int BreatheFireState = Animator.StringToHash("Base Layer.Breathe Fire");

	private int BreatheFirePanState = Animator.StringToHash("Base Layer.Breathe Fire Pan");

	private int TailSlamState = Animator.StringToHash("Base Layer.Tail Slam");

	private int TailSwipeLeftState = Animator.StringToHash("Base Layer.Tail Swipe Left");

	private int TailSwipeRightState = Animator.StringToHash("Base Layer.Tail Swipe Right");

	private int Turn90_Left = Animator.StringToHash("Base Layer.Turn90 Left");

	private int Turn90_Right = Animator.StringToHash("Base Layer.Turn90 Right");

	private int WingGust = Animator.StringToHash("Base Layer.WingGust");

	private int JumpBack_Fire = Animator.StringToHash("Base Layer.JumpBack_Fire");

	private int WingPush_L = Animator.StringToHash("Base Layer.WingPush_L");

	private int WingPush_R = Animator.StringToHash("Base Layer.WingPush_R");

	private int WingPushFront_L = Animator.StringToHash("Base Layer.WingPushFront_L");

	private int WingPushFront_R = Animator.StringToHash("Base Layer.WingPushFront_R");

	private int TripleStomp = Animator.StringToHash("Base Layer.TripleStomp");

	private int StompLeft = Animator.StringToHash("Base Layer.Stomp Left");

	private int StompRight = Animator.StringToHash("Base Layer.Stomp Right");

	private int BackStompLeft = Animator.StringToHash("Base Layer.Back Stomp L");

	private int BackStompRight = Animator.StringToHash("Base Layer.Back Stomp R");

	private int BackStompTriple = Animator.StringToHash("Base Layer.Back Stomp Triple");

	private int Death = Animator.StringToHash("Base Layer.Death");

	private Vector3 flattenedDragonPos;

	private Vector3 flattenedTargetPos;

	public float startHealth = 100000f;

	private float health;

	/// <summary>
	/// Clamped to the same 1,000,000 ceiling that Awake enforces on saved health. Any assignment
	/// that ends at 0 calls KillDragon; for example, 300 health minus 500 damage clamps to 0 and
	/// kills.
	/// </summary>
	public float Health
	{
		get
		{
			return this.health;
		}
		set
		{
			this.health = Mathf.Clamp(value, 0f, 1000000f);
			if (this.health == 0f)
			{
				this.KillDragon();
			}
		}
	}

	public AudioClip deathClip;

	public AudioClip[] roarClips;

	public AudioClip[] flapClips;

	public AudioClip landClip;

	private Vector3 moveDelta = Vector3.zero;

	private bool restrictHeadMovement;

	private bool hasTailSwept;

	private bool flashing;

	private bool wingAttackLeft;

	private Transform useTransform;

	private Vector3 targetRotation = Vector3.zero;

	private Quaternion targetRotationQ = Quaternion.identity;

	private bool startRotating;

	private bool tailTriggered;

	private bool forceSlam;

	private bool usedWingSlam;

	private float forceAmount;

	private bool falling;

	private void Awake()
	{
		// Saved health is unsigned, so zero or anything above 1,000,000 is reset to the full
		// 1,000,000 before Start copies it.
		DragonController.inst = this;
		Debug.Log("Starting dragon encounter. Health is: " + UserManager.master.dragon.health);
		if (UserManager.master.dragon.health <= 0u || UserManager.master.dragon.health > 1000000u)
		{
			UserManager.master.dragon.health = 1000000u;
			Debug.Log("Resetting dragon health. New total: " + UserManager.master.dragon.health);
		}
		// Kept hidden until DeathProcess raises it.
		this.exitDoorObject.SetActive(false);
	}

	private void Start()
	{
		GameObject cameraTargetObject = new GameObject("DragonCameraTarget");
		this.cameraTarget = cameraTargetObject.transform;
		this._animator = base.GetComponent<Animator>();
		this._transform = base.transform;
		// Radii are captured here before the first Update starts scaling them.
		this.tailBaseSizes = new float[this.tailColliders.Length];
		for (int i = 0; i < this.tailColliders.Length; i++)
		{
			this.tailBaseSizes[i] = this.tailColliders[i].radius;
		}
		// Writes the field directly, bypassing the Health setter, so loading never calls
		// KillDragon; Awake has already ensured the value is positive.
		this.health = (float)UserManager.master.dragon.health;
		// Colour that flashes fade back to and StopFlash restores.
		this.startSkinColor = this._skinRenderer.material.color;
	}

	/// <summary>
	/// The Lerp factors use Time.deltaTime, which Unity reports as the fixed step inside
	/// FixedUpdate. Per-step movement is clamped to 0.1 on x and z, so at distance 15 with
	/// leadAmount 150 the predicted point runs at most 15 units ahead on each axis. A 0.05 step at
	/// distance 15 with lead 5 gives 0.25 units.
	/// </summary>
	private void FixedUpdate()
	{
		if (this.target != null)
		{
			this.distanceToTarget = Vector3.Distance(this._transform.position, this.target.position);
			this.moveDelta = this.target.position - this.oldTargetPos;
			this.moveDelta.x = Mathf.Clamp(this.moveDelta.x, -0.1f, 0.1f);
			this.moveDelta.z = Mathf.Clamp(this.moveDelta.z, -0.1f, 0.1f);
			this.targetLeadPos = Vector3.Lerp(this.targetLeadPos, this.target.position + this.moveDelta * (this.distanceToTarget / 15f * this.leadAmount), Time.deltaTime * 3f);
			// Flattened so every angle and distance built from it lies on the ground plane.
			this.targetLeadPos.y = 0f;
			this.oldTargetPos = this.target.position;
			this.flattenedDragonPos = new Vector3(this._transform.position.x, 0f, this._transform.position.z);
			// Second smoothing stage on top of targetLeadPos, so aim changes lag further behind
			// sudden player moves.
			this.flattenedTargetPos = Vector3.Lerp(this.flattenedTargetPos, this.targetLeadPos, Time.deltaTime * 5f);
			this.flattenedTargetPos.y = 0f;
			this.flattenedDistanceToTarget = Vector3.Distance(this.flattenedDragonPos, this.flattenedTargetPos);
		}
	}

	private void Update()
	{
		// After death the camera still frames dragon and player, and fire is forced off every
		// frame.
		if (this.dead)
		{
			if (this.cameraTarget != null && this._transform != null && this.target != null)
			{
				this.cameraTarget.position = (this._transform.position + this.target.position + this.target.position) / 3f + Vector3.up * ((this._transform.position.y - 1.5f) * 0.5f);
			}
			this.ToggleFire(false, false);
			return;
		}
		// With no target the dragon stops flying and sinks to y 1.5 at 2 units per second.
		if (this.target == null)
		{
			if (this._transform.position.y > 1.95f)
			{
				this._animator.SetBool(this.Flying, false);
				this.ToggleFire(false, false);
				this.fireBreathExand.Stop();
			}
			// The exact comparison works because MoveTowards returns the destination itself once
			// it is within one step.
			if (this._transform.position.y != 1.5f)
			{
				this._transform.position = Vector3.MoveTowards(this._transform.position, Vector3.up * 1.5f, Time.deltaTime * 2f);
			}
			else
			{
				this._animator.SetFloat(this.YHeight, this._transform.position.y);
				this._animator.SetBool(this.BreatheFireLong, false);
			}
			return;
		}
		// Dropping the target sends the next frames into the landing branch above.
		if (this.targetController != null && this.targetController.isDead)
		{
			this.target = null;
			this.targetController = null;
			return;
		}
		this.timeSurvived += (ObscuredFloat)Time.deltaTime;
		// Zoom scales with distance: -6 at 15 units, -3 at 7.5.
		CameraManager.inst.SetZoom(-6f * (this.distanceToTarget / 15f), 0);
		// The flattened dragon-minus-target vector is compared with the back axis, so a target in
		// front yields 0 and one directly behind yields 180.
		this.angleToTarget = Vector3.Angle(this.flattenedDragonPos - this.flattenedTargetPos, (!this.forwardAttack) ? base.transform.forward : (-this._transform.forward));
		this.right = Vector3.Angle(this.flattenedDragonPos - this.flattenedTargetPos, (!this.forwardAttack) ? this._transform.right : (-this._transform.right));
		this.left = Vector3.Angle(this.flattenedDragonPos - this.flattenedTargetPos, (!this.forwardAttack) ? (-this._transform.right) : this._transform.right);
		// A player more than half a unit above the dragon's origin and within 2 units counts as
		// standing on it.
		if (this._transform.position.y + 0.5f < this.targetController._transform.position.y && this.distanceToTarget < 2f && this.thisLifeDuration > 2f)
		{
			Debug.Log("Character is on top of dragon!");
			this.SwitchState(DragonController.State.DangerClose);
		}
		// Averages the dragon once and the player twice, then lifts by half the dragon's height
		// above 1.5; at dragon y 5 that adds 1.75 up.
		this.cameraTarget.position = (this._transform.position + this.target.position + this.target.position) / 3f + Vector3.up * ((this._transform.position.y - 1.5f) * 0.5f);
		this.currentAnimation = this._animator.GetCurrentAnimatorStateInfo(0).nameHash;
		// A stealthed player leaves an idle dragon fully passive: no head aim, tail scaling or
		// state logic.
		if (this.targetController != null && this.targetController.isStealthed && this.currentAnimation == this.Idle)
		{
			return;
		}
		// Tilts the head toward whichever side axis the target is closer to; LateUpdate clamps the
		// angle to 60 degrees.
		if (this.left < this.right)
		{
			this.headEuler.z = this.angleToTarget;
		}
		else
		{
			this.headEuler.z = -this.angleToTarget;
		}
		this._animator.SetFloat(this.YHeight, this._transform.position.y);
		this._animator.SetBool(this.UseTailSwipe, this.useTailSwipe);
		// An animation curve drives tail collider growth, clamped so the radius stays between 1x
		// and 2x the base size.
		float tailScale = Mathf.Clamp(this._animator.GetFloat(this.TailColliderSize), 1f, 2f);
		for (int i = 0; i < this.tailColliders.Length; i++)
		{
			this.tailColliders[i].radius = this.tailBaseSizes[i] * tailScale;
		}
		if (this.thisLifeDuration < 0.5f)
		{
			return;
		}
		switch (this.state)
		{
		case DragonController.State.AttackingClose:
			this.State_AttackingClose();
			break;
		case DragonController.State.AttackingLong:
			this.State_AttackingLong();
			break;
		case DragonController.State.DangerClose:
			this.State_DangerClose();
			break;
		case DragonController.State.Moving:
			this.State_Moving();
			break;
		}
	}

	/// <summary>
	/// Runs after animation so the aimer bones override the animated pose. Vector3.Lerp clamps t to
	/// 1, so with the default aimerLerpSpeed of 5 the angles are applied at once.
	/// </summary>
	private void LateUpdate()
	{
		if (GM.isQuitting || this.dead)
		{
			return;
		}
		if (!this.restrictHeadMovement)
		{
			this.headEuler.z = Mathf.Clamp(this.headEuler.z, -60f, 60f);
			this.neckAimer.localEulerAngles = Vector3.Lerp(this.neckAimer.localEulerAngles, this.neckEuler, this.aimerLerpSpeed);
			this.headAimer.localEulerAngles = Vector3.Lerp(this.headAimer.localEulerAngles, this.headEuler, this.aimerLerpSpeed);
		}
		else
		{
			this.neckAimer.localEulerAngles = Vector3.Lerp(this.neckAimer.localEulerAngles, Vector3.zero, this.aimerLerpSpeed);
			this.headAimer.localEulerAngles = Vector3.Lerp(this.headAimer.localEulerAngles, Vector3.zero, this.aimerLerpSpeed);
		}
		// Keeps the breath emitters on the head and the slam particle on its target each frame.
		this.fireMover.position = this.headAimer.position;
		this.fireMover.rotation = this.headAimer.rotation;
		this.groundSlamParticle.transform.position = this.tailSlamTarget.position;
		this.groundSlamParticle.transform.rotation = this.tailSlamTarget.rotation;
	}

	/// <summary>
	/// Animation event: 1 starts the breath and any other value stops it.
	/// </summary>
	private void ToggleBreatheFire(int state)
	{
		if (state == 1)
		{
			Debug.LogWarning(string.Format("Attacked fire breath! State: {0} Distance: {1} Angle: {2}", state, this.distanceToTarget, this.angleToTarget));
			this.ToggleFire(true, false);
		}
		else
		{
			this.ToggleFire(false, false);
		}
	}

	private void ToggleTailDamage(int tailState)
	{
		if (tailState == 0)
		{
			this.attackingTail = false;
		}
		else
		{
			this.attackingTail = true;
		}
	}

	/// <summary>
	/// Aims at the predicted lead point at 15 units per second with a slight upward bias. Damage is
	/// 50 to 74 because the integer Random.Range excludes its maximum, and the projectile is
	/// destroyed after 3 s.
	/// </summary>
	private void LaunchFireball()
	{
		Projectile projectile = UnityEngine.Object.Instantiate(this.fireballPrefab, this.projectileOriginPoint.position, Quaternion.identity) as Projectile;
		projectile._rigidbody.velocity = (this.targetLeadPos - this.projectileOriginPoint.position).normalized * 15f + Vector3.up * 0.1f;
		projectile.damage = UnityEngine.Random.Range(50, 75);
		UnityEngine.Object.Destroy(projectile.gameObject, 3f);
		SoundManager.inst.PlayDragonSFXat(DragonSFX.Fireball, this.projectileOriginPoint.position);
	}

	/// <summary>
	/// Animation event closing a tail swipe: it chains straight into the tail slam and marks
	/// hasTailSwept, so the next close-range decision treats the target as in front.
	/// </summary>
	private void UpdateTailSwipeCount()
	{
		this.hasTailSwept = true;
		this.useTailSwipe = false;
		if (!this.dead)
		{
			this._animator.CrossFade(this.TailSlamState, 0.2f);
		}
	}

	/// <summary>
	/// A sphere cast of radius 0.5 runs forward from tailSlamCastPoint. Any hit on the mask damages
	/// the current target by 75% of the dragon's startHealth, which is 75,000 with the default.
	/// </summary>
	private void OnTailSlam()
	{
		CameraManager.inst.ShakeCameraDragon(0, 0f);
		if (this.groundSlamParticle != null)
		{
			ParticleSystem particleSystem = UnityEngine.Object.Instantiate(this.groundSlamParticle, this.tailSlamTarget.position, this.tailSlamTarget.rotation) as ParticleSystem;
			particleSystem.Play();
		}
		RaycastHit raycastHit;
		if (Physics.SphereCast(this.tailSlamCastPoint.position, 0.5f, this.tailSlamCastPoint.forward, out raycastHit, this.tailSlamCastLength, this.tailSlamDamageMask) && this.targetController != null)
		{
			this.targetController.DamageCharacter(this.startHealth * 0.75f, null, 0, true, true, true);
		}
		SoundManager.inst.PlayDragonSFXat(DragonSFX.Stomp, this._transform.position);
	}

	private void TryChangeDirection()
	{
	}

	public void FlashUnit()
	{
		base.StartCoroutine(this.FlashUnitNow());
	}

	/// <summary>
	/// Guarded by flashing so overlapping hits do not stack coroutines: the skin goes white for 0.1
	/// s, then tweens back to startSkinColor over 0.2 s.
	/// </summary>
	private IEnumerator FlashUnitNow()
	{
		if (this.flashing)
		{
			yield break;
		}
		this.flashing = true;
		if (this._skinRenderer != null && this._skinRenderer.enabled)
		{
			for (int i = 0; i < this._skinRenderer.materials.Length; i++)
			{
				if (this._skinRenderer.materials[i].HasProperty("_Color"))
				{
					this._skinRenderer.materials[i].SetColor("_Color", Color.white);
				}
			}
			yield return new WaitForSeconds(0.1f);
			for (int i = 0; i < this._skinRenderer.materials.Length; i++)
			{
				if (this._skinRenderer.materials[i].HasProperty("_Color"))
				{
					this._skinRenderer.materials[i].colorTo(0.2f, this.startSkinColor, "_Color");
				}
			}
		}
		this.flashing = false;
		yield break;
	}

	/// <summary>
	/// Instant restore, used on death after StopAllCoroutines may have cut a flash short.
	/// </summary>
	private void StopFlash()
	{
		for (int i = 0; i < this._skinRenderer.materials.Length; i++)
		{
			if (this._skinRenderer.materials[i].HasProperty("_Color"))
			{
				this._skinRenderer.materials[i].color = this.startSkinColor;
			}
		}
	}

	/// <summary>
	/// Impulse pushes the target away on the ground plane, scaled by (15 - distance) and
	/// forceAmount; at distance 5 with forceAmount 1 the impulse is 10.
	/// </summary>
	private void PushCharacter()
	{
		if (this.target != null)
		{
			this.target.GetComponent<Rigidbody>().AddForce((this.flattenedTargetPos - this.flattenedDragonPos).normalized * (15f - this.distanceToTarget) * this.forceAmount, ForceMode.Impulse);
		}
		SoundManager.inst.PlayDragonClipAt(this.flapClips[UnityEngine.Random.Range(0, this.flapClips.Length)], this._transform.position);
	}

	/// <summary>
	/// Animation event that lets State_Moving begin rotating; until it fires, that state does
	/// nothing.
	/// </summary>
	private void StartRotation()
	{
		this.startRotating = true;
	}

	private void ToggleHeadRestriction(int toggle)
	{
		this.restrictHeadMovement = (toggle == 1);
	}

	/// <summary>
	/// Knockback runs from the dragon, raised to the player's height so the push stays horizontal,
	/// toward the player with strength 7.5.
	/// </summary>
	private void TriggerWindGust()
	{
		if (this.targetController != null)
		{
			this.targetController.KnockbackCharacter((this.targetController._transform.position - this._transform.position.FlattenY(this.targetController._transform.position.y)).normalized, 7.5f);
			SoundManager.inst.PlayDragonClipAt(this.flapClips[UnityEngine.Random.Range(0, this.flapClips.Length)], this._transform.position);
		}
	}

	private void ToggleLeftWingColliders(int state)
	{
	}

	private void ToggleRightWingColliders(int state)
	{
	}

	/// <summary>
	/// The foot name picks the impact point, and an unmatched name falls back to the dragon's
	/// position. Damage falls off linearly with distance. With range 5 and distance 2, falloff is
	/// 0.6, so damage is 18% of the player's startHealth and knockback is 1.2.
	/// </summary>
	private void TriggerStomp(string foot)
	{
		Vector3 position = this._transform.position;
		if (foot == "Left")
		{
			position = this.leftFootPoint.position;
		}
		else if (foot == "Right")
		{
			position = this.rightFootPoint.position;
		}
		else if (foot == "BackLeft")
		{
			position = this.backLeftFootPoint.position;
		}
		else if (foot == "BackRight")
		{
			position = this.backRightFootPoint.position;
		}
		if (this.targetController != null)
		{
			float distance = Vector3.Distance(position, this.targetController._transform.position);
			float falloff = 1f - distance / this.footSlamSplashRange;
			if (distance < this.footSlamSplashRange)
			{
				this.targetController.DamageCharacter((float)this.targetController.startHealth * 0.3f * falloff, null, 0, true, true, true);
				if (this.targetController != null)
				{
					this.targetController.KnockbackCharacter(this.targetController._transform.position - this._transform.position, 2f * falloff);
				}
			}
			// Shake, vibration and sound play on every stomp while a target exists, whether or not
			// it was in range.
			CameraManager.inst.ShakeCamera(0, 0f, 0.4f, 0.3f);
			if (GM.theCharacter.inputMode == InputMode.Controller && UserManager.master.s.useVibration)
			{
				IC.inst.VibrateController(GM.theCharacter.controllerID, 0.3f * falloff, 0.3f, GM.theCharacter._user);
			}
			SoundManager.inst.PlayDragonSFXat(DragonSFX.Stomp, position);
		}
	}

	private void Death_OnHitGround()
	{
		this.TriggerCameraShake(0.8f);
	}

	private void TriggerCameraShake(float duration)
	{
		CameraManager.inst.ShakeCamera(0, 0f, 0.4f, duration);
		if (GM.theCharacter.inputMode == InputMode.Controller && UserManager.master.s.useVibration)
		{
			IC.inst.VibrateController(GM.theCharacter.controllerID, 0.3f, duration, GM.theCharacter._user);
		}
		if (this.attackType == DragonAttackType.ShortFireball)
		{
			SoundManager.inst.PlayDragonSFXat(DragonSFX.Stomp, this._transform.position);
		}
	}

	/// <summary>
	/// Animation event argument: 1 selects the left wing, and anything else the right, for
	/// OnWingBashEnd.
	/// </summary>
	private void SetWingDirection(int dir)
	{
		this.wingAttackLeft = (dir == 1);
	}

	/// <summary>
	/// Animation event whose int must match a DragonAttackType value. After the sixth attack, the
	/// first is dequeued so only five remain.
	/// </summary>
	private void SetLastAttack(int type)
	{
		this.attackType = (DragonAttackType)type;
		this.attackHistory.Enqueue(this.attackType);
		if (this.attackHistory.Count > 5)
		{
			this.attackHistory.Dequeue();
		}
		if (this.attackType == DragonAttackType.ShortFireball)
		{
			SoundManager.inst.PlayDragonSFXat(DragonSFX.Taunt2, this._transform.position);
		}
		else if (this.attackType == DragonAttackType.TailWhip)
		{
			SoundManager.inst.PlayDragonSFXat(DragonSFX.Swoosh1, this._transform.position);
		}
		else if (this.attackType == DragonAttackType.ShortAimedBreath)
		{
			SoundManager.inst.PlayDragonSFXat(DragonSFX.Swoosh2, this._transform.position);
		}
	}

	private void OnWingGustStart()
	{
		SoundManager.inst.PlayDragonSFXat(DragonSFX.Flap, this._transform.position);
	}

	private void OnWingGustEnd()
	{
	}

	private void OnWingBashStart()
	{
		SoundManager.inst.PlayDragonSFXat(DragonSFX.Taunt1, this._transform.position);
	}

	/// <summary>
	/// Casts a capsule 1 unit tall with radius 0.75 from the chosen wing origin along its right
	/// axis for 7 units; a hit deals 25% of startHealth (25,000 by default).
	/// </summary>
	private void OnWingBashEnd()
	{
		this.useTransform = ((!this.wingAttackLeft) ? this.rightCapsuleOrigin : this.leftCapsuleOrigin);
		if (Physics.CapsuleCast(this.useTransform.position + this.useTransform.up * 0.5f, this.useTransform.position + -this.useTransform.up * 0.5f, 0.75f, this.useTransform.right, 7f, this.tailSlamDamageMask))
		{
			this.targetController.DamageCharacter(this.startHealth * 0.25f, null, 0, true, true, true);
		}
	}

	private void OnFlyEnd()
	{
		SoundManager.inst.PlayDragonClipAt(this.landClip, this._transform.position);
	}

	private void ToggleDeathCollision()
	{
		this.deathCollider.enabled = true;
	}

	private void StartDroppingLoot()
	{
		this.startDropppingLoot = true;
	}

	/// <summary>
	/// Both idle poses count, so states can act whether the dragon faces forward or has turned its
	/// back.
	/// </summary>
	private bool IsIdle()
	{
		return this.currentAnimation == this.Idle || this.currentAnimation == this.BackIdle;
	}

	/// <summary>
	/// Returns 1 during a left tail swipe, -1 during a right one and 0 otherwise, based on the hash
	/// sampled in Update.
	/// </summary>
	public int CheckTail()
	{
		if (this.currentAnimation == this.TailSwipeLeftState)
		{
			return 1;
		}
		if (this.currentAnimation == this.TailSwipeRightState)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Ignored until a target is engaged and after death. The damage goes through the Health
	/// setter, so this call can trigger KillDragon. Blood is placed at the collider bounds point
	/// nearest the attacker, at the dragon's height, and the popup shows the amount truncated to an
	/// integer.
	/// </summary>
	public void DamageUnit(float amount, CharController by)
	{
		if (this.targetController == null)
		{
			return;
		}
		if (this.dead)
		{
			Debug.LogWarning("Drop loot here?");
			return;
		}
		this.FlashUnit();
		this.damageDealt += (ObscuredFloat)amount;
		this.hitsTakenThisState++;
		this.Health -= amount;
		Blood blood = PoolManager.inst.GetBlood(0);
		if (blood != null)
		{
			Vector3 position = this._collider.ClosestPointOnBounds(by._transform.position);
			position.y = this._transform.position.y;
			blood.Play(0, position);
		}
		EnemyManager.inst.NumberPopup(((int)amount).ToString(), Color.white, this.numberPopUpPos.position, 1f, 1f);
	}

	/// <summary>
	/// dead is set first so Update and LateUpdate stop driving states. StopAllCoroutines cancels
	/// running flash and fire coroutines. OnPlayerKilled is reused to reset Animator parameters and
	/// fire, and because dead is already true it keeps the target.
	/// </summary>
	public void KillDragon()
	{
		this.dead = true;
		base.StopAllCoroutines();
		this.OnPlayerKilled(GM.theCharacter.controller);
		CameraManager.inst.SetZoom(-8f, 0);
		this._animator.CrossFade(this.Death, 0.3f);
		SoundManager.inst.PlayDragonClipAt(this.deathClip, this._transform.position);
		this.StopFlash();
		UserManager.master.dragon.AddDragonKill();
		// The achievement is granted only the first time.
		if (!UserManager.master.Awarded("DGNSLAYER"))
		{
			UserManager.master.Award("DGNSLAYER", -1f);
		}
		for (int i = 0; i < this.fireBreath.Length; i++)
		{
			this.fireBreath[i].Stop();
		}
		base.StartCoroutine(this.DeathProcess());
	}

	public void PlayDragonRoar()
	{
		SoundManager.inst.PlayDragonClipAt(this.roarClips[UnityEngine.Random.Range(0, this.roarClips.Length)], this._transform.position);
	}

	/// <summary>
	/// Waits on the animation-driven loot flag, then drops 25 items 0.3 s apart (7.5 s in total).
	/// After that it lifts inventory limits, returns the camera to the player, and one frame later
	/// raises the exit door from y -4 to y 1 over 3 s.
	/// </summary>
	private IEnumerator DeathProcess()
	{
		this.ToggleFire(false, false);
		while (!this.startDropppingLoot)
		{
			yield return null;
		}
		int lootToDrop = 25;
		for (int i = 0; i < lootToDrop; i++)
		{
			Item it = Item.GetNewItem(GM.theCharacter, 2, new Rarity[]
			{
				Rarity.Extraordinary,
				Rarity.Legendary
			});
			ItemPickup ip = it.CreateWorldItemPickup(this.lootDropPoint.position, false);
			ip._rigidbody.AddExplosionForce(40f, this._transform.position, 64f);
			yield return new WaitForSeconds(0.3f);
		}
		this.targetController.allowInventoryOverflow = true;
		UIPlayerInfo.inst(this.targetController.rpgCharacter.cameraID).AddInfo("INVENTORY SIZE LIMITS DISABLED! PICK UP EVERYTHING!");
		CameraManager.inst.SetZoom(-2.5f, 0);
		CameraManager.inst.targetTransform[0] = this.target;
		yield return null;
		this.exitDoorObject.transform.position = -this._transform.right * 5f;
		this.exitDoorObject.transform.position = new Vector3(this.exitDoorObject.transform.position.x, -4f, this.exitDoorObject.transform.position.z);
		// Looks at the dragon at the door's own buried height, so the door's facing stays level.
		this.exitDoorObject.transform.LookAt(new Vector3(this._transform.position.x, -4f, this._transform.position.z));
		this.exitDoorObject.SetActive(true);
		this.exitDoorObject.transform.positionTo(3f, new Vector3(this.exitDoorObject.transform.position.x, 1f, this.exitDoorObject.transform.position.z), false);
		yield break;
	}

	/// <summary>
	/// Works out the launch speed from the range equation v = sqrt(R·g / sin 2θ), using gravity
	/// scaled by 0.95 and a range adjusted for height difference. For range 10 at 45° on level
	/// ground, g is 9.32 and the speed is about 9.65 along a direction with equal horizontal and
	/// vertical parts. A negative value under the root gives NaN, and then a scaled raw aim vector
	/// is returned.
	/// </summary>
	private Vector3 BallisticVelClassic(Vector3 target, float angle, float posYoffset)
	{
		Vector3 aimVector = target - this._transform.position;
		float heightDiff = aimVector.y;
		aimVector.y = 0f;
		float range = aimVector.magnitude;
		float angleRad = angle * Mathf.Deg2Rad;
		aimVector.y = range * Mathf.Tan(angleRad) + posYoffset;
		range += heightDiff / Mathf.Tan(angleRad);
		float launchSpeed = Mathf.Sqrt(range * (Physics.gravity.magnitude * 0.95f) / Mathf.Sin(2f * angleRad));
		if (float.IsNaN(launchSpeed))
		{
			return aimVector * 0.35f;
		}
		return launchSpeed * aimVector.normalized;
	}

	/// <summary>
	/// Turning on plays every breath system and needs fireBreath to have at least one entry for the
	/// sound position. Turning off stops them with a delay between each. The light ramps either
	/// way.
	/// </summary>
	public void ToggleFire(bool state, bool extendSmoke = false)
	{
		if (state)
		{
			for (int i = 0; i < this.fireBreath.Length; i++)
			{
				this.fireBreath[i].Play();
			}
			if (this.attackType == DragonAttackType.LongFireBreath)
			{
				SoundManager.inst.PlayDragonSFXat(DragonSFX.BreathFire1, this.fireBreath[0].transform.position);
			}
			else
			{
				SoundManager.inst.PlayDragonSFXat(DragonSFX.BreathFire2, this.fireBreath[0].transform.position);
			}
		}
		else
		{
			base.StartCoroutine(this.ToggleFireNow(extendSmoke));
		}
		base.StartCoroutine(this.RampFireLight(state));
	}

	/// <summary>
	/// Stops the systems one at a time, 0.1 s apart, or 0.4 s when extendSmoke asks for a longer
	/// trail.
	/// </summary>
	private IEnumerator ToggleFireNow(bool extendSmoke)
	{
		for (int i = 0; i < this.fireBreath.Length; i++)
		{
			this.fireBreath[i].Stop();
			yield return new WaitForSeconds((!extendSmoke) ? 0.1f : 0.4f);
		}
		yield break;
	}

	/// <summary>
	/// Intensity changes by 5 per second, so the light reaches 2 in about 0.4 s.
	/// </summary>
	private IEnumerator RampFireLight(bool state)
	{
		if (state)
		{
			this.fireLight.enabled = true;
			while (this.fireLight.intensity < 2f)
			{
				this.fireLight.intensity += Time.deltaTime * 5f;
				yield return null;
			}
		}
		else
		{
			while (this.fireLight.intensity > 0f)
			{
				this.fireLight.intensity -= Time.deltaTime * 5f;
				yield return null;
			}
			this.fireLight.enabled = false;
		}
		yield break;
	}

	/// <summary>
	/// The first Player contact while no target is set starts the fight. Seeding flattenedTargetPos
	/// and oldTargetPos keeps the first lead prediction from jumping from a stale position. Weapon
	/// contacts call TriggerDragonDamage on the weapon's root character.
	/// </summary>
	public void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.CompareTag("Player") && this.target == null && !this.dead)
		{
			this.target = other.transform;
			this.targetController = this.target.GetComponent<CharController>();
			this.flattenedTargetPos = new Vector3(this.target.position.x, 0f, this.target.position.z);
			this.oldTargetPos = this.target.position;
			CameraManager.inst.SetZoom(-6f, 0);
			CameraManager.inst.targetTransform[0] = this.cameraTarget;
			UIDragonDisplay.inst.Toggle(true);
			this.SwitchState(DragonController.State.AttackingLong);
			MusicManager.inst.SwitchIntensity(2, 0);
			this.thisLifeStartTime = Time.time;
			this.PlayDragonRoar();
		}
		else if (other.gameObject.CompareTag("PlayerWeapon") && !this.dead)
		{
			CharController hitCharacter = other.transform.root.GetComponent<CharController>();
			if (hitCharacter != null)
			{
				hitCharacter.TriggerDragonDamage(1f);
			}
		}
	}

	/// <summary>
	/// Counts the death and, unless the dragon itself died, releases the target and camera. It
	/// resets the Animator parameters, fire and history, and sets the state directly, bypassing
	/// SwitchState's idle check, so the next engagement starts at long range.
	/// </summary>
	public void OnPlayerKilled(CharController player)
	{
		this.deaths++;
		if (!this.dead)
		{
			this.target = null;
			this.targetController = null;
			CameraManager.inst.SetZoom(0f, 0);
			CameraManager.inst.targetTransform[0] = player.transform;
			this.PlayDragonRoar();
		}
		this._animator.SetBool(this.Flying, false);
		this._animator.SetInteger(this.MoveDirection, 0);
		this._animator.SetInteger(this.ShuffleDirection, 0);
		this._animator.SetBool(this.DangerIdle, false);
		this.attackHistory.Clear();
		this.dangerCloseTime = 0f;
		this.ToggleFire(false, false);
		this.fireLight.enabled = false;
		this.fireBreathExand.Stop();
		this.state = DragonController.State.AttackingLong;
	}

	/// <summary>
	/// Tweens the dragon back to a yaw of 180 over 1 s and hides the death panel.
	/// </summary>
	public void Reset()
	{
		Go.to(this._transform, 1f, new GoTweenConfig().localRotation(new Vector3(0f, 180f, 0f), false));
		UIPanelPlayerDeath.inst.Toggle(false, 0);
	}

	/// <summary>
	/// Rate-limited by particleDamageTick. Only the locally owned character is damaged: directly by
	/// the level-scaled amount, or through a projectile it owns by a flat 0.8.
	/// </summary>
	public void OnParticleCollision(GameObject other)
	{
		if (this.particleDamageTick < Time.time)
		{
			CharController hitCharacter = other.transform.root.GetComponent<CharController>();
			if (hitCharacter != null && hitCharacter._pview.isMine)
			{
				hitCharacter.TriggerDragonDamage(0.8f * this.levelBalancedParticleMultiplier);
				this.particleDamageTick = Time.time + this.minParticleDamageFrequency;
			}
			else
			{
				Projectile hitProjectile = other.transform.root.GetComponent<Projectile>();
				if (hitProjectile != null && hitProjectile.characterOwner != null)
				{
					if (hitProjectile.characterOwner._pview.isMine)
					{
						hitProjectile.characterOwner.TriggerDragonDamage(0.8f);
						this.particleDamageTick = Time.time + this.minParticleDamageFrequency;
					}
				}
			}
		}
	}

	/// <summary>
	/// Caches the result as well as returning it, so later particle hits use the latest evaluated
	/// level.
	/// </summary>
	public float GetParticleDamageMultiplier(Character c)
	{
		this.levelBalancedParticleMultiplier = this.particleDamageMultiplier.Evaluate((float)c.level);
		return this.levelBalancedParticleMultiplier;
	}

	/// <summary>
	/// Once StartRotation has fired, turns at moveSpeed degrees per second (50 by default) toward
	/// targetRotationQ. When the yaw matches and the Animator is idle, it picks close (under 8
	/// units) or long range.
	/// </summary>
	private void State_Moving()
	{
		if (!this.startRotating)
		{
			return;
		}
		if (!Mathf.Approximately(this._transform.eulerAngles.y, this.targetRotation.y))
		{
			this._transform.rotation = Quaternion.RotateTowards(this._transform.rotation, this.targetRotationQ, Time.deltaTime * this.moveSpeed);
		}
		else if (this.IsIdle() && !this._animator.IsInTransition(0))
		{
			this._animator.SetInteger(this.ShuffleDirection, 0);
			if (this.distanceToTarget < 8f)
			{
				this.SwitchState(DragonController.State.AttackingClose);
			}
			else
			{
				this.SwitchState(DragonController.State.AttackingLong);
			}
			// Reached only under the same idle check SwitchState uses, so the switch above has
			// taken effect before rotation is disarmed.
			this.startRotating = false;
		}
	}

	/// <summary>
	/// Branches in priority order: an off-angle target (or forceSlam) leads to a side attack or a
	/// turn, then too far away switches to long range, then more than 5 hits switches to
	/// DangerClose, and otherwise a timed frontal attack may start.
	/// </summary>
	private void State_AttackingClose()
	{
		if (this.dead)
		{
			return;
		}
		if ((this.angleToTarget > 35f && this.currentAnimation == this.Idle) || this.forceSlam)
		{
			this._animator.SetInteger(this.ShuffleDirection, 0);
			this.rotationDirection = 0;
			this.pointer.LookAt(this.flattenedTargetPos);
			if ((this.IsIdle() && !this._animator.IsInTransition(0)) || this.forceSlam)
			{
				Vector3 dragonForward = this._transform.TransformDirection(Vector3.forward);
				Vector3 toTarget = this.flattenedTargetPos - this._transform.position;
				// True only when the target lies more than one unit ahead along the dragon's
				// forward axis.
				bool targetInFront = Vector3.Dot(dragonForward, toTarget) > 1f;
				if (this.hasTailSwept)
				{
					targetInFront = true;
					this.hasTailSwept = false;
				}
				Vector3 dragonRight = this._transform.TransformDirection(Vector3.right);
				toTarget = this.target.position - this._transform.position;
				float rightDot = Vector3.Dot(dragonRight, toTarget);
				// In front, the dragon turns toward the target's side; behind, the direction is
				// reversed because it will turn its back instead.
				bool turnLeft = (!targetInFront) ? (rightDot > 0f) : (rightDot < 0f);
				bool targetOnLeft = rightDot < 0f;
				// Extra degrees added to the turn only when the target is moving, to lead it: 45
				// in front, 25 behind.
				float overshootAngle = (float)((!targetInFront) ? 25 : 45);
				bool sideAttack = UnityEngine.Random.Range(0, 10) > 5;
				sideAttack = true;
				// usedWingSlam makes side attacks alternate with turns, and a target beyond 120
				// degrees always gets a turn.
				if (this.usedWingSlam)
				{
					sideAttack = false;
					this.usedWingSlam = false;
				}
				if (this.angleToTarget > 120f)
				{
					sideAttack = false;
				}
				if (sideAttack)
				{
					this.usedWingSlam = true;
					// Under 65 degrees the choice favours the stomp: Random.Range(0, 10) <= 5
					// covers six of ten values, a 60% chance, and the wing push otherwise.
					bool withinSideAngle = this.angleToTarget < 65f;
					if (targetOnLeft)
					{
						if (withinSideAngle)
						{
							this._animator.CrossFade((UnityEngine.Random.Range(0, 10) <= 5) ? this.StompLeft : this.WingPushFront_L, 0.2f);
						}
						else
						{
							this._animator.CrossFade(this.WingPush_L, 0.2f);
						}
					}
					else if (withinSideAngle)
					{
						this._animator.CrossFade((UnityEngine.Random.Range(0, 10) <= 5) ? this.StompRight : this.WingPushFront_R, 0.2f);
					}
					else
					{
						this._animator.CrossFade(this.WingPush_R, 0.2f);
					}
				}
				else
				{
					if (turnLeft)
					{
						if (this.targetController.moving)
						{
							this.pointer.Rotate(Vector3.up, -overshootAngle);
						}
						this._animator.CrossFade(this.Turn90_Left, 0.2f);
					}
					else
					{
						if (this.targetController.moving)
						{
							this.pointer.Rotate(Vector3.up, overshootAngle);
						}
						this._animator.CrossFade(this.Turn90_Right, 0.2f);
					}
					// Flips the pointer 180 degrees, so the turn brings the dragon's back and tail
					// toward a target behind it.
					if (!targetInFront)
					{
						this.pointer.LookAt(this.pointer.position - this.pointer.forward);
					}
					// Keeps only the yaw, stored both as euler and quaternion because State_Moving
					// checks the former and rotates toward the latter.
					this.targetRotation.y = this.pointer.eulerAngles.y;
					this.targetRotation.x = 0f;
					this.targetRotation.z = 0f;
					this.pointer.eulerAngles = this.targetRotation;
					this.targetRotationQ = this.pointer.rotation;
					if (!targetInFront)
					{
						// Values 51 to 99 pass, so about half the time a back stomp plays (single
						// or triple, again roughly even); otherwise a tail swipe is queued and the
						// dragon turns.
						if (UnityEngine.Random.Range(0, 100) > 50)
						{
							if (targetOnLeft)
							{
								this._animator.CrossFade((UnityEngine.Random.Range(0, 100) > 50) ? this.BackStompLeft : this.BackStompTriple, 0.2f);
							}
							else
							{
								this._animator.CrossFade((UnityEngine.Random.Range(0, 100) > 50) ? this.BackStompRight : this.BackStompTriple, 0.2f);
							}
						}
						else
						{
							this.useTailSwipe = true;
							this.SwitchState(DragonController.State.Moving);
						}
					}
					else
					{
						this.SwitchState(DragonController.State.Moving);
					}
				}
			}
		}
		else if (this.distanceToTarget > 8.5f)
		{
			this._animator.SetInteger(this.ShuffleDirection, 0);
			this.rotationDirection = 0;
			this.SwitchState(DragonController.State.AttackingLong);
		}
		else if (this.hitsTakenThisState > 5)
		{
			this._animator.SetInteger(this.ShuffleDirection, 0);
			this.rotationDirection = 0;
			this.SwitchState(DragonController.State.DangerClose);
		}
		else
		{
			// Shorter lead than at long range because close attacks land sooner.
			this.leadAmount = 45f;
			if (Time.time > this.fireAttackTick && this.angleToTarget < 35f)
			{
				this._animator.SetInteger(this.ShuffleDirection, 0);
				this.rotationDirection = 0;
				this.fireAttackTick = Time.time + this.fireAttackFrequency;
				DragonAttackType dragonAttackType = DragonAttackType.ShortAimedBreath;
				// Starts from a random index but advances before checking, so the random start
				// itself is checked last. It takes the first attack used fewer than twice in the
				// last five. If every candidate is exhausted, ShortAimedBreath is kept.
				int attackIndex = UnityEngine.Random.Range(0, this.closeRangeFrontalAttacks.Count);
				int tried = 0;
				while (tried < this.closeRangeFrontalAttacks.Count)
				{
					attackIndex++;
					if (attackIndex >= this.closeRangeFrontalAttacks.Count)
					{
						attackIndex = 0;
					}
					if (this.InstancesOfAttackInHistory(this.closeRangeFrontalAttacks[attackIndex]) < 2)
					{
						dragonAttackType = this.closeRangeFrontalAttacks[attackIndex];
						break;
					}
					tried++;
				}
				if (dragonAttackType == DragonAttackType.WingGust)
				{
					this._animator.CrossFade(this.WingGust, 0.2f);
				}
				else if (dragonAttackType == DragonAttackType.TripleStomp || this.distanceToTarget < 2.5f)
				{
					this._animator.CrossFade(this.TripleStomp, 0.2f);
				}
				else if (dragonAttackType == DragonAttackType.ShortFireball)
				{
					this._animator.CrossFade(this.JumpBack_Fire, 0.2f);
				}
				else if (dragonAttackType == DragonAttackType.ShortAimedBreath)
				{
					this._animator.SetTrigger(this.BreatheFire);
				}
				else if (dragonAttackType == DragonAttackType.ShortPanBreath)
				{
					this._animator.SetTrigger(this.BreatheFirePan);
				}
			}
		}
	}

	private int InstancesOfAttackInHistory(DragonAttackType type)
	{
		int instances = 0;
		foreach (DragonAttackType pastAttack in this.attackHistory)
		{
			if (pastAttack == type)
			{
				instances++;
			}
		}
		return instances;
	}

	/// <summary>
	/// Priority order: more than 35 degrees off, it turns through the Moving state; within 8 units,
	/// it switches to close range; otherwise a timed ranged attack may start.
	/// </summary>
	private void State_AttackingLong()
	{
		if (this.angleToTarget > 35f)
		{
			this._animator.SetInteger(this.ShuffleDirection, 0);
			this._animator.SetBool(this.BreatheFireLong, false);
			this.rotationDirection = 0;
			this.pointer.LookAt(this.flattenedTargetPos);
			this.targetRotation.y = this.pointer.eulerAngles.y;
			this.targetRotation.x = 0f;
			this.targetRotation.z = 0f;
			if (this.IsIdle() && !this._animator.IsInTransition(0))
			{
				Vector3 dragonRight = this._transform.TransformDirection(Vector3.right);
				Vector3 toTarget = this.target.position - this._transform.position;
				float rightDot = Vector3.Dot(dragonRight, toTarget);
				if (!this.dead)
				{
					if (rightDot < 0f)
					{
						this._animator.CrossFade(this.Turn90_Left, 0.2f);
					}
					else
					{
						this._animator.CrossFade(this.Turn90_Right, 0.2f);
					}
				}
				// Flattened positions keep the look rotation level.
				this.targetRotationQ = Quaternion.LookRotation(this.flattenedTargetPos - this.flattenedDragonPos);
				this.SwitchState(DragonController.State.Moving);
			}
		}
		else if (this.distanceToTarget < 8f)
		{
			this._animator.SetInteger(this.ShuffleDirection, 0);
			this.rotationDirection = 0;
			this._animator.SetBool(this.BreatheFireLong, false);
			this.SwitchState(DragonController.State.AttackingClose);
		}
		else
		{
			this.forwardAttack = true;
			// Ends a long breath in the last 0.3 s of the cooldown, so with the default 5 s
			// frequency it lasts at most about 4.7 s.
			if (Time.time < this.fireAttackTick && this.fireAttackTick - Time.time < 0.3f)
			{
				this._animator.SetBool(this.BreatheFireLong, false);
			}
			if (Time.time > this.fireAttackTick && this.angleToTarget < 50f)
			{
				if (!this.IsIdle())
				{
					return;
				}
				this._animator.SetInteger(this.ShuffleDirection, 0);
				this.rotationDirection = 0;
				// Random values 6 to 9 choose the fireball (40%), and the rest choose the long
				// breath (60%); each widens the lead to match its travel time.
				if (UnityEngine.Random.Range(0, 10) > 5)
				{
					this._animator.SetTrigger(this.BreatheFireball);
					this.leadAmount = 75f;
				}
				else
				{
					this._animator.SetBool(this.BreatheFireLong, true);
					this.leadAmount = 150f;
				}
				this.fireAttackTick = Time.time + this.fireAttackFrequency;
			}
		}
	}

	/// <summary>
	/// Three phases: landing when the target drifts over 10 units away or a landing is already
	/// under way, flying and breathing fire after 2 s, and idling while the timer counts up.
	/// </summary>
	private void State_DangerClose()
	{
		if (this.flattenedDistanceToTarget > 10f || this.falling)
		{
			this._animator.SetBool(this.DangerIdle, false);
			this.dangerCloseTime = 0f;
			// Latched so the landing finishes even if the target comes back within range; it
			// clears once the dragon is idle at y 1.5 and switches out.
			this.falling = true;
			if (this._transform.position.y > 1.5f)
			{
				this._animator.SetBool(this.Flying, false);
				this.ToggleFire(false, true);
				this.fireBreathExand.Stop();
			}
			if (this._transform.position.y != 1.5f)
			{
				this._transform.position = Vector3.MoveTowards(this._transform.position, Vector3.up * 1.5f, Time.deltaTime * 2f);
			}
			else if (this.IsIdle())
			{
				this.forceAmount = 0f;
				this.SwitchState(DragonController.State.AttackingClose);
				this.falling = false;
			}
		}
		else if (this.dangerCloseTime > 2f)
		{
			this._animator.SetBool(this.Flying, true);
			// Climbs to y 5 at 1 unit per second while forceAmount eases toward 1 for
			// PushCharacter.
			this._transform.position = Vector3.MoveTowards(this._transform.position, Vector3.up * 5f, Time.deltaTime);
			this.forceAmount = Mathf.Lerp(this.forceAmount, 1f, Time.deltaTime * 0.6f);
			if (!this.fireBreathExand.isPlaying)
			{
				this.ToggleFire(true, false);
				this.fireBreathExand.Play();
			}
			this.forwardAttack = true;
			// Spins at moveSpeed degrees per second toward whichever side the target is on until
			// it is within 10 degrees of facing it.
			if (this.angleToTarget > 10f)
			{
				this.attackType = DragonAttackType.TailWhip;
				if (this.left < this.right)
				{
					this._transform.Rotate(Vector3.up * Time.deltaTime * -this.moveSpeed);
					this.rotationDirection = 1;
				}
				else
				{
					this._transform.Rotate(Vector3.up * Time.deltaTime * this.moveSpeed);
					this.rotationDirection = -1;
				}
			}
		}
		else
		{
			this.dangerCloseTime += Time.deltaTime;
			this._animator.SetBool(this.DangerIdle, true);
		}
	}

	/// <summary>
	/// Requests made while not idle or in a transition are dropped; the state methods call this
	/// every frame, so they retry until it lands. A successful switch resets the hit counter, and
	/// entering DangerClose clears any pending landing.
	/// </summary>
	public void SwitchState(DragonController.State newState)
	{
		if (this.IsIdle() && !this._animator.IsInTransition(0))
		{
			if (newState == DragonController.State.DangerClose)
			{
				this.falling = false;
			}
			this.state = newState;
			this.hitsTakenThisState = 0;
		}
	}

	/// <summary>
	/// Takes one ticket, clamped to 0 through 9999, so starting with none only logs an error and
	/// leaves 0. The stats and secondary attack UI are shown only when the character has a valid
	/// camera ID.
	/// </summary>
	public void BeginDragonEncounter()
	{
		if (UserManager.master.s.dragonTickets == 0)
		{
			Debug.LogError("Player started dragon encounter with no tickets! This shouldn't happen!");
		}
		UserManager.master.s.dragonTickets = Mathf.Clamp(UserManager.master.s.dragonTickets - 1, 0, 9999);
		uTools.Log(string.Format("{0} is starting a dragon encounter. Deducted one dragon ticket, new total is: {1}", GM.theCharacter.name, UserManager.master.s.dragonTickets));
		if (GM.theCharacter.cameraID > -1)
		{
			UIPanelPlayerStatsDetails.statsPanels[GM.theCharacter.cameraID].ToggleDisplay(true);
			UISecondaryAttack.inst[GM.theCharacter.cameraID].Show(true, 0f, 1);
		}
	}
}
