/*
 * Runs one networked enemy unit in Unity, using Photon for its network object. Photon
 * instantiation data fills in the marker, level and summon settings, and SetupEnemy then derives
 * level, health, behaviour, weapons and looks. LateUpdate ticks effects and mutators every frame.
 * On the owning client it also runs a state machine whose transitions all go through
 * SwitchAIState, moving the unit along synchronous FeatherPath paths and checking for climbs after
 * each moving frame. Targets come from an aggression dictionary fed by the wake trigger and by
 * incoming damage. Damage, effects, animation and death are mirrored to other clients by RPCs, and
 * only the owner destroys the networked object after KillUnit.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class EnemyController : MonoBehaviour 
{
	/// <summary>
	/// UpdateLineOfSight lets a sight ray pass through a Tile-tagged object whose name contains
	/// this text; any other tile blocks sight.
	/// </summary>
	private const string stepCheckString = "Step"; 
	
	
	/// <summary>
	/// The bool fields tagged with InspectorNote are never read by this class; only their attribute
	/// labels matter.
	/// </summary>
	[InspectorNote("Enemy Controller")] public bool noteController = false;
	
	public PhotonView _pview;
	public Transform visualRoot;
	/// <summary>
	/// Read by the LateUpdate dispatch switch. SwitchAIState writes it with its side effects, while
	/// CurrentAIState and Network_UpdateEnemy write it directly without them.
	/// </summary>
	private EnemyStates state;
	public EnemyBehaviourData behaviourData;
	public CharController targetController;

	[InspectorNote("States")] public bool noteStates = false;
	public CharController lastAttacker;
	public bool targetInSight = false; // Is our current target in sight?
	/// <summary>
	/// True when the last sight ray hit nothing on lineOfSightMask. targetInSight instead forgives
	/// see-through props, open doors and step tiles. CombatPathfinding only hands over to steering
	/// on this stricter raw value.
	/// </summary>
	private bool targetInSightRaw = false;
	public float rangeFromTarget = 0f;
	public float nexTargetSwitch = 0f;
	public bool attacking = false;
	public bool highClimbing = false;
	public bool climbing = false;
	public bool running = false;
	public bool moved = false;
	public bool sprinting = false;
	public bool defending = false;
	public bool waiting = false;
	public bool onFire = false;
	public bool frozen = false;
	public bool electrocuted = false;
	public bool poisoned = false;
	private bool isDead = false;
	public bool hardy = false;
	public bool blockInput = false;
	public EnemyController summonedBy;
	public bool isSummoned = false;
	/// <summary>
	/// SwitchAIState resets this to zero, and LateUpdate adds to it only on frames where the unit
	/// may act. DamageUnit forces Attacking only once it exceeds 3 seconds.
	/// </summary>
	protected float timeInCurrentState;
	
	public enum ChargeState
	{
		None = 0,
		BuildingUp = 1,
		Charging = 2,
		Resetting = 3,
	}
	public CombatState combatState;
	
	/// <summary>
	/// Time.time after which the holding strafe in State_CombatSteering reverses. A timed flip sets
	/// it 5 to 15 s ahead; a flip forced by a wall or a missing floor sets it 5 to 10 s ahead.
	/// </summary>
	private float nextDirectionChange;
	public bool moveDirection = true; // True = right, False = left
	public float distCheck = 1f;
	/// <summary>
	/// When the target stands farther than this from currentTarget, the goal of the path being
	/// followed, State_CombatPathfinding asks for a new path.
	/// </summary>
	public float targetRepathDistance = 2f;
	/// <summary>
	/// Range split used by the idle-type states: beyond it they start pathfinding; between
	/// meleeAttackRange and it they start steering.
	/// </summary>
	public float rangeToUsePathfinding = 2f;
	/// <summary>
	/// Replaces rangeToUsePathfinding while combatState is Holding, unless ignoreHoldingPattern is
	/// set.
	/// </summary>
	public float pathfindingRangeWhileCombatHolding = 3f;
	/// <summary>
	/// Seconds added to Time.time to set nextPathTime after a combat path request.
	/// </summary>
	public float pathFrequency = 2f;
	
	private bool fastMoving = false;
	private float fastMoveTime = 0f;
	
	[InspectorNote("Movement")] public bool noteMovement = false;
	/// <summary>
	/// Speed used this frame: moveSpeed, times 2.5 while running, times 0.3 while attacking. For
	/// example, moveSpeed 2 while running and attacking gives 2 × 2.5 × 0.3 = 1.5 units per second,
	/// which goes to FollowPath and to steering.
	/// </summary>
	protected float moveMulti = 0f;
	/// <summary>
	/// World goal of the current path. Compared with the target's position to decide when to
	/// repath, and used by patrolling as the next waypoint.
	/// </summary>
	public Vector3 currentTarget = Vector3.zero;
	/// <summary>
	/// Index into path of the point being sought. pathLength caches path.Count at the moment a path
	/// is accepted, and the states compare pathIndex against it.
	/// </summary>
	public int pathIndex = 0;
	public float distMag = 0f;

	/// <summary>
	/// The path point currently walked toward. Its y is forced to the unit's own height, so arrival
	/// is judged on the horizontal plane only.
	/// </summary>
	private Vector3 seekPos = Vector3.zero;
	/// <summary>
	/// True only while a synchronous request runs inside WalkTo, WalkToRandom or GetFleePath, and
	/// cleared before they return. The states check it before asking for a path.
	/// </summary>
	protected bool fetchingPath = false;
	public List<Vector3> path = new List<Vector3>();
	public int pathLength = 0;

	public bool usingPathfinding = false;
	public float targetDistanceFromPathEnd;
	private Vector3 lastFramePos = Vector3.zero;
	private Vector3 frameMoveDelta = Vector3.zero;
	/// <summary>
	/// Consecutive WalkTo failures. Once above 2, FindPath gets true as its third argument. Any
	/// successful path request resets it to zero.
	/// </summary>
	private int failedPaths = 0;
	private float pathResetTime = 1f;
	protected float nextPathTime;
	public bool alwaysMoving = false;
	/// <summary>
	/// Path requests return early until this time. After a failure it becomes now + pathResetTime +
	/// up to half of pathResetTime; with the base value 1 that is a retry 1 to 1.5 s later.
	/// </summary>
	protected float nextPathFailTime = 0f;
	public float pushBlockTimer = 0f;
	/// <summary>
	/// While positive, steering skips its Translate and counts down, clamped to [0,1].
	/// Network_ApplyPhysicsForce sets it to 0.5 so a pushed owner is not walked straight back.
	/// </summary>
	public float moveBlockTimer = 0f;
	public bool smoothSteerRotation = false;
	public Teleporter currentTeleporter = null;
	/// <summary>
	/// Forward speed factor for steering, kept within [0.1,1]. On frames where the side rays run,
	/// it sinks by twice deltaTime if a diagonal ray hits a tile and recovers by deltaTime if not.
	/// </summary>
	protected float moveDampen = 1f;
	/// <summary>
	/// Seconds to linger before the next random wander or flee repath. Wandering refills it with 5
	/// to 15 s, fleeing with 1 to 3 s, and entering Fleeing zeroes it so the first repath is
	/// immediate.
	/// </summary>
	protected float waitTimer = 5f;
	/// <summary>
	/// Every path request returns early while this is false. DamageUnit sets it back to true.
	/// </summary>
	private bool canPathfind = true;
	/// <summary>
	/// -1, 0 or +1 from the diagonal tile rays in steering. A hit on the forward-right ray gives
	/// -1, which nudges the unit along the forward-left diagonal, and the reverse for a hit on the
	/// left.
	/// </summary>
	private float sidewaysMove = 0f;
	/// <summary>
	/// Kept within 0 to 30 when the side rays find nothing. It rises each steering frame while
	/// goingToBumpHead is set and wraps to 0 once past 20.
	/// </summary>
	private int bumpHeadCounter = 0;
	/// <summary>
	/// When true, steering aims one unit ahead along the target's forward instead of at the target.
	/// It is chosen with a 50% roll on entering CombatSteering, and never when the holding pattern
	/// is ignored.
	/// </summary>
	private bool leading = false;
	/// <summary>
	/// Entering Attacking sets this 0.5 s ahead. Until then State_Attacking will not fall back to
	/// steering, even if the target steps out of range.
	/// </summary>
	protected float nextSwitchState;
	/// <summary>
	/// Index into behaviourData.pathPositions, where -1 stands for the marker's own position.
	/// reversed is the walking direction of a PingPong patrol.
	/// </summary>
	private int patrolPoint = 0;
	private bool reversed = false;
	/// <summary>
	/// Grows by deltaTime each frame the climb ray hits something that cannot be climbed. It decays
	/// at twice that rate, floored at zero, when the ray hits nothing. Pathfinding hands over to
	/// steering only at exactly zero, and steering repaths once it exceeds 0.1.
	/// </summary>
	private float hitObstacleTimer = 0f;
	/// <summary>
	/// One-shot flag set by OnAttackStartEnd. It makes the next UpdateTarget pick an aggression
	/// entry at a random position, and UpdateTarget clears it.
	/// </summary>
	private bool canChangeTarget = false;
	private float visualPositionLerper = 8f;
	public Vector3 networkMoveto = Vector3.zero;
	public Quaternion networkRotateTo = Quaternion.identity;
	
	public LayerMask jumpRaycastLayerMask;
	public LayerMask tileLayerMask = 512;
	public float jumpHeight = 0.3f;
	private float climbRaycastHeight = 0.2f;
	public float climbRaycastLength = 0.3f;
	public bool humanoidClimb = true;

	/// <summary>
	/// Used by non-humanoid climbs and intros: the unit ends where climbTargetObject is, and
	/// climbResetBone's local position is saved in resetPos and put back afterwards.
	/// </summary>
	public Transform climbResetBone;
	public Transform climbTargetObject;
	private Vector3 resetPos = Vector3.zero;
	private bool needsReset = false;
	/// <summary>
	/// The animator's original parent, saved when the animator is detached for a climb or intro, so
	/// it can be reattached with zero local offset.
	/// </summary>
	private Transform climbParent;
	/// <summary>
	/// Set by FinishedIntro; ProcessIntroSequence waits frame by frame until it becomes true.
	/// </summary>
	[HideInInspector] public bool introComplete = false;

	[InspectorNote("Internals")] public bool noteInternals = false;
	/// <summary>
	/// Awake fills _transform, _rigidbody and _collider, and the rest of the class uses them
	/// without null checks.
	/// </summary>
	[HideInInspector] public Transform _transform;
	[HideInInspector] public Rigidbody _rigidbody;
	[HideInInspector] public Collider _collider;
	private CapsuleCollider cCollider;
	public Animator _animator;
	public Renderer[] _renderers;
	/// <summary>
	/// Per-renderer material captured by CacheFlashMaterials, at the same indices as _renderers;
	/// FlashUnitNow puts these back after a hit flash.
	/// </summary>
	protected Material[] cachedMaterials;
	
	public Renderer skinRenderer;
	
	/// <summary>
	/// SetupEnemy calls AssignRandom once on each entry.
	/// </summary>
	public EnemyRandomSwitcher[] switchers;
	
	/// <summary>
	/// Filled in OnPhotonInstantiate from EnemyManager.enemyMarkers when markerId is set and
	/// StaticSummoner is null; otherwise the same id selects parentSpawner from
	/// EnemySpawner.spawners.
	/// </summary>
	public EnemyMarker parentMarker = null;
	public EnemySpawner parentSpawner = null;
	public EnemyLevelSwitcher _levelSwitcher = null;
	/// <summary>
	/// -1 disables the pooled blood effect on death.
	/// </summary>
	public int _bloodID;
	
	/// <summary>
	/// If set, this ragdoll is spawned on death; otherwise an entry of levelRagdolls chosen by
	/// difficulty + 1 is used.
	/// </summary>
	public Ragdoll ragdoll;
	public Ragdoll[] levelRagdolls;
	public bool deathObjectViolent = false;
	public GameObject deathObject;
	public GameObject lowViolenceGib; // The object to spawn if low violence is turned on

	public Transform lootSpawnPoint;
	
	/// <summary>
	/// Offset from the target that a melee attacker edges toward while Attacking, scaled to 0.9 of
	/// meleeAttackRange. While it is zero, the target's GetOpenTargetOffset is asked for one.
	/// </summary>
	public Vector3 targetCombatOffset = Vector3.zero;
	protected float nextAttackTime;
	/// <summary>
	/// Set by CheckClimb when the tile ahead is too high to climb now. While set, steering runs its
	/// side rays every frame instead of every fifth frame.
	/// </summary>
	public bool goingToBumpHead = false;
	
	public Transform leftWeaponRoot;
	public Transform rightWeaponRoot;
	
	private ItemVisual currentMeleeWeapon;
	private ItemVisual currentRangedWeapon;
	
	/// <summary>
	/// The weapon model currently spawned; UpdateWeaponVisuals destroys it before making a new one.
	/// </summary>
	private Transform visibleWeapon;

	public Transform uiTarget;
	protected UIEnemyDisplay enemyDisplay;

	public Projectile rangedProjectile;
	public Transform rangedFirePoint;

	/// <summary>
	/// Sphere trigger whose radius is set from behaviourData.wakeRadius when that is positive. Its
	/// radius also sets sight distance, forget distance and the close-range wake threshold of 30%.
	/// </summary>
	public SphereCollider awakeCollider;

	/// <summary>
	/// Particle collisions do nothing before this time. Each accepted hit moves it
	/// minParticleDamageFrequency ahead, so with 0.2 there is at most one hit every 0.2 s.
	/// </summary>
	private float particleDamageTick = 0f;
	public float minParticleDamageFrequency = 0.2f;
	/// <summary>
	/// Filled through AddTrap on the owning client only; ProcessTraps applies each trap's damage
	/// and prunes the list.
	/// </summary>
	private List<TrapBase> traps = new List<TrapBase>();

	/// <summary>
	/// Each frame the bone's world rotation is copied from a helper object that slerps toward the
	/// target; headLookAtSpeed is the slerp rate per second.
	/// </summary>
	public Transform headLookAtBone;
	public float headLookAtSpeed = 50f;
	
	[InspectorNote("Animation")] public bool noteAnimation = false;
	public bool useStunAnimation;
	/// <summary>
	/// Parameter and state hashes are computed once per instance; each string must match a
	/// parameter or full state path in the animator controller.
	/// </summary>
	protected int animWalking = Animator.StringToHash("Walking");
	protected int animRunning = Animator.StringToHash("Running");
	protected int animClimbing = Animator.StringToHash("Climbing");
	protected int animAttacking = Animator.StringToHash("Attacking");
	protected int animComboLevel = Animator.StringToHash("ComboLevel");
	protected int animComboSpeed = Animator.StringToHash("ComboSpeed");
	protected int animInCombat = Animator.StringToHash("InCombat");
	protected int animDefending = Animator.StringToHash("Defending");
	protected int animRanged = Animator.StringToHash("Ranged");
	protected int animWaiting = Animator.StringToHash("Waiting");
	protected int animWalkDirection = Animator.StringToHash("WalkDirection");
	protected int animEndStunTrigger = Animator.StringToHash("EndStun");
	/// <summary>
	/// Full path hash of the idle state; Flinch only plays when the current state hash equals it.
	/// </summary>
	protected int anim_Idle = Animator.StringToHash("Base Layer.Idle");
	protected int[] anims_Flinch = new int[4] 
	{
		Animator.StringToHash("Flinches.Flinch01"),
		Animator.StringToHash("Flinches.Flinch02"),
		Animator.StringToHash("Flinches.Flinch03"),
		Animator.StringToHash("Flinches.Flinch04"),
	};
	/// <summary>
	/// Replaced in SetupEnemy by the hashes of the attacks strings, so the inspector list decides
	/// which attack states StartAttack picks from.
	/// </summary>
	protected int[] anims_Attacks = new int[1] 
	{
		Animator.StringToHash("Attacks.Attack")
	};
	protected int[] anims_RangedAttacks = new int[1]
	{
		Animator.StringToHash("Base Layer.Attack Ranged"),
	};
	protected int[] anims_Taunt = new int[2]
	{
		Animator.StringToHash("Taunts.Taunt1"),
		Animator.StringToHash("Taunts.Taunt2"),
	};
	protected int[] anim_JumpBack = new int[2]
	{
		Animator.StringToHash("Base Layer.ShuffleBack"),
		Animator.StringToHash("Taunts.JumpBack"),
	};
	protected int[] anim_Intros = new int[2]
	{
		Animator.StringToHash("Spawns.CryptSpawn01"),
		Animator.StringToHash("Spawns.CryptSpawn02"),
	};
	protected int anim_HighClimb = Animator.StringToHash("Base Layer.HighClimb");
	protected int anim_Stunned = Animator.StringToHash("Base Layer.Stunned");
	
	
	[InspectorNote("Enemy Info")] public bool noteInfo = false;
	public string enemyName = "Unnamed Enemy";
	public EnemyBalanceLevel balanceLevel = EnemyBalanceLevel.Medium;
	public EnemyAnalyticsKey analyticKey;
	/// <summary>
	/// Maximum health. Health is always clamped to [0, startHealth], and UpdateStats recomputes it.
	/// </summary>
	[HideInInspector] public float startHealth = 50f;
	private float baseHealth = 50f;
	/// <summary>
	/// Multiplies the health value from ItemProgressManager before difficulty and party scaling.
	/// </summary>
	public float healthDamageOffset = 5f;
	/// <summary>
	/// The four 0.2 modifiers add 20% per difficulty step to damage, health, XP and loot points
	/// respectively; difficulty 2 adds 40%.
	/// </summary>
	private float damageDifficultyModifier = 0.2f;
	private float healthDifficultyModifier = 0.2f;
	private float xpDifficultyModifier = 0.2f;
	private float lootPointDifficultyModifier = 0.2f;
	
	public CombatType combatType;
	
	/// <summary>
	/// Damage factor per party size: one player uses entry 0, four players use entry 3.
	/// </summary>
	[FormerlySerializedAs("levelledBaseDamage")] public float[] damageAmounts = new float[4] {0.1f, 0.1f, 0.1f, 0.1f};
	public bool applyStatusOnHit = false;
	public float statusDamageAmount = 0.3f;
	public EffectType statusEffectType;
	public float effectDuration = 2f;
	public bool canChangeCombatType = true;
	public bool ignoreHoldingPattern = false;
	public string[] attacks = new string[1] {"Attacks.Attack"};
	public bool useStunnedState = false;
	public float moveSpeed = 2f;
	public float rotationSpeed = 10f;
	public bool canOpenDoors = true;
	public bool canFlee = false;
	public bool canRun = true;
	public bool canDefend = true;
	public bool canStun = true;
	public bool stationary = false;
	/// <summary>
	/// Stun budget. StunUnit spends one per stun, and the end of an attack or its apex refills
	/// currentStuns to this value.
	/// </summary>
	public int maxStuns = 3;
	public float lootValue = 0.5f;
	private int currentStuns = 0;
	/// <summary>
	/// Seconds between attacks per party size, read through actualAttackSpeed.
	/// </summary>
	public float[] attackSpeeds = new float[4] {1f, 1f, 1f, 1f};
	public float meleeAttackRange = 2f;
	protected bool useLungeRange = false;
	public float lungeAttackRange = 3f;
	public float rangedAttackRange = 5f;
	/// <summary>
	/// Random ± amount added to the range fraction in GetRangedLeadPos, so ranged lead is not
	/// exact.
	/// </summary>
	public float targetingFuzzyness = 0.15f;
	/// <summary>
	/// Multiplies the magnitude of every force passed to ApplyPhysicsForce.
	/// </summary>
	public float attackPushBackDampener = 1f;
	
	public bool useMeleeWeapon = false;
	public string[] validMeleeWeapons;
	public Vector3 meleeWeaponScale = Vector3.one;
	public bool useRangedWeapon = false;
	public string[] validRangedWeapons;
	
	/// <summary>
	/// Added to EnemyManager.totalGameLevel in SetupEnemy to get enemyLevel.
	/// </summary>
	public int levelOffset = 0;
	public int enemyLevel = 1;
	/// <summary>
	/// 999 means no override, and difficulty then comes from behaviourData; any other value wins.
	/// </summary>
	public int difficultyOverride = 999;
	
	public bool dropsLoot = true;
	public int markerId = -1;
	public float xpMultiplier = 1f;
	/// <summary>
	/// Cap on summoned enemies per party size, read through actualMaxSpawnedEnemies.
	/// </summary>
	public int[] maxSpawnedEnemiesDistribution = new int[4] {6, 9, 12, 15};
	public List<EnemyController> spawnedEnemies = new List<EnemyController>();
	public LayerMask tileMask;
	public LayerMask lineOfSightMask;
	public LayerMask playerMask = 16384;
	/// <summary>
	/// Every character this enemy tracks, with accumulated damage as its score. Entries start at 0,
	/// and UpdateTarget picks the target from this dictionary.
	/// </summary>
	public Dictionary<CharController, float> aggression = new Dictionary<CharController, float>();
	/// <summary>
	/// Characters in this list are skipped by sight checks and make the combat states fall back to
	/// Idle when targeted.
	/// </summary>
	public List<CharController> forgottenCharacters = new List<CharController>();
	/// <summary>
	/// Scratch list, cleared on each sight check, that collects characters to drop, so aggression
	/// is never changed while it is being enumerated.
	/// </summary>
	private List<CharController> toRemove = new List<CharController>();
	
		
	public List<Effect> currentEffects = new List<Effect>();
	/// <summary>
	/// Indexed by the integer value of EffectType. ProcessEffects plays entry i when an active
	/// effect's type equals i and stops it otherwise.
	/// </summary>
	public List<ParticleSystem> effectVisuals = new List<ParticleSystem>();
	
	/// <summary>
	/// AddMutator keeps mutatorType parallel to mutators; Network_SetupMutators fills only
	/// mutators.
	/// </summary>
	public List<Mutator> mutators = new List<Mutator>();
	public List<MutatorType> mutatorType = new List<MutatorType>();
	
	/// <summary>
	/// Makes the marker's onHalfHP events fire at most once, either at 50% health in DamageUnit or
	/// at death in KillUnit.
	/// </summary>
	private bool firedHalfHealthEvent = false;
	
	[InspectorNote("Stun")] public bool noteStun = false;
	public bool stunned = false;
	public ParticleEmitter stunEffect;
	/// <summary>
	/// Remaining stun seconds, counted down in ProcessDots and capped at 2.5 in StunUnit.
	/// </summary>
	private float stunEndTime = 0f;
	
	[InspectorNote("Effects")] public bool noteEffects = false;
	private float nextEffectTick;
	
	[InspectorNote("Audio")] public bool noteAudio = false;
	public AudioSource damageSound;
	public AudioSource _audioAttack;
	public SFX myAttackSFX;
	public DeathSFX myDeathSFX;
	public AudioClip[] attackClip01,attackClip02,attackClip03;
	public AudioClip[] damageSoundFX;
	public AudioClip[] deathSoundFX;
	public AudioClip tauntSoundFX;
	public AudioClip lungeSoundFX;
	public AudioClip[] wakeUpFX;
	/// <summary>
	/// Index of the last damage clip played, used so the same clip never plays twice in a row when
	/// more than one exists.
	/// </summary>
	private int lastClip = -1;

	
	private float health;
	/// <summary>
	/// LateUpdate does nothing until SetupEnemy sets this at its very end.
	/// </summary>
	protected bool setup = false;

	/// <summary>
	/// Looks up the CapsuleCollider on first access and caches it; the result is null if the object
	/// has none.
	/// </summary>
	public CapsuleCollider _capsuleCollider
	{
		get
		{
			if(cCollider == null)
			{
				cCollider = GetComponent<CapsuleCollider>();
			}
			return cCollider;
		}
	}

	/// <summary>
	/// The party size picks the entry. With 3 characters, Clamp(2,0,4) gives damageAmounts[2]; an
	/// empty party clamps to entry 0.
	/// </summary>
	public float actualBaseDamage
	{
		get
		{
			return damageAmounts[Mathf.Clamp(LevelManager.inst._characters.Count - 1, 0, damageAmounts.Length)];
		}
	}

	/// <summary>
	/// Same party-size index as actualBaseDamage. Enraged halves the interval, so a 1 s speed
	/// becomes 0.5 s and attacks come twice as often.
	/// </summary>
	protected float actualAttackSpeed
	{
		get
		{
			float speed = attackSpeeds[Mathf.Clamp(LevelManager.inst._characters.Count - 1, 0, attackSpeeds.Length)];
			if(HasEffect(EffectType.Enraged))
			{
				return speed * 0.5f;
			}
			return speed;
		}
	}

	public int difficulty
	{
		get
		{
			if(difficultyOverride != 999){
				return difficultyOverride;
			}else{
				return behaviourData.difficulty;
			}
		}
	}
	
	/// <summary>
	/// XP from ItemProgressManager scaled by 0.5 × players + 0.5: ×1 for one player, ×1.5 for two,
	/// ×2.5 for four. For example, 40 base with two players gives 60, truncated to an int.
	/// </summary>
	public int XpValue
	{
		get
		{
			int xp = ItemProgressManager.inst.GetEnemyXPAmount(enemyLevel, xpMultiplier);
			xp = (int)(xp * ((LevelManager.inst._characters.Count * 0.5f) + 0.5f));
			return xp;
		}
	}

	public int actualMaxSpawnedEnemies
	{
		get
		{
			return maxSpawnedEnemiesDistribution[Mathf.Clamp(LevelManager.inst._characters.Count - 1, 0, maxSpawnedEnemiesDistribution.Length)];
		}
	}

	/// <summary>
	/// The setter clamps to [0, startHealth] and refreshes the UI label with whole HP shown as at
	/// least 1. When the clamped result is exactly 0 it calls KillUnit, so any overkill lands on 0
	/// and triggers death; KillUnit ignores repeat calls.
	/// </summary>
	public float Health
	{
		get
		{
			return health;
		}
		set
		{
			health = Mathf.Clamp(value, 0f, startHealth);
			if(enemyDisplay != null)
			{
				enemyDisplay.UpdateInfo();
				enemyDisplay.UpdateLabel(string.Format("{0}[888888]HP", Mathf.Clamp((int)Health, 1, 9999999)));
			}
			if(health == 0f)
			{
				KillUnit();
			}
		}
	}

	public float NormalisedHealth
	{
		get
		{
			return Health / startHealth;
		}
	}

	/// <summary>
	/// The base class returns null. OnPhotonInstantiate treats a non-null value as meaning markerId
	/// indexes EnemySpawner.spawners rather than the enemy markers.
	/// </summary>
	public virtual EC_StaticSpawner StaticSummoner
	{
		get
		{
			return null;
		}
	}
	
	/// <summary>
	/// The setter writes state directly: no timer reset, no Flee or Defend override and no RPC,
	/// unlike SwitchAIState.
	/// </summary>
	public EnemyStates CurrentAIState
	{
		get {
			return state;
		}
		set {
			state = value;	
		}
	}

	/// <summary>
	/// True for the four states that move by following a path.
	/// </summary>
	public bool IsPathfinding
	{
		get
		{
			return state == EnemyStates.CombatPathfinding || state == EnemyStates.Fleeing || state == EnemyStates.Patrolling || state == EnemyStates.Wandering;
		}
	}
	
	private GameObject headFollower;
	private bool following;
	[HideInInspector] public Color skinColour;
	[HideInInspector] public bool setSkinColour = false;
	[HideInInspector] public float customScale = 1f;
	
	/// <summary>
	/// Shared throttle: UpdateLineOfSight, State_Wandering and State_Defending all read and advance
	/// it.
	/// </summary>
	private float nextSightCheck;
	
	#region FIRST SETUP
	/// <summary>
	/// Every instance, owned or not, registers itself in EnemyManager.enemyList here, and the stun
	/// emitter starts silent.
	/// </summary>
	private void Awake()
	{		
		_transform = transform;
		_rigidbody = GetComponent<Rigidbody>();
		_collider = GetComponent<Collider>();
		if(stunEffect != null)
		{
			stunEffect.emit = false;
		}
		EnemyManager.inst.enemyList.Add(this);
	}

	#region NETWORKING
	/// <summary>
	/// The instantiationData layout must match the object array built in SpawnEnemy: [0] marker or
	/// spawner id, [1] level offset, [2] summoned flag, [3] play intro, [4] difficulty override.
	/// SetupEnemy runs only when this data is present.
	/// </summary>
	public void OnPhotonInstantiate(PhotonMessageInfo info) 
	{
		if(_pview.instantiationData != null){
			markerId = (int)_pview.instantiationData[0];
			levelOffset = (int)_pview.instantiationData[1];
            isSummoned = (bool)_pview.instantiationData[2];
			playIntro = (bool)_pview.instantiationData[3];
			difficultyOverride = (int)_pview.instantiationData[4];
			if(markerId != -1)
			{
				if(StaticSummoner == null)
				{
					if(EnemyManager.inst.enemyMarkers[markerId].enemyData != null)
					{
						behaviourData = EnemyManager.inst.enemyMarkers[markerId].enemyData;
						parentMarker = EnemyManager.inst.enemyMarkers[markerId];
						if(parentMarker != null)
						{
							parentMarker.spawnedEnemy = this;
						}
					}
				}
				else
				{
					parentSpawner = EnemySpawner.spawners[markerId];
				}
			}
			SetupEnemy();			
		}else{
			Debug.LogError("Bad instantiate: " + gameObject.name);
		}
	}
	#endregion
	#endregion
	
	
	#region HEAD LOOK AT
	/// <summary>
	/// Creates the helper object lazily as a child at the collider centre. It turns toward a
	/// non-stealthed target within 80° of the body's forward, and otherwise eases back to the body
	/// rotation. Because this runs in LateUpdate, after the animator has posed the skeleton, the
	/// copied bone rotation overrides the animated head for the frame.
	/// </summary>
	private void ProcessHeadLookAt()
	{
		if (headLookAtBone == null)
        {
			return;
		}
		if(headFollower == null)
		{
			headFollower = new GameObject();
			headFollower.transform.parent = _transform;
			headFollower.transform.position = _collider.bounds.center;
			headFollower.transform.localEulerAngles = Vector3.zero;
		}
		following = false;
		if(targetController != null && !targetController.isStealthed)
		{
			float angleFrom = Vector3.Angle(targetController._transform.position - _transform.position, _transform.forward);
			if(angleFrom < 80)
			{
				following = true;
				headFollower.transform.rotation = Quaternion.Slerp(headFollower.transform.rotation, Quaternion.LookRotation(targetController._collider.bounds.center-headFollower.transform.position), Time.deltaTime * headLookAtSpeed);
			}
		}
		if(!following)
		{
			headFollower.transform.rotation = Quaternion.Slerp(headFollower.transform.rotation, _transform.rotation, Time.deltaTime * headLookAtSpeed);
		}
		headLookAtBone.rotation = headFollower.transform.rotation;
	}
	#endregion
	
	#region FIRST UPDATE
	private bool playIntro = false;
	/// <summary>
	/// Order matters: enemyLevel must exist before health is read, Health is set before UpdateStats
	/// rescales it, and the material cache comes last so it holds any tint applied here.
	/// </summary>
	public virtual void SetupEnemy()
	{
		// Clearing the path makes the first state update request a fresh one.
		path = null;
		if(EnemyManager.inst != null)
		{
			// For example, game level 3 with levelOffset -5 gives -2, which is clamped to 1.
			enemyLevel = Mathf.Clamp(EnemyManager.inst.totalGameLevel + levelOffset, 1, 10000);
		}
		if(enemyDisplay == null)
		{
			enemyDisplay = UIManager.inst.DeployEnemyDisplay(this);
			if(!isSummoned && parentMarker != null)
			{
				enemyDisplay.UpdateGameName(parentMarker.enemyGameName);
			}
			enemyDisplay.ToggleDisplay(false);
			enemyDisplay.gameObject.SetActive(false);
		}
		if(ItemProgressManager.inst != null)
		{
			baseHealth = ItemProgressManager.inst.GetEnemyHealthValue(enemyLevel, balanceLevel) * healthDamageOffset;
		}else{
			Debug.LogError("No Item progress manager!");
		}
		// Assigning Health through the setter here makes the ratio UpdateStats reads exactly 1, so
		// the unit starts at full scaled health.
		startHealth = baseHealth;
		
		Health = startHealth;
		
		if(behaviourData == null)
		{
			behaviourData = new EnemyBehaviourData();
		}
		// A Defend unit with wakeRadius -1 has no guarded radius to use, so it is turned into a
		// plain attacker.
		if(behaviourData.behaviourType == BehaviourType.Defend && behaviourData.wakeRadius == -1f)
		{
			behaviourData.behaviourType = BehaviourType.Attack;
		}

        if (behaviourData.behaviourType == BehaviourType.Patrol)
        {
            SwitchAIState(EnemyStates.Patrolling);
        }
        if (behaviourData.behaviourType == BehaviourType.Wander)
        {
            SwitchAIState(EnemyStates.Wandering);
        }
		
		if(behaviourData.pathPositions == null)
		{
			behaviourData.pathPositions = new List<Vector3>();
		}
		if(_levelSwitcher != null)
		{
			_levelSwitcher.SetLevel(difficulty);
		}
		if(!ignoreHoldingPattern)
		{
			// Random.Range(0,10) > 5 is true for 6 to 9, so the strafe starts to the right 40% of
			// the time.
			moveDirection = Random.Range(0,10) > 5;
		}
		UpdateStats();
		lastFramePos = _transform.position;
        currentStuns = maxStuns;
		anims_Attacks = new int[attacks.Length];
		for (int i = 0; i < anims_Attacks.Length; i++)
		{
			anims_Attacks[i] = Animator.StringToHash(attacks[i]);
		}
		if(_animator != null)
		{
			// Restarting the current state at a random normalised time keeps enemies spawned
			// together from animating in lockstep.
			int currentState = _animator.GetCurrentAnimatorStateInfo(0).nameHash;
			_animator.Play(currentState, 0, Random.Range(0f,1f));
		}

		if(playIntro)
		{
			PlayIntroSequence();
		}
		// Clients that do not own this unit freeze its rigidbody, so local physics never moves a
		// copy that the owner drives.
		if(!_pview.isMine)
		{
			_rigidbody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
		}
		if(useMeleeWeapon)
		{
			currentMeleeWeapon = Item.GetItemVisual(validMeleeWeapons[Random.Range(0,validMeleeWeapons.Length)]);
		}
		if(useRangedWeapon)
		{
			currentRangedWeapon = Item.GetItemVisual(validRangedWeapons[Random.Range(0,validRangedWeapons.Length)]);
		}
		UpdateWeaponVisuals();
		if(behaviourData.wakeRadius > 0 && awakeCollider != null)
		{
			awakeCollider.radius = behaviourData.wakeRadius;
		}
		
		// Scale and skin colour come from the marker only for non-random markers. A sizeOverride
		// outside the marker's size list keeps defaultSize.
		if(parentMarker != null && !parentMarker.isRandom)
		{
			customScale = parentMarker.defaultSize;
			if(behaviourData.sizeOverride != -1 && behaviourData.sizeOverride < parentMarker.possibleSizes.Count)
			{
				customScale = parentMarker.possibleSizes[behaviourData.sizeOverride];
			}
			_transform.localScale = new Vector3(customScale, customScale, customScale);
			
			if(skinRenderer != null && parentMarker != null)
			{
				// colorOverride is clamped to 0 or 1. 0 picks a random swatch from the marker, 1
				// uses colorSwatch, and an index past the colour list leaves the skin untouched
				// and setSkinColour false.
				int colourId = Mathf.Clamp(behaviourData.colorOverride, 0, 1);
				
				if(colourId == 0)
				{
					colourId = Random.Range(0, parentMarker.possibleColours.Count);
				}else{
					colourId = behaviourData.colorSwatch;
				}
				if(colourId < parentMarker.possibleColours.Count)
				{
					skinColour = parentMarker.possibleColours[colourId];
					skinRenderer.material.SetColor("_SkinColor", skinColour);
					setSkinColour = true;
				}
			}
		}else if(skinRenderer != null){
			skinColour = skinRenderer.material.GetColor("_SkinColor");
			setSkinColour = true;
		}
		if(switchers.Length > 0)
		{
			for (int i = 0; i < switchers.Length; i++)
			{
				switchers[i].AssignRandom();
			}
		}
		// A summoned unit never keeps Defend behaviour; it is switched to Attack.
		if(isSummoned && behaviourData != null && behaviourData.behaviourType == BehaviourType.Defend)
		{
			behaviourData.behaviourType = BehaviourType.Attack;
		}
		// Must run after SetColor on skinRenderer.material so the cached material is the tinted
		// instance that a flash restores.
		CacheFlashMaterials();
		setup = true;
	}
	
	/// <summary>
	/// Renderer.material hands back each renderer's own instance. A null renderer leaves a null
	/// slot, which FlashUnitNow skips.
	/// </summary>
	protected void CacheFlashMaterials()
	{
		cachedMaterials = new Material[_renderers.Length];
		for (int i = 0; i < _renderers.Length; i++)
		{
			if(_renderers[i] != null)
			{
				cachedMaterials[i] = _renderers[i].material;
			}
		}
	}
	
	/// <summary>
	/// Owner only. A mutator whose type is already present is ignored; otherwise a copy is
	/// instantiated and parented to the enemy. Setup is not called here, so SetupMutators must
	/// follow.
	/// </summary>
	public void AddMutator(Mutator m)
	{
		if(!_pview.isMine)
		{
			return;
		}
		if(m != null && mutators.Find(p => p.type == m.type) == null)
		{
			m = Instantiate(m, _transform.position, _transform.rotation) as Mutator;
			if(m != null)
			{
				m.transform.parent = _transform;
				mutators.Add(m);
				mutatorType.Add(m.type);
			}
		}
	}
	
	/// <summary>
	/// Owner only. In an online game outside a transition, the mutator types are sent as a buffered
	/// string to others; types 2 and 5 become "2|5|". Then every mutator runs Setup, materials are
	/// recached, and the display lists the mutators.
	/// </summary>
	public void SetupMutators()
	{
		if(!_pview.isMine)
		{
			return;
		}
		if(mutators.Count > 0 && mutators.Count > 0 && NM.inst.isOnlineGame && !NM.inst.inTransition)
		{
			string mutString = string.Empty;
			for (int i = 0; i < mutators.Count; i++)
			{
				mutString += string.Format("{0}|", (int)mutators[i].type);
			}
			_pview.RPC("Network_SetupMutators", PhotonTargets.OthersBuffered, mutString);
		}
		for (int i = 0; i < mutators.Count; i++)
		{
			mutators[i].Setup(this);
		}
		CacheFlashMaterials();
		enemyDisplay.PopulateMutators();
	}
	
	[RPC]
	public void Network_SetupMutators(string mutatorString)
	{
		// Splitting "2|5|" yields a trailing empty entry that fails TryParse and is skipped, as
		// are types not found in EnemyManager.allMutators. Setup then runs on every mutator in the
		// list, including any already present.
		string[] mutators = mutatorString.Split("|"[0]);
		for (int i = 0; i < mutators.Length; i++)
		{
			int type = -1;
			if(!int.TryParse(mutators[i], out type))
			{
				continue;
			}
			if(type != -1)
			{
				MutatorType t = (MutatorType)type;
				Mutator mutator = EnemyManager.inst.allMutators.Find(p => p.type == t);
				if(mutator != null)
				{
					mutator = Instantiate(mutator, _transform.position, _transform.rotation) as Mutator;
					mutator.transform.parent = _transform;
					this.mutators.Add(mutator);
				}
			}
		}
		for (int i = 0; i < this.mutators.Count; i++)
		{
			this.mutators[i].Setup(this);
		}
		CacheFlashMaterials();
		enemyDisplay.PopulateMutators();
	}
	
	/// <summary>
	/// Network-instantiates the prefab by name, passing the summoner's marker index and always
	/// marking the child as summoned. If a target is given, the child is made to notice it, gets
	/// 100 aggression on it so it outranks other entries, picks it as target and starts
	/// pathfinding.
	/// </summary>
	protected EnemyController SpawnEnemy(EnemyController prefab, Vector3 spawnPos, Vector3 rotation, bool playIntro, int difficultyOverride, CharController target = null)
	{
		object[] data = new object[5] {
			(parentMarker != null) ? parentMarker.arrayIndex : -1, 
			levelOffset,
			true,
			playIntro,
			difficultyOverride
		};
			
		GameObject enemyObject = PhotonNetwork.Instantiate(prefab.gameObject.name, spawnPos, Quaternion.Euler(rotation), 0, data);
		
		EnemyController enemy = enemyObject.GetComponent<EnemyController>();
		if(enemy != null)
		{
			enemy.summonedBy = this;
			enemy.isSummoned = true;
			spawnedEnemies.Add(enemy);
			if(target != null)
			{
				enemy.OnTriggerEnter(target._collider);
				if(enemy.aggression.ContainsKey(target))
				{
					enemy.aggression[target] += 100f;
				}else{
					enemy.aggression.Add(target, 100f);
				}
				enemy.UpdateTarget();
				enemy.SwitchAIState(EnemyStates.CombatPathfinding);
			}
		}
		return enemy;
	}
	
	/// <summary>
	/// Keeps the current health fraction while rescaling. For example, a value of 20 × offset 5 =
	/// 100, plus 40% at difficulty 2 = 140, × 1.5 for two players = 210 maximum; a unit previously
	/// at half health lands on 105.
	/// </summary>
	public void UpdateStats()
	{
		float currentHealth = Health / startHealth;
		baseHealth = ItemProgressManager.inst.GetEnemyHealthValue(enemyLevel, balanceLevel) * healthDamageOffset;
		
		float diff = (baseHealth * (difficulty * healthDifficultyModifier));
		baseHealth += diff;
		
		startHealth = (baseHealth * ((LevelManager.inst._characters.Count * 0.5f) + 0.5f));
		Health = startHealth * currentHealth;
	}
	#endregion

	#region UPDATE: Processing character movement
	/// <summary>
	/// Order each frame: guards, effects and stun, mutators, animator culling, head look, then the
	/// owner-only AI and climbing. UpdateAnimator runs on every client, so remote copies animate
	/// from flags set by RPCs.
	/// </summary>
	protected virtual void LateUpdate()
	{
		if(GM.isQuitting)
		{
			return;
		}
		if(!setup)
		{
			return;
		}
		if(LevelManager.inst == null)
		{
			return;
		}
		// At game over the animator is switched off and the body stopped, and nothing else runs.
		if(LevelManager.inst.gameOver)
		{
			if(_animator.enabled)
			{
				_animator.enabled = false;
			}
			_rigidbody.velocity = Vector3.zero;
			return;
		}
		if (AdventureManager.inst.isLoading)
		{
			return;
		}
		ProcessDots();
		ProcessEffects();
		if(!blockInput)
		{
			ProcessMutators();
		}

        // Roaming states keep the animator running off-screen; every other state goes back to
        // CullUpdateTransforms.
        if (state == EnemyStates.Patrolling || state == EnemyStates.Wandering || state == EnemyStates.Fleeing)
        {
            if (_animator.cullingMode == AnimatorCullingMode.CullUpdateTransforms)
            {
                _animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            }
        }
        else if (state != EnemyStates.Patrolling && state != EnemyStates.Wandering && state != EnemyStates.Fleeing)
        {
            if (_animator.cullingMode == AnimatorCullingMode.AlwaysAnimate)
            {
                _animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
            }
        }

		ProcessHeadLookAt();
		
		if(_pview.isMine)
		{
			if(needsReset)
			{
				_animator.transform.parent = climbParent;
				_animator.transform.localPosition = Vector3.zero;
				_animator.transform.localEulerAngles = Vector3.zero;
				climbResetBone.transform.localPosition = resetPos;
				_animator.Play(anim_Idle);
				if(NM.inst.isOnlineGame && !NM.inst.inTransition)
				{
					_pview.RPC("Network_PlayAnimation", PhotonTargets.Others, anim_Idle);
				}
				needsReset = false;
			}
			// Distances are refreshed once per frame for the states to share. During a high climb
			// or blocked input they keep their last values.
			if(targetController != null && !highClimbing && !blockInput)
			{
				rangeFromTarget = Vector3.Distance(_transform.position, targetController._transform.position);
                targetDistanceFromPathEnd = Vector3.Distance(currentTarget, targetController._transform.position);
			}
			ProcessTraps();
			// A Patrol unit with no waypoints becomes an attacker.
			if(behaviourData.behaviourType == BehaviourType.Patrol && behaviourData.pathPositions.Count == 0)
			{
				behaviourData.behaviourType = BehaviourType.Attack;
			}
			// The state machine runs only with a target, or for behaviours that act without one.
			if(targetController != null || behaviourData.behaviourType == BehaviourType.Patrol || behaviourData.behaviourType == BehaviourType.Wander || behaviourData.behaviourType == BehaviourType.Defend)
			{
				if(!highClimbing && !blockInput && !frozen && !electrocuted && !stunned)
				{


                    moveMulti = moveSpeed * ((running) ? 2.5f : 1f);
                    if (attacking)
                    {
                        moveMulti *= 0.3f;
                    }
					if(targetController != null)
					{
						// A stealthed or forgotten target ends the combat states. The unit
						// switches to Idle and skips the rest of the frame.
						if(targetController.isStealthed || forgottenCharacters.Contains(targetController))
						{
							if((CurrentAIState == EnemyStates.CombatPathfinding || CurrentAIState == EnemyStates.CombatSteering || CurrentAIState == EnemyStates.Attacking))
							{
								if(CurrentAIState != EnemyStates.Idle)
								{
									SwitchAIState(EnemyStates.Idle);
									return;
								}else{
									moved = false;
									running = false;
									_animator.SetInteger(animWalkDirection, 0);
								}
							}
						}
					}
					timeInCurrentState += Time.deltaTime;
                    switch (state)
                    {
						case EnemyStates.Idle:
                            State_Idle();
                            break;
                        case EnemyStates.CombatPathfinding:
						State_CombatPathfinding();
                            break;
                        case EnemyStates.CombatSteering:
						State_CombatSteering();
                            break;
                        case EnemyStates.Attacking:
						if(!alwaysMoving)
						{
							moved = false;
						}
						State_Attacking();
                			break;
							
						case EnemyStates.Patrolling:
                            State_Patrolling();
                            break;
						
						case EnemyStates.Wandering:
							State_Wandering();
                			break;

                    	case EnemyStates.Fleeing:
							State_Fleeing();
                			break;

						case EnemyStates.Defending:
							State_Defending();
							break;

						case EnemyStates.ForceWalkTo:
							State_ForceWalking();
							break;
							
                    }
				}
				// Check for climbing
				if(moved)
				{
					if(CheckClimb())
					{
						ClimbCharacter();
						climbing = true;
					}else{
						if(!highClimbing)
						{
							_rigidbody.useGravity = true;
							_rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
						}
						climbing = false;
					}
				}else{
					climbing = false;
				}
			}else{
				moved = false;
				running = false;
			}
			CheckHeightDeath();
			// Pathfinding with no path or an empty path shows as standing still rather than
			// walking on the spot.
			if(CurrentAIState == EnemyStates.CombatPathfinding)
			{
				if(path == null)
				{
					moved = false;
				}else if(path.Count == 0){
					moved = false;
				}
				if(!moved)
				{
					running = false;
				}
			}
		}
		UpdateAnimator();
	}
	
	/// <summary>
	/// Anything that falls below y = -5 is killed.
	/// </summary>
	public void CheckHeightDeath()
	{
		if(_transform.position.y < -5f)
		{
			KillUnit();
		}
	}
	
	/// <summary>
	/// InCombat is true only for Attacking and CombatSteering. WalkDirection is written here only
	/// while steering in Holding; other states set it themselves.
	/// </summary>
	protected virtual void UpdateAnimator()
	{
		_animator.SetBool(animAttacking, attacking);
		_animator.SetBool(animInCombat, state == EnemyStates.Attacking || state == EnemyStates.CombatSteering);
		_animator.SetBool(animWalking, moved);
		_animator.SetBool(animClimbing, climbing);
		_animator.SetBool(animDefending, defending);
		_animator.SetBool(animRanged, combatType == CombatType.Ranged);
		_animator.SetBool(animWaiting, waiting);
		_animator.SetBool(animRunning, running);
		if(state == EnemyStates.CombatSteering && combatState == CombatState.Holding)
		{
			if(!ignoreHoldingPattern)
			{
				_animator.SetInteger(animWalkDirection, moveDirection ? 1 : -1);
			}
		}
	}
	
	/// <summary>
	/// The tile is resampled at most every 0.5 to 1 s. Standing on lava adds a 6-second Fire effect
	/// worth 60% of max health unless the unit is already on fire. MegaStun keeps the stun going
	/// after its timer runs out.
	/// </summary>
	protected virtual void ProcessDots()
	{
		UpdateCurrentTile();
		if(currentTile != null && currentTile._Type == TileType.Lava)
		{
			if(!onFire)
			{
				AddEffect(new Effect(6f, EffectType.Fire, startHealth * 0.6f));
			}
		}
		if(frozen || electrocuted)
		{
			_rigidbody.velocity = Vector3.zero;
		}
		if(stunned)
		{
			stunEndTime -= Time.deltaTime;
			if(stunEndTime < 0f && !HasEffect(EffectType.MegaStun))
			{
				stunned = false;
				blockInput = false;
				if(useStunAnimation)
				{
					_animator.SetTrigger(animEndStunTrigger);
				}
				stunEndTime = 0f;
			}else{
				moved = false;
			}
		}
	}
	
	protected virtual void ProcessMutators()
	{
		for (int i = 0; i < mutators.Count; i++)
		{
			mutators[i].OnUpdate();
		}
	}
	
	/// <summary>
	/// Throttled to every 0.5 s for Defend units and 1.5 s otherwise, unless forced. Characters
	/// closer than the scaled awake radius plus twice their capsule radius get a ray test. Once one
	/// character is seen, later ones skip the ray and face only the distance test, and a character
	/// beyond 1.2 × awake radius clears both flags. With radius 4, scale 1.5 and capsule radius
	/// 0.3, rays are cast within 6.6.
	/// </summary>
	protected void UpdateLineOfSight(bool force = false)
	{
		if(nextSightCheck < Time.time || force)
		{
			bool seeTarget = false;
			bool seeTargetRaw = false;
			toRemove.Clear();
			foreach(KeyValuePair<CharController, float> pair in aggression)
			{
				if(isSelected)
				{
					Debug.Log("Forgotten: " + forgottenCharacters.Contains(pair.Key));
				}
				if(pair.Key == null)
				{
					continue;
				}
				bool shouldRemove = true;
				// shouldRemove stays true except for Defend units, where it is true only if the
				// character is within wakeRadius of the marker tile's top centre. A current target
				// outside that radius is queued and the path dropped.
				if(behaviourData.behaviourType == BehaviourType.Defend)
				{
					if(parentMarker != null && behaviourData.wakeRadius != -1)
					{
						shouldRemove = Vector3.Distance(pair.Key._transform.position, parentMarker.tile._centerTop) < behaviourData.wakeRadius;
					}
				}
				if(!shouldRemove && targetController == pair.Key)
				{
					toRemove.Add(pair.Key);
					path = null;
				}
				if(pair.Key != null && !pair.Key.isStealthed && !forgottenCharacters.Contains(pair.Key) && shouldRemove)
				{
					float distanceToCharacter = Vector3.Distance(_transform.position, pair.Key._transform.position);
					if(!seeTarget && distanceToCharacter > 0)
					{
						// The awake radius is scaled by the unit's x scale here, but the forget
						// test further down uses the unscaled radius.
						float awakenAddition = awakeCollider.radius * _transform.localScale.x + pair.Key._capsuleCollider.radius * 2f;
						bool checkLOS = (distanceToCharacter < awakenAddition);
						if(checkLOS)
						{
							RaycastHit[] sightHits = Physics.RaycastAll(_collider.bounds.center, (pair.Key._collider.bounds.center-_collider.bounds.center).normalized, distanceToCharacter, lineOfSightMask);
							bool inSight = true;
							bool noCollision = sightHits.Length == 0;
							if(isSelected)
							{
								Debug.Log("RaycastAll hit " + sightHits.Length);
							}
							if(sightHits.Length > 0)
							{
								for(int k = 0; k < sightHits.Length; k++)
								{
									if(inSight)
									{
										GameObject objectHit = sightHits[k].collider.gameObject;
										if(isSelected)
										{
											Debug.Log("Processing GameObject: " + objectHit.name);
										}
										// A Prop hit blocks sight unless the prop is see-through
										// or its door is open. A Prop-tagged object with no Prop
										// component on itself or its parent always blocks.
										if(objectHit.CompareTag("Prop"))
										{
											Prop prop = objectHit.GetComponent<Prop>();
											if(prop == null)
											{
												if(objectHit.transform.parent != null)
												{
													prop = (objectHit.transform.parent.GetComponent<Prop>());
												}
											}
											if(prop != null)
											{
												if(!prop.canSeeThrough)
												{
													if(prop._door == null || !prop._door.open)
													{
														inSight = false;
														if(isSelected)
														{
															Debug.Log("Cancelling because we found a Prop component, but it was marked as can't see through");
														}
													}
												}
											}else{
												inSight = false;
												if(isSelected)
												{
													Debug.Log("Cancelling because we couldn't find a Prop component ");
												}
											}
										}else if(objectHit.CompareTag("Tile"))
										{
                                            // Tile hits block unless the object's name contains
                                            // stepCheckString. Hits with any other tag never
                                            // block.
                                            if (!objectHit.name.Contains(stepCheckString))
											{
												inSight = false;
												if(isSelected)
												{
													Debug.Log("Cancelling because the object wasn't on the prop layer");
												}
											}
										}
										if(isSelected)
										{
											Debug.Log("Hit Prop with name " + objectHit.name);
										}
									}
								}
							}
							if(isSelected)
							{
								Debug.Log(string.Format("Sight check complete, inSight: {0} raw: {1}", inSight, noCollision));
							}
							seeTargetRaw = noCollision;
							seeTarget = inSight;
							continue;
						}
					}
					// Characters out of ray range that are beyond 1.2 times the unscaled awake
					// radius are queued for removal.
					if(distanceToCharacter > awakeCollider.radius * 1.2f)
					{
						toRemove.Add(pair.Key);
						if(isSelected)
						{
							Debug.Log("Removing character, out of awake or defend radius");
						}
						seeTarget = false;
						seeTargetRaw = false;
					}else if(isSelected){
						Debug.Log(string.Format("{0} < {1}", distanceToCharacter, awakeCollider.radius + pair.Key._capsuleCollider.radius*2f));
					}
				}
			}
			for (int i = 0; i < toRemove.Count; i++)
			{
				if(aggression.ContainsKey(toRemove[i]))
				{
					// A queued character is only dropped if its aggression is exactly 0, or the
					// unit is stationary or a Defend unit.
					if(aggression[toRemove[i]] == 0 || stationary || behaviourData.behaviourType == BehaviourType.Defend)
					{
						DeregisterCharacter(toRemove[i]);
					}
				}
			}
			targetInSight = seeTarget;
			targetInSightRaw = seeTargetRaw;
			// The next check is scheduled from the moment of this check, not from the previous
			// schedule.
			nextSightCheck = Time.time + ((behaviourData.behaviourType == BehaviourType.Defend) ? 0.5f : 1.5f);
		}
	}
	#endregion
	
	#region STATES
	/// <summary>
	/// Wakes on sight, or when a target that is neither stealthed nor forgotten is within 30% of
	/// the awake radius. It then attacks inside attack range (ranged uses 1.1 ×, so 5 becomes 5.5),
	/// pathfinds beyond rangeToUsePathfinding, and steers in between. The movement flags are
	/// cleared every frame in this state.
	/// </summary>
	protected virtual void State_Idle()
	{
		UpdateLineOfSight();
		if(targetInSight || (rangeFromTarget < awakeCollider.radius * 0.3f && targetController != null && !targetController.isStealthed && !forgottenCharacters.Contains(targetController)))
		{
			if(rangeFromTarget < ((combatType == CombatType.Melee) ? meleeAttackRange : rangedAttackRange * 1.1f))
			{
				SwitchAIState(EnemyStates.Attacking);
			}else if(rangeFromTarget > rangeToUsePathfinding)
			{
				bool canMove = false;
				Vector3 target = targetController.GetTargetPosition(out canMove);
				if(canMove)
				{
					SwitchAIState(EnemyStates.CombatPathfinding);
					// Here the recorded goal is the target's own position, not the position
					// GetTargetPosition returned.
					currentTarget = targetController._transform.position;
					WalkTo(target);
					EnemyManager.inst.RegisterPathReceived();
					nextPathTime = Time.time + pathFrequency;
				}else{
					if(isSelected)
					{
						Debug.LogWarning("Can't move");
					}
				}
			}else if(rangeFromTarget < rangeToUsePathfinding && rangeFromTarget > meleeAttackRange)
			{
				SwitchAIState(EnemyStates.CombatSteering);
			}else{
				if(isSelected)
				{
					Debug.LogWarning("HUH?");
				}
			}
		}
		moved = false;
		running = false;
		_animator.SetInteger(animWalkDirection, 0);
	}
	
	/// <summary>
	/// On the owner, the unit hands over to steering when close enough and the raw sight ray is
	/// clear with no recent obstacle; Holding widens the range to 3 by default. After that it
	/// repaths when the target has moved away from the path goal, and follows the path until the
	/// index passes its end.
	/// </summary>
	protected virtual void State_CombatPathfinding()
	{	
		if(_pview.isMine)
		{
			UpdateLineOfSight();
			float usePathfindingRange = rangeToUsePathfinding;
			if(!ignoreHoldingPattern && combatState == CombatState.Holding)
			{
				usePathfindingRange = pathfindingRangeWhileCombatHolding;
			}
			if(rangeFromTarget < usePathfindingRange || rangeFromTarget < meleeAttackRange)
			{
				if(targetInSightRaw && hitObstacleTimer == 0f)
				{
					SwitchAIState(EnemyStates.CombatSteering);
					return;
				}
			}
		}
		if(targetController == null || targetController.isStealthed || forgottenCharacters.Contains(targetController))
		{
			return;
		}
		_animator.SetInteger(animWalkDirection, 0);
		// For example, with goal (0,0,0) and target now at (3,0,0), 3 > targetRepathDistance 2, so
		// a new path is requested.
		if(targetDistanceFromPathEnd > targetRepathDistance)
		{
			 bool canMove = false;
			 Vector3 target = targetController.GetTargetPosition(out canMove);
			 if(canMove)
			 {
			 	currentTarget = target;
				WalkTo(target);
				EnemyManager.inst.RegisterPathReceived();
				nextPathTime = Time.time + pathFrequency;
			 }
		}
		// With no path but the target within awake radius, it requests one and stands still for
		// this frame.
		if(path == null || path.Count == 0)
		{
			if(!fetchingPath && rangeFromTarget < awakeCollider.radius)
			{
				bool canMove = false;
				Vector3 target = targetController.GetTargetPosition(out canMove);
				if(canMove)
				{
					WalkTo(target);
					moved = false;
					return;
				}
			}
		}

		if(path != null)
		{
			if(pathIndex <= pathLength - 1)
			{
				FollowPath(moveMulti, out moved);
			}else{
				bool canMove = false;
				Vector3 target = targetController.GetTargetPosition(out canMove);
				if(canMove)
				{
					currentTarget = target;
					WalkTo(target);
					EnemyManager.inst.RegisterPathReceived();
				}
			}
		}
	}
	
	/// <summary>
	/// On the owner: a far target or a blocked climb ray leads to a repath (a successful WalkTo
	/// switches to pathfinding), and attack range leads to Attacking. A target below and within 0.5
	/// horizontally stops movement. Then the Attacking combat state or an ignored holding pattern
	/// walks straight in, while Holding strafes.
	/// </summary>
	protected virtual void State_CombatSteering()
	{
		if(_pview.isMine)
		{
			if(behaviourData.behaviourType == BehaviourType.Defend)
			{
				UpdateLineOfSight();
			}
			float usePathfindingRange = rangeToUsePathfinding;
			if(!ignoreHoldingPattern && combatState == CombatState.Holding)
			{
				usePathfindingRange = pathfindingRangeWhileCombatHolding;
			}
			// For a melee unit inside rangeToUsePathfinding, the else branch hands over to
			// Attacking once range drops below meleeAttackRange.
			if(rangeFromTarget >= usePathfindingRange || hitObstacleTimer > 0.1f)
			{
				if(targetController != null)
				{
					bool canMove = false;
					Vector3 target = targetController.GetTargetPosition(out canMove);
					if(canMove)
					{
						currentTarget = target;
						WalkTo(target);
					}
					EnemyManager.inst.RegisterPathReceived();
					nextPathTime = Time.time + pathFrequency;
					return;
				}
			}else if(rangeFromTarget < ((combatType == CombatType.Melee) ? meleeAttackRange : rangedAttackRange))
			{
				SwitchAIState(EnemyStates.Attacking);
				return;
			}
			if(targetController != null)
			{
				// Compares positions on the target's height, so standing right above a lower
				// target counts as arrived.
				if(targetController._transform.position.y < _transform.position.y)
				{
					Vector3 cachedPos = _transform.position;
					cachedPos.y = targetController._transform.position.y;
					float dist = Vector3.Distance(cachedPos, targetController._transform.position);
					if(dist < 0.5f)
					{
						 moved = false;
						 running = false;
						 return;
					}
				}
			}
		}
		// Approach mode: face the target and walk forward, nudging sideways away from tiles on
		// either front diagonal.
		if(combatState == CombatState.Attacking || ignoreHoldingPattern)
		{
			_animator.SetInteger(animWalkDirection, 0);
			// Each diagonal is (right + forward) × 0.5 with length about 0.71, and the rays along
			// them reach 0.5 units.
			Vector3 rightTest = (_transform.right + _transform.forward) * 0.5f;
				Vector3 leftTest = (-_transform.right + _transform.forward) * 0.5f;
				// The side rays run every fifth frame, or every frame while a bump-head warning is
				// set.
				if(goingToBumpHead || (Time.frameCount % 5 == 0))
				{
					if(Physics.Raycast(_collider.bounds.center, rightTest, 0.5f, tileMask))
					{
						sidewaysMove = -1f;
					}
					else if(Physics.Raycast(_collider.bounds.center, leftTest, 0.5f, tileMask))
					{
						sidewaysMove = 1f;
					}
					else
					{
						sidewaysMove = 0f;
						bumpHeadCounter = Mathf.Clamp(bumpHeadCounter - 1, 0, 30);
					}
					if(sidewaysMove == 0f)
					{
						moveDampen = Mathf.Clamp(moveDampen + Time.deltaTime, 0.1f, 1f );
					}else{
						moveDampen = Mathf.Clamp(moveDampen - Time.deltaTime * 2f, 0.1f, 1f );
					}
				}
			Vector3 targetPos = Vector3.zero;
			if(targetController != null)
			{
				targetPos = new Vector3(targetController._transform.position.x, _transform.position.y, targetController._transform.position.z);
				if(leading)
				{
					targetPos += targetController._transform.forward;
				}
			}
			if(smoothSteerRotation)
			{
				_transform.rotation = Quaternion.RotateTowards(_transform.rotation, Quaternion.LookRotation(targetPos-_transform.position), rotationSpeed * 120f * Time.deltaTime);
			}else{
				_transform.LookAt(targetPos);
			}
			
			//Now move
			if(!defending)
			{
				// Forward step = forward × moveMulti × deltaTime × moveDampen. With moveMulti 2
				// and moveDampen 0.5 at 60 fps that is about 0.017 units; the side nudge is a
				// fixed 0.033 of a diagonal per frame.
				Vector3 movement = _transform.forward * moveMulti * Time.deltaTime * moveDampen;
				Vector3 sideMove = Vector3.zero;
				if(sidewaysMove < 0)
				{
					sideMove = leftTest * 0.033f;
				}else if(sidewaysMove > 0){
					sideMove = rightTest * 0.033f;
				}
				if(goingToBumpHead)
				{
					bumpHeadCounter++;
					if(bumpHeadCounter > 20)
					{
						bumpHeadCounter = 0;
					}
				}
				
				if(moveBlockTimer > 0)
				{
					moveBlockTimer = Mathf.Clamp(moveBlockTimer - Time.deltaTime, 0 ,1);
				}else{
					_transform.Translate(movement + sideMove, Space.World);
				}
				moved = true;
			}
			waiting = false;
		}else{
			// Lets just wait
			sidewaysMove = 0f;
			// Holding mode. When the timer expires the strafe direction flips, and with a 40% roll
			// (always while Enraged) the unit stops and taunts instead, skipping the strafe this
			// frame. Brigands always use the first taunt.
			if(Time.time > nextDirectionChange)
			{
				moveDirection = !moveDirection;
				nextDirectionChange = Time.time + Random.Range(5f,15f);
				if(Random.Range(0,10) > 5 || HasEffect(EffectType.Enraged))
				{
					_rigidbody.velocity = Vector3.zero;
					int anim = anims_Taunt[Random.Range(0, anims_Taunt.Length)];
					if(analyticKey == EnemyAnalyticsKey.Brigand)
					{
						anim = anims_Taunt[0];
					}
					_animator.CrossFade(anim, 0.1f);
					if(NM.inst.isOnlineGame && !NM.inst.inTransition)
					{
						_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anim, 0.2f, 0, 0f);
					}
					if(!isDead && tauntSoundFX != null)
					{
						SoundManager.inst.PlayProximityClipAtPos(tauntSoundFX, _transform.position, 1f, 1 + Random.Range(-0.1f, 0.1f));
					}
					return;
				}
			}else{
				// Before the timer expires, a tile within 0.5 to the side, or no floor within 0.8
				// below a point 0.5 to the side, flips direction early.
				if(Physics.Raycast(_collider.bounds.center, (moveDirection) ? _transform.right : -_transform.right, 0.5f, tileLayerMask))
				{
					moveDirection = !moveDirection;
					nextDirectionChange = Time.time + Random.Range(5f,10f);
				}else if(!Physics.Raycast(_collider.bounds.center + ((moveDirection) ? _transform.right * 0.5f : -_transform.right * 0.5f), -Vector3.up, 0.8f, tileLayerMask)){
					moveDirection = !moveDirection;
					nextDirectionChange = Time.time + Random.Range(5f,10f);
				}
			}
			// Strafe velocity is side × deltaTime × 50, about 0.83 units per second at 60 fps.
			_rigidbody.velocity = ((moveDirection) ? _transform.right : -_transform.right) * Time.deltaTime * 50f;
			
			if(targetController != null)
			{
				Vector3 levelled = new Vector3(targetController._transform.position.x, _transform.position.y, targetController._transform.position.z);
				_transform.LookAt(levelled);
			}
			moved = false;
			running = false;
		}
	}
	
	/// <summary>
	/// On the owner it falls back to steering once the target is out of attack range and the 0.5 s
	/// entry grace has passed. It faces the target, attacks when the timer allows and it is not
	/// defending, and melee units that are not attacking slide toward their open offset around the
	/// target.
	/// </summary>
	protected virtual void State_Attacking()
	{
		if(_pview.isMine)
		{
			if(rangeFromTarget > ((combatType == CombatType.Melee) ? meleeAttackRange : rangedAttackRange) && nextSwitchState < Time.time)
			{
				SwitchAIState(EnemyStates.CombatSteering);
				return;
			}
		}
		if(targetController != null)
		{
			_transform.LookAt(new Vector3(targetController._transform.position.x, _transform.position.y, targetController._transform.position.z));
			if(alwaysMoving)
			{
				Vector3 movement = _transform.forward * moveMulti * Time.deltaTime * moveDampen;
				_transform.Translate(movement, Space.World);
				moved = true;
			}
		}
		if(running)
		{
			running = false;
		}
		// In Holding, if there is floor 0.5 behind and 0.8 below, a jump-back animation plays and
		// input is blocked for the rest of this state update.
		if(combatState == CombatState.Holding && !ignoreHoldingPattern && !blockInput)
		{
			if(Physics.Raycast(_collider.bounds.center + (-_transform.forward * 0.5f), -Vector3.up, 0.8f, tileMask))
			{
				int anim = anim_JumpBack[Random.Range(0, anim_JumpBack.Length)];
				_animator.Play(anim, 0, 0f);
				if(NM.inst.isOnlineGame && !NM.inst.inTransition)
				{
					_pview.RPC("Network_PlayAnimation", PhotonTargets.Others, anim);
				}
				blockInput = true;
				return;
			}
		}
		if(Time.time > nextAttackTime && !defending)
		{
			StartAttack();
		}
		// MoveTowards with deltaTime as the step moves the unit at 1 unit per second.
		// WalkDirection reports walking only while the gap exceeds 0.005.
		if(combatType == CombatType.Melee && !attacking && !ignoreHoldingPattern)
		{
 			if(targetCombatOffset != Vector3.zero)
			{
				
				if(targetController != null)
				{
					Vector3 clear = Vector3.MoveTowards(_transform.position, targetController._transform.position + targetCombatOffset * (meleeAttackRange * .9f), Time.deltaTime);
					clear.y = _transform.position.y;
					float distance = (_transform.position - clear).magnitude;
					if(distance > 0.005f)
					{
						_animator.SetInteger(animWalkDirection, 1);
					}else{
						_animator.SetInteger(animWalkDirection, 0);
					}
					_transform.position = clear;
				}

			}else{
				_animator.SetInteger(animWalkDirection, 0);
				if(targetController != null)
				{
					targetCombatOffset = targetController.GetOpenTargetOffset(this);
				}
			}
		}
	}
	
	/// <summary>
	/// With a target it uses the same wake rules as Idle but returns after switching. Otherwise it
	/// walks the waypoint list. Loop with 3 points visits 0,1,2, then the marker (-1), then 0
	/// again. PingPong visits 0,1,2,1,0, then the marker, then 0. With a single waypoint it
	/// alternates between that point and the marker.
	/// </summary>
	private void State_Patrolling()
	{
		if(targetController != null)
		{
			UpdateLineOfSight();
			if(targetInSight || rangeFromTarget < awakeCollider.radius * 0.3f)
			{
				if(rangeFromTarget < ((combatType == CombatType.Melee) ? meleeAttackRange : rangedAttackRange * 1.1f))
				{
					SwitchAIState(EnemyStates.Attacking);
					return;
				}else if(rangeFromTarget > rangeToUsePathfinding)
				{
					bool canMove = false;
					Vector3 target = targetController.GetTargetPosition(out canMove);
					if(canMove)
					{
						SwitchAIState(EnemyStates.CombatPathfinding);
						currentTarget = target;
						WalkTo(target);
						EnemyManager.inst.RegisterPathReceived();
						return;
					}
				}else if(rangeFromTarget < rangeToUsePathfinding && rangeFromTarget > meleeAttackRange)
				{
					SwitchAIState(EnemyStates.CombatSteering);
					return;
				}
			}
		}
		running = false;
		// The first waypoint is requested only when there is no path, and only if patrolPoint is
		// inside pathPositions.
		if(path == null && !fetchingPath && behaviourData != null && behaviourData.pathPositions != null && patrolPoint < behaviourData.pathPositions.Count)
		{
			currentTarget = behaviourData.pathPositions[patrolPoint];
			WalkTo(currentTarget);
			EnemyManager.inst.RegisterPathReceived();
			
			if(path == null || path.Count == 0)
			{
				moved = false;
			}
		}
		if(path != null)
		{
			if(pathIndex < pathLength)
			{
				FollowPath(moveMulti, out moved);
			}else if(!fetchingPath){
				// Waypoints advance against behaviourData.pathLength, while the marker fallback
				// checks pathPositions.Count.
				bool reset = true;
				if(behaviourData.patrolType == PatrolType.Loop)
				{
					if(isSelected)
					{
						Debug.Log("Completed a section of my loop patrol. My index is: " + patrolPoint);
					}
					if(patrolPoint < behaviourData.pathLength-1)
					{
						patrolPoint++;
						reset = false;
					}else{
						reset = true;
					}
				}else if(behaviourData.patrolType == PatrolType.PingPong){
					if(reversed && patrolPoint > 0)
					{
						patrolPoint--;
						if(patrolPoint < 0)
						{
							reset = true;
						}else{
							reset = false;
						}
					}else if(!reversed && patrolPoint < behaviourData.pathLength-1)
					{
						patrolPoint++;
						reset = false;
					}else{
						reset = true;
					}
				}
				if(reset)
				{
					if(isSelected)
					{
						Debug.Log("At the end of the path");
					}
					if(behaviourData.patrolType == PatrolType.Loop)
					{
						patrolPoint = -1;
					}else if(behaviourData.patrolType == PatrolType.PingPong){
						reversed = !reversed;
						if(reversed)
						{
							patrolPoint--;
						}else{
							patrolPoint = -1;
						}
					}
				}
				// patrolPoint -1, or any index past the list, means walking back to the marker's
				// position.
				if(behaviourData.patrolType == PatrolType.Loop)
				{
					if(patrolPoint == -1 || patrolPoint >= behaviourData.pathPositions.Count)
					{
						currentTarget = parentMarker.transform.position;
					}else if(patrolPoint < behaviourData.pathPositions.Count && behaviourData.pathPositions.Count > 0)
					{
						currentTarget = behaviourData.pathPositions[patrolPoint];
					}
				}else if(behaviourData.patrolType == PatrolType.PingPong){
					// With one waypoint, patrolPoint is pinned to 0 and reversed alone chooses
					// between that point and the marker.
					if(behaviourData.pathPositions.Count > 1)
					{
						if(patrolPoint == -1 || patrolPoint >= behaviourData.pathPositions.Count)
						{
							currentTarget = parentMarker.transform.position;
						}else if(patrolPoint < behaviourData.pathPositions.Count && behaviourData.pathPositions.Count > 0)
						{
							currentTarget = behaviourData.pathPositions[patrolPoint];
						}
					}else{
						patrolPoint = 0;
						if(reversed || patrolPoint >= behaviourData.pathPositions.Count)
						{
							currentTarget = parentMarker.transform.position;
						}else if(patrolPoint < behaviourData.pathPositions.Count && behaviourData.pathPositions.Count > 0)
						{
							currentTarget = behaviourData.pathPositions[patrolPoint];
						}
					}
				}
				WalkTo(currentTarget);
				EnemyManager.inst.RegisterPathReceived();
			}
		}
	}
	
	/// <summary>
	/// Sight here is a single linecast against tileMask every 1.5 s, and switching state does not
	/// return, so the wander logic still runs this frame. Between random walks it waits 5 to 15 s.
	/// A path counts as finished once the index reaches its last point.
	/// </summary>
	private void State_Wandering()
	{
		if(targetController != null)
		{
			if(nextSightCheck < Time.time)
			{
				targetInSight = !Physics.Linecast(_collider.bounds.center, targetController._collider.bounds.center, tileMask);
				nextSightCheck = Time.time + 1.5f;
			}
			if(targetInSight || rangeFromTarget < awakeCollider.radius * 0.3f)
			{
				if(rangeFromTarget < ((combatType == CombatType.Melee) ? meleeAttackRange : rangedAttackRange * 1.1f))
				{
					SwitchAIState(EnemyStates.Attacking);
				}else if(rangeFromTarget > rangeToUsePathfinding)
				{
					bool canMove = false;
					Vector3 target = targetController.GetTargetPosition(out canMove);
					if(canMove)
					{
						SwitchAIState(EnemyStates.CombatPathfinding);
						currentTarget = target;
						WalkTo(target);
						EnemyManager.inst.RegisterPathReceived();
					}
				}else if(rangeFromTarget < rangeToUsePathfinding && rangeFromTarget > meleeAttackRange)
				{
					SwitchAIState(EnemyStates.CombatSteering);
				}
			}
		}
		running = false;
		if(path == null && !fetchingPath)
		{
			if(waitTimer > 0)
			{
				waitTimer -= Time.deltaTime;
				moved = false;
			}else{
				waitTimer = Random.Range(5f, 15f);
				WalkToRandom();
			}
		}
		
		if(path != null)
		{
			if(pathIndex < pathLength-1)
			{
				FollowPath(moveMulti, out moved);
			}else if(!fetchingPath){
				if(waitTimer > 0)
				{
					waitTimer -= Time.deltaTime;
					moved = false;
				}else{
					waitTimer = Random.Range(5f, 15f);
					WalkToRandom();
				}
			}
		}
	}
	
	/// <summary>
	/// Asks for a path away from the target whenever it has none. At the end of a path, a target
	/// beyond 1.2 × awake radius is dropped; otherwise the unit waits 1 to 3 s and flees again.
	/// </summary>
	protected virtual void State_Fleeing()
	{
		running = false;
		
		if(path == null && !fetchingPath)
		{
			// Calculate a path away from the enemy
			GetFleePath();
		}

		if(path != null)
		{
			if(pathIndex < pathLength-1)
			{
				FollowPath(moveMulti, out moved);
			}else if(!fetchingPath){
				if(targetController != null)
				{
					if(Vector3.Distance(_transform.position, targetController._transform.position) > awakeCollider.radius * 1.2f)
					{
						DeregisterCharacter(targetController);
					}else if(targetController != null){
						if(waitTimer > 0)
						{
							waitTimer -= Time.deltaTime;
							moved = false;
						}else{
							waitTimer = Random.Range(1f, 3f);
							GetFleePath();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Uses the same wake rules as Wandering. On its marker's tile it stands still and turns toward
	/// startRot at 150° per second. Off the tile it paths back to the tile's top centre, clearing
	/// the finished path so a new one is asked for if still away.
	/// </summary>
	private void State_Defending()
	{
		if(targetController != null)
		{
			if(nextSightCheck < Time.time)
			{
				targetInSight = !Physics.Linecast(_collider.bounds.center, targetController._collider.bounds.center, tileMask);
				nextSightCheck = Time.time + 1.5f;
			}
			if(targetInSight || rangeFromTarget < awakeCollider.radius * 0.3f)
			{
				if(rangeFromTarget < ((combatType == CombatType.Melee) ? meleeAttackRange : rangedAttackRange * 1.1f))
				{
					SwitchAIState(EnemyStates.Attacking);
				}else if(rangeFromTarget > rangeToUsePathfinding)
				{
					bool canMove = false;
					Vector3 target = targetController.GetTargetPosition(out canMove);
					if(canMove)
					{
						SwitchAIState(EnemyStates.CombatPathfinding);
						currentTarget = target;
						WalkTo(target);
						EnemyManager.inst.RegisterPathReceived();
					}
				}else if(rangeFromTarget < rangeToUsePathfinding && rangeFromTarget > meleeAttackRange)
				{
					SwitchAIState(EnemyStates.CombatSteering);
				}
			}
		}
		// The tile is compared by reference, and currentTile only refreshes every 0.5 to 1 s.
		if(currentTile == parentMarker.tile)
		{
			moved = false;
			_transform.rotation = Quaternion.RotateTowards(_transform.rotation, Quaternion.Euler(0f, behaviourData.startRot, 0f), Time.deltaTime * 150f);
		}else{
			running = false;
			if(path == null && !fetchingPath)
			{
				WalkTo(parentMarker.tile._centerTop);
			}
			if(path != null)
			{
				if(pathIndex < pathLength)
				{
					FollowPath(moveMulti, out moved);
				}else{
					path = null;
				}
			}
		}
	}
	
	/// <summary>
	/// Follows the path to its last point, then stops pathfinding and goes straight to Attacking.
	/// </summary>
	private void State_ForceWalking()
	{
		if(path != null)
		{
			if(pathIndex < pathLength-1)
			{
				FollowPath(moveMulti, out moved);
			}else{
				moved = false;
				usingPathfinding = false;
				SwitchAIState(EnemyStates.Attacking);
			}
		}
	}
	#endregion

	/// <summary>
	/// Resets the state timer, turns any request into Fleeing while a Flee effect is active, and
	/// clears attacking when leaving Attacking. Defend units get Defending instead of Idle. Then
	/// the new state's entry actions run, and the owner broadcasts the state online.
	/// </summary>
	public virtual void SwitchAIState(EnemyStates newState)
	{
		timeInCurrentState = 0f;
		if(isSelected)
		{
			Debug.Log("Switching to" + newState);
		}
		if(HasEffect(EffectType.Flee))
		{
			newState = EnemyStates.Fleeing;
		}
		switch (state)
		{
			case EnemyStates.Idle:
				break;
			case EnemyStates.CombatPathfinding:
				break;
			case EnemyStates.CombatSteering:
				break;
			case EnemyStates.Attacking:
				attacking = false;
				break;
			case EnemyStates.Defending:
				break;
		}
		if(behaviourData.behaviourType == BehaviourType.Defend)
		{
			if(newState == EnemyStates.Idle)
			{
				newState = EnemyStates.Defending;
			}
		}
		state = newState;
		switch (state)
		{
			case EnemyStates.Idle:
				moved = false;
				break;
			case EnemyStates.CombatPathfinding:
				if(targetController != null)
				{
					rangeFromTarget = Vector3.Distance(_transform.position, targetController._transform.position);
					// Random.Range(0,10) > 2 passes for 3 to 9, so a unit that may run and is more
					// than 2.5 away runs 70% of the time.
					if(Random.Range(0,10) > 2 && canRun && rangeFromTarget > 2.5f)
					{
						running = true;
					}
				}
				break;
			case EnemyStates.CombatSteering:
				if(targetController != null)
				{
					rangeFromTarget = Vector3.Distance(_transform.position, targetController._transform.position);
					if(Random.Range(0,10) > 2 && canRun && rangeFromTarget > 2.5f)
					{
						running = true;
					}
				}
				if(Random.Range(0,10) >= 5 && !ignoreHoldingPattern)
				{
					leading = true;
				}else{
					leading = false;
				}
				break;
			case EnemyStates.Attacking:
				nextSwitchState = Time.time + 0.5f;
				break;
			case EnemyStates.Fleeing:
				path = null;
				waitTimer = 0f;
				break;
			case EnemyStates.Defending:
				_transform.rotation = Quaternion.Euler(0f, behaviourData.startRot, 0f);
				break;
		}
		// Receivers apply the state through their own SwitchAIState, so the Flee and Defend
		// overrides run there too. Because they do not own the view, they do not send it on.
		if(_pview.isMine)
		{
			if(NM.inst.isOnlineGame && _pview.isMine)
			{
				_pview.RPC("NetworkUpdateState", PhotonTargets.Others, (int)state);
			}
		}
	}
	#region MOVEMENT
	[RPC]
	public void Network_Teleport(float x, float y, float z)
	{
		_transform.position = new Vector3(x, y, z);
	}
	
	/// <summary>
	/// Turns toward seekPos on the horizontal plane and walks forward by moveMulti × deltaTime. A
	/// point counts as reached when the squared distance drops below 0.045 × moveMulti (a quarter
	/// of that in Defending). With moveMulti 2 that is 0.09, so within 0.3 units. The parameters
	/// shadow the fields of the same names.
	/// </summary>
	protected void FollowPath(float moveMulti, out bool moved)
	{
		seekPos.y = _transform.position.y;
		
		moved = false;
		Vector3 fixedPos = seekPos;
		fixedPos.y = _transform.position.y;
		Vector3 look = (fixedPos - _transform.position).normalized;
		if(look != Vector3.zero)
		{
			if(smoothSteerRotation)
			{
				_transform.rotation = Quaternion.RotateTowards(_transform.rotation, Quaternion.LookRotation(look), rotationSpeed * 120f * Time.deltaTime);
			}else{
				_transform.rotation = Quaternion.Lerp(_transform.rotation, Quaternion.LookRotation(look), Time.deltaTime * rotationSpeed);
			}
		}
		_transform.Translate(_transform.forward * moveMulti * Time.deltaTime, Space.World);
		distMag = (seekPos - _transform.position).sqrMagnitude;
		// Each state passes the moveMulti field here, so the arrival radius grows with speed.
		float dampingFactor = 0.045f * moveMulti;
		if(state == EnemyStates.Defending)
		{
			dampingFactor *= 0.25f;
			
		}
		// When the next point is over 0.1 lower and within about 0.55 horizontally (0.3 squared),
		// the unit is pushed down at twice its speed so it does not hang over a drop.
		if(seekPos.y < _transform.position.y - 0.1f && distMag < 0.3f)
		{
			_transform.Translate(Vector3.up * -Time.deltaTime * moveMulti * 2f);
		}
		if(distMag < (dampingFactor))
		{
			pathIndex++;
			
			if(pathIndex > pathLength - 1)
			{
				usingPathfinding = false;
				moved = false;
			}else{
				seekPos = path[pathIndex];
				seekPos.y = _transform.position.y;
				moved = true;
				distMag = (seekPos - _transform.position).sqrMagnitude;
				
				// If the next point is more than about 1.73 away (3 squared) and the current
				// teleporter accepts the rigidbody, that point is skipped and input is blocked.
				if(currentTeleporter != null && distMag > 3f && currentTeleporter.Teleport(_rigidbody))
				{
					pathIndex++;
					if(pathIndex < pathLength - 1)
					{
						seekPos = path[pathIndex];
					}
					blockInput = true;
				}
			}
		}else{
			moved = true;
			if(currentTeleporter != null && distMag > 3f && currentTeleporter.Teleport(_rigidbody))
			{
				pathIndex++;
				if(pathIndex < pathLength - 1)
				{
					seekPos = path[pathIndex];
				}
				blockInput = true;
			}
		}
	}
	
	/// <summary>
	/// The request is synchronous. On success the path state is reset and the failure backoff
	/// returns to 1 s. On failure only a retry time is set, and failedPaths is left unchanged.
	/// </summary>
	public void WalkToRandom()
	{
		if(fetchingPath || !canPathfind)
		{
			return;
		}
		if(Time.time < nextPathFailTime)
		{
			return;
		}
		fetchingPath = true;
		EnemyManager.inst.RegisterPathReceived();
		path = FeatherPath.inst.RandomPath(_transform.position, 5f,2f);
		if(path != null && path.Count > 0)
		{
			currentTarget = path.Last();
			failedPaths = 0;
			pathResetTime = 1f;
			pathLength = path.Count;
			pathIndex = 0;
			distMag = 0f;
			seekPos = path[0];
			usingPathfinding = true;
			waiting = false;
		}else{
			nextPathFailTime = Time.time + pathResetTime + Random.Range(0f, pathResetTime * 0.5f);
		}
		fetchingPath = false;
	}
	
	/// <summary>
	/// Asks FeatherPath.Avoid for a path away from the current target's position, with distance 5
	/// and spread 2; with no target nothing happens.
	/// </summary>
	public void GetFleePath(){
		if(fetchingPath || !canPathfind)
		{
			return;
		}
		if(Time.time < nextPathFailTime)
		{
			return;
		}
		if(targetController == null || EnemyManager.inst == null || FeatherPath.inst == null || _transform == null)
		{
			return;
		}
		
		fetchingPath = true;
		EnemyManager.inst.RegisterPathReceived();
		path = FeatherPath.inst.Avoid(_transform.position, targetController._transform.position,5f,2f);
		
		if(path != null && path.Count > 0)
		{
			currentTarget = path.Last();
			failedPaths = 0;
			pathResetTime = 1f;
			pathLength = path.Count;
			pathIndex = 0;
			distMag = 0f;
			seekPos = path[0];
			usingPathfinding = true;
			waiting = false;
		}else{
			nextPathFailTime = Time.time + pathResetTime + Random.Range(0f, pathResetTime * 0.5f);
		}
		fetchingPath = false;
	}

	/// <summary>
	/// Same as the other overload but avoids an arbitrary point. It still returns early when there
	/// is no current target.
	/// </summary>
	public void GetFleePath(Vector3 avoid, float distance = 5f, float spread = 2f)
	{
		if(fetchingPath || !canPathfind)
		{
			return;
		}
		if(Time.time < nextPathFailTime)
		{
			return;
		}
		if(targetController == null || EnemyManager.inst == null || FeatherPath.inst == null || _transform == null)
		{
			return;
		}
		
		fetchingPath = true;
		EnemyManager.inst.RegisterPathReceived();
		path = FeatherPath.inst.Avoid(_transform.position, avoid, distance,spread);
		
		if(path != null && path.Count > 0)
		{
			currentTarget = path.Last();
			failedPaths = 0;
			pathResetTime = 1f;
			pathLength = path.Count;
			pathIndex = 0;
			distMag = 0f;
			seekPos = path[0];
			usingPathfinding = true;
			waiting = false;
		}else{
			nextPathFailTime = Time.time + pathResetTime + Random.Range(0f, pathResetTime * 0.5f);
		}
		fetchingPath = false;
	}
	
	/// <summary>
	/// After a successful request, a first point equal to the current tile's node is dropped when
	/// the path has more than two points. Unless roaming or defending, the unit switches to
	/// CombatPathfinding on the owner. On failure the retry is backed off, and a wounded unit whose
	/// last attacker holds a ranged weapon flees instead.
	/// </summary>
	public void WalkTo(Vector3 pos)
	{
		if(fetchingPath || !canPathfind)
		{
			return;
		}
		if(Time.time < nextPathFailTime)
		{
			return;
		}
		if(EnemyManager.inst == null || FeatherPath.inst == null)
		{
			return;
		}
		fetchingPath = true;
		EnemyManager.inst.RegisterPathReceived();
		// The third argument turns true from the third consecutive failure onward (failedPaths >
		// 2).
		path = FeatherPath.inst.FindPath(_transform.position, pos, (failedPaths > 2));
		
		if(path != null && path.Count > 0)
		{
			if(isSelected)
			{
				Debug.Log("received a path with points: " + path.Count);
				for(int i = 0; i < path.Count; i++)
				{
					Debug.DrawLine(path[i], path[Mathf.Clamp(i+1, 0, path.Count-1)]);
				}
			}
			UpdateCurrentTile(true);
			if(currentTile != null)
			{
				if(currentTile._node == null)
				{
					currentTile.CheckNode();
				}
				// The current tile is refreshed first with force, so the comparison uses the tile
				// under the unit now.
				if(currentTile._node != null && path.Count > 2)
				{
					if(CompareVector(path[0], currentTile._node.position))
					{
						if(isSelected)
						{
							Debug.LogWarning("Removed the first position");
						}
						path.RemoveAt(0);
					}
				}
			}
			failedPaths = 0;
			pathResetTime = 1f;
			pathLength = path.Count;
			pathIndex = 0;
			distMag = 0f;
			seekPos = path[0];
			usingPathfinding = true;

			if(_pview.isMine)
			{
				if(state != EnemyStates.Patrolling && state != EnemyStates.Wandering && state != EnemyStates.Fleeing && state != EnemyStates.Defending)
				{
					SwitchAIState(EnemyStates.CombatPathfinding);
				}
			}
			waiting = false;
		}else{
			if(isSelected)
			{
				Debug.LogError("Failed a path - " + gameObject.name);
			}
			// Each failure delays the next request by 1 to 1.5 s at the base pathResetTime.
			failedPaths++;
			nextPathFailTime = Time.time + pathResetTime + Random.Range(0f, pathResetTime * 0.5f);
			if(Health < startHealth && lastAttacker != null && lastAttacker.currentRightWeapon.isRanged)
			{
				SwitchAIState(EnemyStates.Fleeing);
				failedPaths = 0;
			}
		}
		fetchingPath = false;
	}
	/// <summary>
	/// Component-wise Mathf.Approximately, so tiny float differences still count as the same point.
	/// </summary>
	private bool CompareVector(Vector3 vectorA, Vector3 vectorB) {
        return Mathf.Approximately(vectorA.x, vectorB.x) && Mathf.Approximately(vectorA.y, vectorB.y) && Mathf.Approximately(vectorA.z, vectorB.z);
	}
	
	/// <summary>
	/// Casts straight down from 0.25 in front of the collider centre and reports whether anything
	/// was hit.
	/// </summary>
	public bool CheckWalkability()
	{ 
		bool canCheck = false;
		RaycastHit hit;
		if(Physics.Raycast(_collider.bounds.center + _transform.forward * 0.25f, -Vector3.up, out hit, (int)jumpRaycastLayerMask))
		{
			canCheck = true;
		}
		return canCheck; 
	}
	
	/// <summary>
	/// Lifts the unit by jumpHeight per second with gravity off and position frozen on the
	/// rigidbody. LateUpdate restores gravity and constraints once CheckClimb stops passing on a
	/// moving frame.
	/// </summary>
	public void ClimbCharacter()
	{
		if(isSelected)
		{
			Debug.Log("Jumping");
		}
		_transform.Translate(Vector3.up * jumpHeight * Time.deltaTime, Space.Self);
		_rigidbody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
		_rigidbody.useGravity = false;
	}
	/// <summary>
	/// -1 means the Tile layer index has not been looked up yet; it is filled on the first
	/// CheckClimb.
	/// </summary>
	private int tileLayer = -1;
	private float tileClimbDistance = 0.67f;
	/// <summary>
	/// Casts forward 0.3 from 0.2 above the collider bottom and measures the hit tile's top against
	/// the unit's feet. Above 1.1 is blocked; 0.7 to 1.1 starts a high climb on Level or Bridge
	/// tiles; 0.7 or lower returns true for a step climb. A hit that is not a tile builds up the
	/// obstacle timer.
	/// </summary>
	public bool CheckClimb()
	{
		if(tileLayer == -1)
		{
			tileLayer = LayerMask.NameToLayer("Tile");
		}
		Vector3 centerPos = _collider.bounds.center;
		centerPos.y = _collider.bounds.min.y + climbRaycastHeight;
		RaycastHit hit;
		if(Physics.Raycast(centerPos, _transform.forward, out hit, climbRaycastLength, jumpRaycastLayerMask))
		{
			if(hit.collider.gameObject.layer == tileLayer)
			{
				Tile t = hit.collider.GetComponent<Tile>();
				if(t == null)
				{
					if(hit.transform.parent != null)
					{
						t = hit.transform.parent.GetComponent<Tile>();
					}
				}
				if(t != null)
				{
					if(t._blockedByProp == null || !t._blockedByProp.blocksClimb)
					{
						// For example, feet at 0 and tile top at 0.9 start a high climb, 0.5 is a
						// step, and 1.5 counts as bumping the head.
						float height = t._centerTop.y - _transform.position.y;
						if(height > 1.1f)
						{
							hitObstacleTimer += Time.deltaTime;
							goingToBumpHead = true;
						}
						else if(height > 0.7f)
						{
							if(!highClimbing && !blockInput && (t._Type == TileType.Level || t._Type == TileType.Bridge))
							{
								hitObstacleTimer = 0f;
								HighClimb(t);
								goingToBumpHead = false;
							}else{
								hitObstacleTimer += Time.deltaTime;
								goingToBumpHead = true;
							}
						}else{
							goingToBumpHead = false;
							return true;
						}
					}
				}
			}else{
				hitObstacleTimer += Time.deltaTime;
			}
		}else{
			hitObstacleTimer = Mathf.Clamp(hitObstacleTimer - Time.deltaTime * 2f, 0f, 10f);
			goingToBumpHead = false;
		}
		return false;
	}

	/// <summary>
	/// Owner only. It starts the climb locally and, online, sends the same arguments so other
	/// copies snap to the same start position.
	/// </summary>
	protected virtual void HighClimb(Tile t)
	{
		if(_pview.isMine)
		{
			Vector3 currentPos = _transform.position;
			StartCoroutine(ProcessHighClimb_BadGuy(t._centerTop, t._transform.forward, currentPos));
			if(NM.inst.isOnlineGame && !NM.inst.inTransition)
			{
				_pview.RPC("ProcessHighClimb_BadGuy", PhotonTargets.Others, t._centerTop, t._transform.forward, currentPos);
			}
		}
	}

	/// <summary>
	/// Skips if already climbing or if the animator is already detached. It snaps facing to the
	/// nearest of 0, 90, 180 or 270 (100° becomes 90); exactly 45, 135, 225 or 315 keep their
	/// angle. The body moves tileClimbDistance forward onto the tile top while the detached
	/// animator plays the climb. It then waits for OnFinishedHighClimb or the time limit, 2 s or 6
	/// s for the two listed types, and puts the body where the animation ended.
	/// </summary>
	[RPC]
	private IEnumerator ProcessHighClimb_BadGuy(Vector3 centreTop, Vector3 tileForward, Vector3 currentPos)
	{
		if(highClimbing || _animator.transform.parent == null)
		{
			yield break;
		}
		_transform.position = currentPos;
		if(!humanoidClimb)
		{
			resetPos = climbResetBone.localPosition;
		}
		highClimbing = true;
		blockInput = true;
		Vector3 initial = centreTop;
		initial.y = _transform.position.y;
		_transform.LookAt(initial, Vector3.up);
		Vector3 startEuler = _transform.eulerAngles;
		Vector3 newEuler = startEuler;
		if(startEuler.y > 315f || startEuler.y < 45f)
		{
			newEuler.y = 0f;
		}else if(startEuler.y > 45f && startEuler.y < 135f)
		{
			newEuler.y = 90f;
		}else if(startEuler.y > 135f && startEuler.y < 225f)
		{
			newEuler.y = 180f;
		}else if(startEuler.y > 225f && startEuler.y < 315f)
		{
			newEuler.y = 270f;
		}
		_transform.localEulerAngles = newEuler;
		if(humanoidClimb)
		{
			_animator.applyRootMotion = true;
		}
		// The animator is detached so its root motion moves the model apart from the body. The
		// body is moved to match once the climb ends.
		climbParent = _animator.transform.parent;
		_animator.transform.parent = null;
		_animator.CrossFade(anim_HighClimb, 0.2f);
		float climbTimer = 0f;
		float timeLimit = 2f;
		if(analyticKey == EnemyAnalyticsKey.MummyMelee || analyticKey == EnemyAnalyticsKey.RockGolemMelee)
		{
			timeLimit = 6f;
		}
		Vector3 climbPos = _transform.position + _transform.forward * tileClimbDistance;
		climbPos.y = centreTop.y;
		_transform.position = climbPos;
		while(highClimbing && climbTimer < timeLimit)
		{
			climbTimer += Time.deltaTime;
			if(climbTimer > timeLimit)
			{
				Debug.LogWarning(name + "ended a climb because it never received an end event");
			}
			yield return null;
		}
		if(climbResetBone == null)
		{
			_transform.position = _animator.rootPosition;
		}else{
			_transform.position = climbTargetObject.position;
		}
		if(humanoidClimb)
		{
			_animator.transform.parent = climbParent;
			_animator.transform.localPosition = Vector3.zero;
			_animator.transform.localEulerAngles = Vector3.zero;
			_animator.applyRootMotion = false;
		}else{
			_animator.transform.parent = climbParent;
			_animator.transform.localPosition = Vector3.zero;
			_animator.transform.localEulerAngles = Vector3.zero;
			climbResetBone.transform.localPosition = resetPos;
			_animator.Play(anim_Idle);
		}
		if(!humanoidClimb)
		{
			_animator.Play(anim_Idle);
			yield return null;
		}
		// OnFinishedHighClimb leaves input blocked; this short coroutine is what releases it 0.1 s
		// later.
		StartCoroutine(BlockInput(0.1f));
	}

	protected virtual void PlayIntroSequence()
	{
		StartCoroutine(ProcessIntroSequence());
	}

	private
	void ToggleHide(bool state)
	{
		for (int i = 0; i < _renderers.Length; i++)
		{
			_renderers[i].enabled = state;
		}
		if(_levelSwitcher != null)
		{
			_levelSwitcher.SetLevel(0);
		}
	}
	
	
	/// <summary>
	/// The animator's children are hidden for the first frame after the spawn clip starts (plus
	/// 0.15 s for zombies), then restored to their recorded active states. Collider and gravity
	/// stay off, and input stays blocked, until FinishedIntro sets introComplete. The animator is
	/// then reattached as after a climb, and collisions with nearby characters are ignored until
	/// the space clears.
	/// </summary>
	private IEnumerator ProcessIntroSequence()
	{
		bool[] originalStates = new bool[_animator.transform.childCount];
		int i = 0;
		foreach(Transform t in _animator.transform)
		{
			originalStates[i] = t.gameObject.activeSelf;
			t.gameObject.SetActive(false);
			i++;
		}
		blockInput = true;
		_collider.enabled = false;
		_rigidbody.useGravity = false;
		if(humanoidClimb)
		{
			_animator.applyRootMotion = true;
		}
		climbParent = _animator.transform.parent;
		_animator.transform.parent = null;
		_animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
		introComplete = false;
		int anim = anim_Intros[Random.Range(0, anim_Intros.Length)];
		_animator.Play(anim);
		if(NM.inst.isOnlineGame && !NM.inst.inTransition)
		{
			_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anim, 0.2f, 0, 0f);
		}
		yield return null;
		if(analyticKey == EnemyAnalyticsKey.Zombie)
		{
			yield return new WaitForSeconds(0.15f);
		}
		i = 0;
		foreach(Transform t in _animator.transform)
		{
			t.gameObject.SetActive(originalStates[i]);
			i++;
		}
		
		while(!introComplete)
		{
			yield return null;
		}
		introComplete = false;
		if(humanoidClimb)
		{
			_transform.position = _animator.rootPosition;
			_animator.transform.parent = climbParent;
			_animator.transform.localPosition = Vector3.zero;
			_animator.transform.localEulerAngles = Vector3.zero;
			_animator.applyRootMotion = false;
		}else{
			_transform.position = climbTargetObject.position;
			_animator.transform.parent = climbParent;
			_animator.transform.localPosition = Vector3.zero;
			_animator.transform.localEulerAngles = Vector3.zero;
			climbResetBone.transform.localPosition = resetPos;
			_animator.Play(anim_Idle);
			if(NM.inst.isOnlineGame && !NM.inst.inTransition)
			{
				_pview.RPC("Network_PlayAnimation", PhotonTargets.Others, anim_Idle);
			}
		}

		if(!humanoidClimb)
		{
			_animator.Play(anim_Idle);
			if(NM.inst.isOnlineGame && !NM.inst.inTransition)
			{
				_pview.RPC("Network_PlayAnimation", PhotonTargets.Others, anim_Idle);
			}
			yield return null;
		}
		_collider.enabled = true;
		_rigidbody.useGravity = true;
		blockInput = false;
		ToggleCharacterCollisions(false);
	}

	
	/// <summary>
	/// With false, it builds a new ignore list: colliders within 1 unit on the temporary ignore
	/// mask, plus characters (only those within 3 of playerDistancePoint when one is given), minus
	/// itself and its summoner. It then ignores collisions with them and starts waiting for free
	/// space. With true, it re-enables collisions with the stored list only.
	/// </summary>
	public void ToggleCharacterCollisions(bool state, Transform playerDistancePoint = null)
	{
		if (LevelManager.inst == null || this._collider == null || _transform == null || EnemyManager.inst == null)
		{
			return;
		}

		if(!state)
		{
			ignoredColliders = new List<Collider>();
			Collider[] nextTo = Physics.OverlapSphere(_transform.position, 1f, (int)EnemyManager.inst.temporaryCollisionIgnoreMask);
			for (int i = 0; i < nextTo.Length; i++)
			{
				ignoredColliders.Add(nextTo[i]);
			}
			
			for (int i = 0; i < LevelManager.inst._characters.Count; i++)
			{
				if (LevelManager.inst._characters[i] != null && LevelManager.inst._characters[i]._collider != null)
				{
					if(playerDistancePoint == null || Vector3.Distance(LevelManager.inst._characters[i]._transform.position, playerDistancePoint.position) < 3f)
					{
						ignoredColliders.Add(LevelManager.inst._characters[i]._collider);
					}
				}
			}
			if(ignoredColliders.Contains(this._collider))
			{
				ignoredColliders.Remove(this._collider);
			}
			if(summonedBy != null && summonedBy._collider != null)
			{
				if(ignoredColliders.Contains(summonedBy._collider))
				{
					ignoredColliders.Remove(summonedBy._collider);
				}
			}
		}
		
		for (int i = 0; i < ignoredColliders.Count; i++)
		{
			if(ignoredColliders[i] != null)
			{
				if(this._collider != null)
				{
					Physics.IgnoreCollision(ignoredColliders[i], this._collider, !state);
				}
			}
		}
		if(!state)
		{
			StartCoroutine(WaitForFreeSpace());
		}
	}
	private List<Collider> ignoredColliders = new List<Collider>();

	/// <summary>
	/// After 0.25 s it polls once a frame until no stored collider's bounding box overlaps this
	/// one, then turns collisions back on. Axis-aligned bounds can report overlap slightly longer
	/// than real contact.
	/// </summary>
	IEnumerator WaitForFreeSpace()
	{
		yield return new WaitForSeconds(0.25f);
		
		bool clear = false;
		if(this._collider == null)
		{
			clear = true;
		}
		while(!clear)
		{
			bool ok = true;
			for (int i = 0; i < ignoredColliders.Count; i++)
			{
				if(ignoredColliders[i] == null)
				{
					continue;
				}
				if(_collider.bounds.Intersects(ignoredColliders[i].bounds))
				{
					ok = false;
				}
			}
			clear = ok;
			yield return null;
		}
		ToggleCharacterCollisions(true);
	}
	
	public virtual void FinishedIntro()
	{
		introComplete = true;
	}

	public virtual void SetWormRotationMultiplier(float multi)
	{
		
	}
	
	/// <summary>
	/// Animation event: 1 marks the start of an attack, any other value its end. At the end the
	/// stun budget refills, and Random.Range(0,100) &gt; 50 (49 of 100 values) triggers a random
	/// retarget. At the start, attacking is forced off again after 1 s whatever the animation does.
	/// </summary>
	public virtual void OnAttackStartEnd(int state)
	{
		attacking = state == 1;
		if(!attacking)
		{
            currentStuns = maxStuns;
			if(Random.Range(0,100) > 50)
			{
				canChangeTarget = true;
				UpdateTarget();
			}
		}
		else
		{
			StartCoroutine(ResetAttack());
		}
	}
	/// <summary>
	/// Animation event at the hit frame: deals the attack of the given type and refills the stun
	/// budget.
	/// </summary>
	public void OnAttackApex(int type)
	{
		DeployAttack(type);
        currentStuns = maxStuns;
	}

	public virtual void ToggleChargeMovement(int state)
	{
	}
	
	

	/// <summary>
	/// Ends the wait loop in ProcessHighClimb_BadGuy. Input stays blocked until that coroutine's
	/// final BlockInput releases it.
	/// </summary>
	public void OnFinishedHighClimb()
	{
		highClimbing = false;
		blockInput = true;
	}
	

	public virtual void OnPrepareToAttack()
	{
	}
	
	/// <summary>
	/// Impulse along the facing direction. Pushes stronger than 1.3 also play the lunge sound.
	/// </summary>
	public void PushCharacter(float amount)
	{
		Vector3 moveBy = _transform.forward * amount;
		_rigidbody.AddForce(moveBy, ForceMode.Impulse);
		if(amount > 1.3f)
		{
			if(lungeSoundFX != null)
			{
				SoundManager.inst.PlayProximityClipAtPos(lungeSoundFX, _transform.position, 1f, 1 + Random.Range(-0.2f, 0.2f));
			}
		}
	}
	
	/// <summary>
	/// Zeroes velocity before adding the force, so a knockback replaces motion rather than adding
	/// to it. Online, while alive, the force is also sent to the other clients.
	/// </summary>
	public virtual void ApplyPhysicsForce(Vector3 direction, float magnitude, ForceMode forceMode)
	{
		Vector3 force = direction * (magnitude * attackPushBackDampener);
		if(NM.inst.isOnlineGame && health > 0f)
		{
			pushBlockTimer = 1f;
			_pview.RPC("Network_ApplyPhysicsForce", PhotonTargets.Others, force.x, force.y, force.z,(int)forceMode);
		}
		_rigidbody.velocity = Vector3.zero;
		_rigidbody.AddForce(force, forceMode);
		lastForce = force;
	}
	[HideInInspector] public Vector3 lastForce = Vector3.zero;
	
	/// <summary>
	/// Only the owning client applies the received force, and it pauses steering movement for 0.5 s
	/// so Translate does not cancel the push.
	/// </summary>
	[RPC]
	public void Network_ApplyPhysicsForce(float x, float y, float z, int force)
	{
		if(_pview.isMine)
		{
			moveBlockTimer = 0.5f;
			_rigidbody.AddForce(new Vector3(x,y,z), (ForceMode)force);
		}
	}
	
	public void StopCharacter()
	{
		_rigidbody.velocity = Vector3.zero;
	}
	
	public void StopCharacterAndAttack()
	{
		_rigidbody.velocity = Vector3.zero;
		PlayAudio_Attack(false);
	}
	
	public void PlayAttackSwoosh()
	{
		PlayAudio_Attack(true);
	}
	
	public void OrientEnemy()
	{
		if(targetController != null)
		{
			Vector3 levelled = new Vector3(targetController._transform.position.x, _transform.position.y, targetController._transform.position.z);
			moved = false;
			running = false;
			_transform.LookAt(levelled);
		}
	}
	
	/// <summary>
	/// Animation event: while 1, DeployAttack measures melee hits against lungeAttackRange.
	/// </summary>
	public void ToggleLungeRange(int state)
	{
		useLungeRange = state == 1;
	}
	
	public virtual void OnSpecialAttack(int state)
	{
	}
	
	public virtual void OnSpecialAttackApex()
	{
	}
	
	public string[] idles;
	public string[] combatIdles;

	/// <summary>
	/// Owner only and not while attacking. It picks from combatIdles with a target and from idles
	/// without one, rerolling until the name differs from last when there is more than one option.
	/// The name is hashed as given, so it must be a full state path.
	/// </summary>
	public void RefreshIdleAnimation(string last)
	{
		if(_pview.isMine && !attacking)
		{
			if(targetController != null)
			{
				if(!attacking)
				{
					string anim = combatIdles[Random.Range(0, combatIdles.Length)];
					while(anim == last && combatIdles.Length > 1)
					{
						anim = combatIdles[Random.Range(0, combatIdles.Length)];
					}
					int hashAnim = Animator.StringToHash(anim);
					_animator.CrossFade(hashAnim, 0.2f);
					if(NM.inst.isOnlineGame && !NM.inst.inTransition)
					{
						_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, hashAnim, 0.2f, 0, 0f);
					}
				}
			}else{
				string anim = idles[Random.Range(0, idles.Length)];
				while(anim == last && idles.Length > 1)
				{
					anim = idles[Random.Range(0, idles.Length)];
				}
				int hashAnim = Animator.StringToHash(anim);
				_animator.CrossFade(hashAnim, 0.2f);
				if(NM.inst.isOnlineGame && !NM.inst.inTransition)
				{
					_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, hashAnim, 0.2f, 0, 0f);
				}
			}
		}
	}
	public virtual void ResetIdle()
	{
	}
	
	public virtual void ToggleWeaponCollider(int state)
	{
		
	}
	
	public virtual void FinishedDeathAnimation()
	{
	}
	
	protected virtual void OnEnteredCombat()
	{
		if(LevelManager.inst != null)
		{
			if(LevelManager.inst.tutorialStage1 && !LevelManager.inst.combatHintShown)
			{
				LevelManager.inst.combatHintShown = true;
				UIHintManager.inst.ShowHint(HintType.CombatIntro, 8f);
			}
		}
		if(wakeUpFX.Length > 0)
		{
			SoundManager.inst.PlayProximityClipAtPos(wakeUpFX[Random.Range(0, wakeUpFX.Length)], _transform.position, 1f, 1f);
		}
	}
	
	/// <summary>
	/// Defend units return to their post state; others simply stop walking.
	/// </summary>
	protected virtual void OnExitedCombat()
	{
		if(behaviourData.behaviourType == BehaviourType.Defend)
		{
			SwitchAIState(EnemyStates.Defending);
		}else{
			moved = false;
		}
	}
	
	/// <summary>
	/// Random.Range(0,20) &gt; 18 passes only for 19, so a unit in Attacking that is not stunned
	/// starts defending on 1 warning in 20.
	/// </summary>
	public void NotifyIncomingAttack()
	{
		if(Random.Range(0,20) > 18 && !defending && state == EnemyStates.Attacking && !stunned)
		{
			StartCoroutine(StartDefending());
		}
	}

	/// <summary>
	/// Owner only. It clears the target and hides the display when exactly one character is
	/// tracked. Then it returns to the behaviour's default state, with Idle also crossfading to the
	/// idle animation on all clients.
	/// </summary>
	public void NotifyTargetDied(CharController character)
	{
		if(_pview.isMine)
		{
			EnemyManager.inst.RegisterEncounterTarget(character, null, this);
			targetController = null;
			if(enemyDisplay != null)
			{
				if(aggression.Count == 1)
				{
					enemyDisplay.gameObject.SetActive(false);
				}
			}
			if(behaviourData.behaviourType == BehaviourType.Patrol)
			{
				SwitchAIState(EnemyStates.Patrolling);
			}else if(behaviourData.behaviourType == BehaviourType.Wander)
			{
				SwitchAIState(EnemyStates.Wandering);
			}else{
				SwitchAIState(EnemyStates.Idle);
				if(_animator != null)
				{
					_animator.CrossFade(anim_Idle, 0.3f);
				}
				if(NM.inst.isOnlineGame && !NM.inst.inTransition)
				{
					_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anim_Idle, 0.3f, 0, 0f);
				}
			}
		}
	}
	
	/// <summary>
	/// Applies damage reported by the owner of the hit. The number popup is clamped to 1 to 100.
	/// The setter may call KillUnit, which returns early on a non-owner online. If still alive, the
	/// attacker named is tracked and scored, the owner retargets, and the unit flashes.
	/// </summary>
	[RPC]
	public void Network_FlashUnit(string playerName, float amount)
	{
		Health -= amount;
		EnemyManager.inst.NumberPopup(Mathf.Clamp(((int)amount), 1, 100).ToString(), Color.white, new Vector3(_collider.bounds.center.x, _collider.bounds.max.y, _collider.bounds.center.z), 1f, 1f);
		if(damageSoundFX != null && damageSoundFX.Length > 0)
		{
			SoundManager.inst.PlayProximityClipAtPos(GetDamageSoundClip(), _transform.position, 1f, 1 + Random.Range(-0.2f, 0.2f));
		}
		if(health > 0f)
		{
			CharController character = GetControllerWithName(playerName);
			if(character != null)
			{
				RegisterCharacter(character);
				UpdateAggressionValue(character, amount);
				if(_pview.isMine)
				{
					UpdateTarget();
				}
			}
			StartCoroutine(FlashUnitNow());
		}
	}
	
	[RPC]
	public void Network_UpdateTarget(string characterName)
	{
		if(string.IsNullOrEmpty(characterName))
		{
			targetController = null;
			return;
		}
		targetController = GetControllerWithName(characterName);
	}
	
	/// <summary>
	/// Matches GameObject names across GM.theCharacters and returns the first match, or null.
	/// </summary>
	private CharController GetControllerWithName(string characterName)
	{
		for (int i = 0; i < GM.theCharacters.Count; i++)
		{
			if(GM.theCharacters[i].controller.gameObject.name == characterName)
			{
				return GM.theCharacters[i].controller;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Overwrites the flags and state directly, bypassing SwitchAIState and its entry actions.
	/// </summary>
	[RPC]
	public void Network_UpdateEnemy(bool attack, int enemyState, bool move, bool climb, bool defend, int combatT, bool wait, bool run, bool moveDir)
	{
		attacking = attack;
		state = (EnemyStates)enemyState;
		moved = move;
		climbing = climb;
		defending = defend;
		combatType = (CombatType)combatT;
		waiting = wait;
		running = run;
		moveDirection = moveDir;
	}
	
	/// <summary>
	/// Replaces the path with the received points and enters CombatPathfinding; an empty array
	/// changes nothing.
	/// </summary>
	[RPC]
	public void GetNewPath(Vector3[] newPath)
	{
		
		if(newPath.Length > 0)
		{
			path = newPath.ToList<Vector3>();
			SwitchAIState(EnemyStates.CombatPathfinding);
		}
	}
	
	[RPC]
	public void NetworkUpdateState(int newState)
	{
		EnemyStates es = (EnemyStates)newState;
		SwitchAIState(es);
	}
	
	[RPC]
	public void Network_PlayAnimation(int state)
	{
		_animator.Play(state);
	}
	[RPC]
	public void Network_CrossfadeAnimation(int state, float transitionDuration, int layer, float normalizedTime)
	{
		if(_animator != null)
		{
			_animator.CrossFade(state, transitionDuration, layer, normalizedTime);
		}
		NetworkCrossfadedAnimation(state);
	}
	
	[RPC]
	public void Network_SetTriggerAndHealth(int trigger, float newHealth)
	{
		_animator.SetTrigger(trigger);
		Health = newHealth;
	}
	
	[RPC]
	public void Network_SetAnimatorBool(int variable, bool state)
	{
		_animator.SetBool(variable, state);
	}
	#endregion
		
	#region DAMAGE AND DEATH
	public virtual void NetworkCrossfadedAnimation(int state)
	{
	}
	
	bool IsEditorSelected()
	{
		return false;
	}

	/// <summary>
	/// The next attack time is set first, so a ranged shot that is cancelled still waits a full
	/// interval. A ranged attack is cancelled when a linecast in either direction hits something
	/// within 1 unit of its start. Melee also plays attack sound slot 1 when an attack SFX is set.
	/// </summary>
	public virtual void StartAttack()
	{
		nextAttackTime = Time.time + actualAttackSpeed;
		if(combatType == CombatType.Ranged && targetController != null)
		{
			RaycastHit hit;
			if(Physics.Linecast(_collider.bounds.center, targetController._collider.bounds.center, out hit, lineOfSightMask) && hit.distance < 1f)
			{
				return;
			}
			if(Physics.Linecast(targetController._collider.bounds.center, _collider.bounds.center, out hit, lineOfSightMask) && hit.distance < 1f)
			{
				return;
			}
		}
		if(combatType == CombatType.Melee)
		{
			int anim = anims_Attacks[Random.Range(0, anims_Attacks.Length)];
			_animator.CrossFade(anim, 0.2f);
			if(NM.inst.isOnlineGame && !NM.inst.inTransition)
			{
				_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anim, 0.2f, 0, 0f);
			}
			if(myAttackSFX != SFX.None)
			{
				PlayAttackSound(1);
			}
		}else if(combatType == CombatType.Ranged)
		{
			int anim = anims_RangedAttacks[Random.Range(0, anims_RangedAttacks.Length)];
			_animator.CrossFade(anim, 0.2f);
			if(NM.inst.isOnlineGame && !NM.inst.inTransition)
			{
				_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anim, 0.2f, 0, 0f);
			}
		}
	}
	
	/// <summary>
	/// Type 0 is a melee hit that lands only inside melee or lunge range and within 30° of facing.
	/// Type 1 forces a sight check and fires a projectile at the target's lead position, destroyed
	/// after 3 s.
	/// </summary>
	public virtual void DeployAttack(int type)
	{
		if(type == 0)
		{
			if(targetController != null)
			{
				if(targetController._transform != null)
				{
					rangeFromTarget = Vector3.Distance(_transform.position, targetController._transform.position);
					Vector3 diff = targetController._transform.position - _transform.position;
					Vector3 current = _transform.forward;

					float ang = Vector3.Angle(diff, current);
					if((rangeFromTarget < ((useLungeRange) ? lungeAttackRange : meleeAttackRange)) && ang < 30)
					{
						if(targetController != null)
						{
							float damage = GetDamageAmount();
							targetController.DamageCharacter(damage, this, 0);
							if(applyStatusOnHit)
							{
								targetController.AddEffect(new Effect(effectDuration, statusEffectType, damage * statusDamageAmount));
							}
						}
					}
				}
			}
		}else if(type == 1)
		{
			UpdateLineOfSight(true);
			if(targetController != null)
			{
				if(targetController._transform != null)
				{
					if(rangedFirePoint != null)
					{
						Projectile newProjectile = Instantiate(rangedProjectile, rangedFirePoint.position, _transform.rotation) as Projectile;
						if(newProjectile != null)
						{
							Vector3 leadPos = GetRangedLeadPos(false);
							float yDiff = targetController._transform.position.y-rangedFirePoint.position.y;

							newProjectile.damage = GetDamageAmount();
							newProjectile.enemyOwner = this;
							
							Vector3 launchV = Vector3.zero;
							// The arc is steeper (40°) when the target is not in sight and gains
							// 6° per unit of height difference. A target 1 above in sight gives
							// 31°.
							float throwAngle = 25f;
							if(!targetInSight)
							{
								throwAngle = 40f;
							}
							
							if(!targetInSight)
							{
								leadPos += new Vector3(Random.Range(-2f, 2f), 0f, Random.Range(-2f, 2f));
							}
							// An unseen target also gets up to ±2 of random scatter on x and z,
							// and the solved velocity is boosted by 10%.
							launchV = BallisticVelClassic(leadPos, throwAngle + Mathf.Abs(yDiff * 6f), 0f) * 1.1f;
							newProjectile._rigidbody.velocity = launchV;
							Destroy(newProjectile.gameObject, 3f);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Hits characters on playerMask within range that have no tile between them and this unit.
	/// Damage is applied only on the client that owns each character, and every camera shakes.
	/// </summary>
	public virtual void DeployRadialDamage(Vector3 position, float range = 4f, float damageMultiplier = 1f, float knockbackModifier = 1f)
	{
		Collider[] stuffNearby = Physics.OverlapSphere(position, range, playerMask);
		if(stuffNearby.Length > 0)
		{
			for (int i = 0; i < stuffNearby.Length; i++)
			{
				bool clear = !Physics.Linecast(_collider.bounds.center, stuffNearby[i].bounds.center, tileMask);
				if(clear)
				{
					CharController character = stuffNearby[i].GetComponent<CharController>();
					if(character != null && character._pview.isMine)
					{
						// Linear falloff: at range 4, a character 1 unit away takes 0.75 of the
						// damage and a knockback of 7 × 0.75 = 5.25.
						float dist = 1f - (Vector3.Distance(position, character._transform.position) / range);
						character.DamageCharacter(GetDamageAmount() * dist * damageMultiplier, this, 0);
						Vector3 diff = (new Vector3(character._transform.position.x, position.y, character._transform.position.z) - position).normalized;
						character.KnockbackCharacter(diff, 7f * dist * knockbackModifier);
					}
				}
			}
		}
		for(int i = 0; i < CameraManager.inst.actualCamera.Count; i++)
		{
			CameraManager.inst.ShakeCamera(i, 0f, 0.2f, 0.6f);
		}
	}
	
	public virtual void PlayUniqueAttack(int type)
	{
		
	}
	
	/// <summary>
	/// Same as the other overload but centred on this unit with a fixed range of 4.
	/// </summary>
	public virtual void DeployRadialDamage(float damageMultiplier = 1f, float knockbackModifier = 1f)
	{
		float maxRange = 4f;
		Collider[] stuffNearby = Physics.OverlapSphere(_transform.position, maxRange, playerMask);
		if(stuffNearby.Length > 0)
		{
			for (int i = 0; i < stuffNearby.Length; i++)
			{
				bool clear = !Physics.Linecast(_collider.bounds.center, stuffNearby[i].bounds.center, tileMask);
				if(clear)
				{
					CharController character = stuffNearby[i].GetComponent<CharController>();
					if(character != null && character._pview.isMine)
					{
						float dist = 1f - (Vector3.Distance(_transform.position, character._transform.position) / maxRange);
						character.DamageCharacter(GetDamageAmount() * dist * damageMultiplier, this, 0);
						Vector3 diff = (new Vector3(character._transform.position.x, _transform.position.y, character._transform.position.z) - _transform.position).normalized;
						character.KnockbackCharacter(diff, 7f * dist * knockbackModifier);
					}
				}
			}
		}
		for(int i = 0; i < CameraManager.inst.actualCamera.Count; i++)
		{
			CameraManager.inst.ShakeCamera(i, 0f, 0.2f, 0.6f);
		}
	}
	
	/// <summary>
	/// Base damage times the party-size factor, plus 10% per unit of playerEfficiency (subtracted
	/// when negative), plus 20% per difficulty step, then ±10% random. For example, 20 with
	/// efficiency 0.5 becomes 21, then 25.2 at difficulty 2, then a value from about 22.7 to 27.7.
	/// </summary>
	public float GetDamageAmount()
	{
		float amount = ItemProgressManager.inst.GetEnemyDamageAmount(enemyLevel, balanceLevel) * actualBaseDamage;
		if(LevelManager.inst != null)
		{
			float tenp = amount * 0.1f;
			float actualAmount = 0f;
			actualAmount = tenp * Mathf.Abs(LevelManager.inst.playerEfficiency);
			
			if(LevelManager.inst.playerEfficiency > 0)
			{
				amount += actualAmount;
			}else if(LevelManager.inst.playerEfficiency < 0)
			{
				amount -= actualAmount;
			}
		}
		float pos = amount * (damageDifficultyModifier * difficulty);
		amount += pos;
		amount += Random.Range(-amount * 0.1f, amount * 0.1f);
		return amount;
	}
	
	/// <summary>
	/// Hardy units take a quarter. A Defend unit that is tracking no one also takes a quarter, and
	/// switches to Attack if the hit would leave it below 70%. The attacker is tracked, scored with
	/// the reduced amount and may become the target. A defending unit that is not stunned blocks
	/// the health loss, but the aggression is still added.
	/// </summary>
	public virtual void DamageUnit(float amount, CharController by = null, bool playHitSound = true)
	{
		if(hardy)
		{
			amount *= 0.25f;
		}
		if(by != null)
		{
			if(by.currentTile != null && by.currentTile._node != null && by.currentTile._node.walkable)
			{
				if(timeInCurrentState > 3f)
				{
					SwitchAIState(EnemyStates.Attacking);
				}
			}
			if(behaviourData != null && behaviourData.behaviourType == BehaviourType.Defend)
			{
				if(aggression.Count == 0)
				{
					amount *= 0.25f;
				}
				if((Health-amount) / startHealth < 0.7f && aggression.Count == 0)
				{
					behaviourData.behaviourType = BehaviourType.Attack;
				}
			}
			lastAttacker = by;
			if(!aggression.ContainsKey(by))
			{
				OnTriggerEnter(by._collider);
			}
			RegisterCharacter(by);
			if(targetController == null)
			{
				EnemyManager.inst.RegisterEncounterTarget(null, by, this);
				SwitchAIState(EnemyStates.CombatSteering);
			}
			if(!canPathfind)
			{
				canPathfind = true;
			}
			UpdateAggressionValue(by, amount);
			
			if(state == EnemyStates.Idle)
			{
				if(!forgottenCharacters.Contains(targetController))
				{
					SwitchAIState(EnemyStates.CombatSteering);
				}
			}
			UpdateLineOfSight();
		}
		// Defending blocks only when not stunned, so a stunned unit always takes the hit.
		if(!defending || stunned)
		{
			EnemyManager.inst.NumberPopup(Mathf.Clamp(((int)amount), 1, int.MaxValue).ToString(), Color.white, new Vector3(_collider.bounds.center.x, _collider.bounds.max.y, _collider.bounds.center.z), 1f, 1f);
			if(playHitSound && damageSoundFX != null && damageSoundFX.Length > 0)
			{
				SoundManager.inst.PlayProximityClipAtPos(GetDamageSoundClip(), _transform.position, 1f, 1 + Random.Range(-0.2f, 0.2f));
			}
			Health -= amount;
			FlashUnit(amount);
		}else{
			EnemyManager.inst.NumberPopup("BLOCKED", Color.white, new Vector3(_collider.bounds.center.x, _collider.bounds.max.y, _collider.bounds.center.z), 1f, 1f);
		}
		// Crossing 50% fires the marker's onHalfHP events once, on the owner, for units that were
		// not summoned.
		float currentHP = Health / startHealth;
		if(currentHP <= 0.5f && !firedHalfHealthEvent && !isSummoned)
		{
			firedHalfHealthEvent = true;
			if(_pview.isMine)
			{
				if(parentMarker != null)
				{
					EventReceiver.FireEvents(parentMarker.enemyData.onHalfHP, parentMarker.gameObject, parentMarker.tile._ID);
				}
			}
		}
	}
	
	/// <summary>
	/// With more than one clip it rerolls until the index differs from the last one played; with
	/// one clip it always uses index 0.
	/// </summary>
	protected AudioClip GetDamageSoundClip()
	{
		int soundID = 0;
		if(damageSoundFX.Length > 1)
		{
			soundID = Random.Range(0,damageSoundFX.Length);
			while(soundID == lastClip)
			{
				soundID = Random.Range(0,damageSoundFX.Length);
			}
		}
		lastClip = soundID;
		return damageSoundFX[lastClip];
	}
	
	public void PlayAttackSound(int slot)
	{
		if(slot == 1)
		{
			SoundManager.inst.PlayProximityClipAtPos(GetAttackClip01(), _transform.position, 1f, 1f);
		}else if(slot == 2){
			SoundManager.inst.PlayProximityClipAtPos(GetAttackClip02(), _transform.position, 1f, 1f);
		}else if(slot == 3){
			SoundManager.inst.PlayProximityClipAtPos(GetAttackClip03(), _transform.position, 1f, 1f);
		}
	}
	
	protected AudioClip GetDeathSoundClip()
	{
		return deathSoundFX[Random.Range(0, deathSoundFX.Length)];
	}
	
	protected AudioClip GetAttackClip01()
	{
		if(attackClip01 != null && attackClip01.Length > 0)
		{
			return attackClip01[Random.Range(0, attackClip01.Length)];
		}
		return null;
	}
	
	protected AudioClip GetAttackClip02()
	{
		if(attackClip02 != null && attackClip02.Length > 0)
		{
			return attackClip02[Random.Range(0, attackClip02.Length)];
		}
		return null;
	}
	
	protected AudioClip GetAttackClip03()
	{
		if(attackClip03 != null && attackClip03.Length > 0)
		{
			return attackClip03[Random.Range(0, attackClip03.Length)];
		}
		return null;
	}
	
	/// <summary>
	/// The three static-summoner types cannot be healed. Health clamps at startHealth, and the heal
	/// is sent to other clients online.
	/// </summary>
	public void HealUnit(float amount)
	{
		if(analyticKey == EnemyAnalyticsKey.EggNest || analyticKey == EnemyAnalyticsKey.Crypt || analyticKey == EnemyAnalyticsKey.Sarcophagus)
		{
			return;
		}
		Health += amount;
		if(lootSpawnPoint != null)
		{
			EnemyManager.inst.NumberPopup(string.Format("+{0}", (int)amount), Color.green, lootSpawnPoint.position, 1f, 1f);
		}
		if(NM.inst.isOnlineGame && !NM.inst.inTransition)
		{
			_pview.RPC("Network_HealUnit", PhotonTargets.Others, amount);
		}
		
	}
	
	[RPC]
	public void Network_HealUnit(float amount)
	{
		Health += amount;
		EnemyManager.inst.NumberPopup(string.Format("+{0}", (int)amount), Color.green, lootSpawnPoint.position, 1f, 1f);
	}
	
	/// <summary>
	/// Leads along the target's facing by rangedLeadAmount times the range fraction, plus or minus
	/// the fuzz. For example, range 2.5 of 5 gives 0.5 ± 0.15, so with a lead amount of 2 the aim
	/// point is 0.7 to 1.3 ahead. The elementals measure the fraction against melee range.
	/// </summary>
	public Vector3 GetRangedLeadPos(bool targetCentre = true, CharController controller = null)
	{
		if(controller == null)
		{
			controller = targetController;
		}
		if(controller == null)
		{
			return Vector3.zero;
		}

		Vector3 leadPos = (targetCentre) ? controller._collider.bounds.center : controller._transform.position;
		float ranFrom = rangedAttackRange;
		if(analyticKey == EnemyAnalyticsKey.FrostElemental || analyticKey == EnemyAnalyticsKey.FireElemental || analyticKey == EnemyAnalyticsKey.LightningElemental)
		{
			ranFrom = meleeAttackRange;
		}
		float percentRange = rangeFromTarget / ranFrom;
		percentRange += Random.Range(-targetingFuzzyness, targetingFuzzyness);
		leadPos = ((targetCentre) ? controller._collider.bounds.center : controller._transform.position) + controller._transform.forward * (controller.rangedLeadAmount * percentRange);
		return leadPos;
	}
	#endregion
	#region MUTATORS
	/// <summary>
	/// Sends only to other clients; index is a position in mutators, so both sides need their lists
	/// in the same order.
	/// </summary>
	public void SendMutatorMessage(string message, int index)
	{
		if(NM.inst.isOnlineGame && !NM.inst.inTransition)
		{
			_pview.RPC("Network_SendMutatorMessage", PhotonTargets.Others, message, index);
		}
	}

	public void SendMutatorMessage(string message, int index, int intParam)
	{
		if (NM.inst.isOnlineGame && !NM.inst.inTransition)
		{
			_pview.RPC("Network_SendMutatorMessageIntParam", PhotonTargets.Others, message, index, intParam);
		}
	}

	public void SendMutatorMessage(string message, int index, string stringParam)
	{
		if (NM.inst.isOnlineGame && !NM.inst.inTransition)
		{
			_pview.RPC("Network_SendMutatorMessageStringParam", PhotonTargets.Others, message, index, stringParam);
		}
	}
    
	/// <summary>
	/// An index beyond the list is ignored; SendMessage reaches every script on the mutator's
	/// GameObject.
	/// </summary>
	[RPC]
	public void Network_SendMutatorMessageIntParam(string message, int index, int intParam)
	{
		if(mutators.Count > index)
		{
			mutators[index].SendMessage(message, intParam);
		}
	}

	[RPC]
	public void Network_SendMutatorMessageStringParam(string message, int index, string stringParam)
	{
		if (mutators.Count > index)
		{
			mutators[index].SendMessage(message, stringParam);
		}
	}
    
	[RPC]
	public void Network_SendMutatorMessage(string message, int index)
	{
		if(mutators.Count > index)
		{
			mutators[index].SendMessage(message);
		}
	}
	#endregion
	#region EFFECTS

	/// <summary>
	/// Goes through AddEffect with no source character, so the receiver does not send it on again.
	/// </summary>
	[RPC]
	public void Network_AddEffect(int type, float totalDamage, float dur)
	{
		AddEffect(new Effect(dur, (EffectType)type, totalDamage));
	}

	bool IsStaticSummoner
	{
		get
		{
			return analyticKey == EnemyAnalyticsKey.EggNest || analyticKey == EnemyAnalyticsKey.Crypt || analyticKey == EnemyAnalyticsKey.Sarcophagus;
		}
	}
	
	/// <summary>
	/// The 999 aggression is only added if the character is already tracked.
	/// </summary>
	public void ForceFlee(float dur, CharController by)
	{
		AddEffect(new Effect(dur, EffectType.Flee, 0f, by));
		UpdateAggressionValue(by, 999);
	}
	
	/// <summary>
	/// Static summoners are immune, and a second effect of a type already active is ignored rather
	/// than refreshed. A source with PassiveExtraFireDamage adds to the total. The effect is sent
	/// online only by the client that owns its source, so each effect is sent once.
	/// </summary>
	public void AddEffect(Effect effect)
	{
		if(IsStaticSummoner)
		{
			return;
		}
		if(HasEffect(effect.effectType) == false)
		{
			if(effect.sourceCharacter != null)
			{
				if(effect.sourceCharacter.rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveExtraFireDamage))
				{
					effect.totalDamage += effect.sourceCharacter.rpgCharacter.activeModifiers[ModifierType.PassiveExtraFireDamage].mFlt;
					effect.RecalculateValues();
				}
			}
			if(health > 0)
			{
				if(effect.sourceCharacter != null)
				{
					if(effect.sourceCharacter._pview.isMine)
					{
						if(NM.inst.isOnlineGame && !NM.inst.inTransition)
						{
							_pview.RPC("Network_AddEffect", PhotonTargets.Others, (int)effect.effectType, effect.totalDamage, effect.duration);
						}
					}
				}
			}
			effect.RecalculateValues();
			currentEffects.Add(effect);
			ProcessEffects(true);
		}
	}
	
	/// <summary>
	/// On a dead unit it clears everything and stops the visuals. Otherwise, every 0.5 s each
	/// effect loses 0.5 s, runs its start once and its tick each time, and ends once its time is
	/// below zero. An effect with timeLeft 2 is removed on the fifth tick. When a Flee effect ends,
	/// the unit returns to CombatPathfinding.
	/// </summary>
	protected void ProcessEffects(bool forceVisual = false)
	{
		if(isDead)
		{
			if(currentEffects.Count > 0)
			{
				currentEffects.Clear();
				for (int i = 0; i < effectVisuals.Count; i++)
				{
					if(i < effectVisuals.Count)
					{
						if(effectVisuals[i] != null)
						{
							effectVisuals[i].Stop();
						}
					}
				}
			}
			return;
		}
		// Every tick subtracts this fixed interval, however late the tick runs.
		float tickInterval = 0.5f;
		bool forceRefresh = false;
		bool wasForgotten = HasEffect(EffectType.Flee);
		
		if(Time.time > nextEffectTick)
		{
			nextEffectTick = Time.time + tickInterval;
			for (int i = 0; i < currentEffects.Count; i++)
			{
				if(!isDead)
				{
					if(i < currentEffects.Count)
					{
						if(currentEffects[i] != null)
						{
							currentEffects[i].timeLeft -= tickInterval;
							if(!currentEffects[i].started)
							{
								currentEffects[i].OnEffectStart(this);
								forceRefresh = true;
							}
							currentEffects[i].OnEffectTick(this, tickInterval);
							if(!isDead)
							{
								if(i < currentEffects.Count)
								{
									if(currentEffects[i] != null)
									{
										if(currentEffects[i].timeLeft < 0f)
										{
											currentEffects[i].OnEffectEnd(this);
											currentEffects.RemoveAt(i);
											i = Mathf.Clamp(i-1, 0, currentEffects.Count);
											forceRefresh = true;
										}
									}
								}
							}
						}
					}
				}
			}
		}
		// Checks for Flee before and after the tick, so the switch happens only on the tick where
		// it ends.
		if(wasForgotten && !HasEffect(EffectType.Flee))
		{
			SwitchAIState(EnemyStates.CombatPathfinding);
		}
		if(forceRefresh || forceVisual)
		{
			int i = 0;
			while(i < effectVisuals.Count)
			{
				if(i < effectVisuals.Count)
				{
					if(effectVisuals[i] != null)
					{
						// The index is matched against the integer value of each active effect's
						// type.
						bool hasEffect = currentEffects.Find(delegate(Effect p){return (int)p.effectType == i;}) != null;
						if(hasEffect)
						{
							effectVisuals[i].Play();
						}else{
							effectVisuals[i].Stop();
						}
					}
				}
				i++;
			}
		}
	}
	
	protected void ClearEffects()
	{
		for (int i = currentEffects.Count - 1; i >= 0; i--)
		{
			if(currentEffects[i] != null)
			{
				currentEffects[i].OnEffectEnd(this);
			}
			currentEffects.RemoveAt(i);
		}
		for(int i = 0; i < effectVisuals.Count; i++)
		{
			if(effectVisuals[i] != null)
			{
				effectVisuals[i].Stop();
			}
		}
	}
	
	public bool HasEffect(EffectType effectType)
	{
		for (int i = 0; i < currentEffects.Count; i++)
		{
			if(currentEffects[i] != null)
			{
				if(currentEffects[i].effectType == effectType)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	public Effect GetEffect(EffectType effectType)
	{
		for(int i = 0; i < currentEffects.Count; i++)
		{
			if(currentEffects[i] != null)
			{
				if(currentEffects[i].effectType == effectType)
				{
					return currentEffects[i];
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Sets the time to zero, then processes effects; removal happens on the next tick, when 0 −
	/// 0.5 falls below zero.
	/// </summary>
	public void RemoveEffect(EffectType effectType)
	{
		if(HasEffect(effectType))
		{
			for (int i = 0; i < currentEffects.Count; i++)
			{
				if(currentEffects[i].effectType == effectType)
				{
					currentEffects[i].timeLeft = 0f;
				}
			}
			ProcessEffects(true);
		}
	}
	#endregion
	
	#region STUN
	/// <summary>
	/// Each stun spends one from the budget and adds its time, capped at 2.5; 1.5 + 1.5 gives 2.5.
	/// Units that cannot be stunned and hardy units ignore it.
	/// </summary>
	public virtual void StunUnit(float time)
	{
        if(!canStun || hardy)
        {
            return;
        }
        if(currentStuns > 0)
        {
            currentStuns--;
            if(useStunAnimation)
            {
                _animator.CrossFade(anim_Stunned, 0.2f);
            }
            attacking = false;
            stunned = true;
            stunEndTime = Mathf.Clamp(stunEndTime + time, 0, 2.5f);
        }
	}
	
	private bool flashing = false;
	/// <summary>
	/// Pushes the unit away from the target with an impulse of −0.33 times the offset, so the push
	/// grows with distance, then defends for 1.5 s. Without canDefend it ends at once.
	/// </summary>
	public IEnumerator StartDefending()
	{
		if(canDefend)
		{
			defending = true;
			if(targetController != null)
			{
				_rigidbody.AddForce((targetController._transform.position - _transform.position) * -0.33f, ForceMode.Impulse);
			}
			yield return new WaitForSeconds(1.5f);
			defending = false;
		}
	}
	
	/// <summary>
	/// Flinches only while in the idle state. The RPC is sent only by the owner.
	/// </summary>
	public void Flinch()
	{
		if(_animator.GetCurrentAnimatorStateInfo(0).nameHash == anim_Idle)
		{
			int anim = anims_Flinch[Random.Range(0, anims_Flinch.Length)];
			_animator.CrossFade(anim, 0.1f);
			if(NM.inst.isOnlineGame && !NM.inst.inTransition && _pview.isMine)
			{
				_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anim, 0.1f, 0, 0f);
			}
		}
	}
	#endregion
	
	public bool CanDropLoot
	{
		get
		{
			if(behaviourData != null)
			{
				return behaviourData.dropType == DropType.DropAll || behaviourData.dropType == DropType.LootOnly;
			}else{
				return false;
			}
		}
	}
	
	public bool CanDropPotions
	{
		get
		{
			if(behaviourData != null)
			{
				return behaviourData.dropType == DropType.DropAll || behaviourData.dropType == DropType.PotionOnly;
			}else{
				return false;
			}
		}
	}
	
	/// <summary>
	/// Runs once, and on an online non-owner it does nothing, since remote copies die through
	/// Network_Kill. On the owner it then handles the key, loot points, drops, kill message, XP or
	/// summoner notice, ragdoll, gore and blood, and finally removes buffered RPCs and destroys the
	/// networked object.
	/// </summary>
	public virtual void KillUnit()
	{
		if(isDead)
		{
			return;
		}
		// Online, the view id is recorded in networkKillViewExclusions before the kill is
		// broadcast.
		if(!_pview.isMine && NM.inst.isOnlineGame)
		{
			return;
		}
		
		if(NM.inst.isOnlineGame && !NM.inst.inTransition)
		{
			if(!LevelManager.inst.networkKillViewExclusions.Contains(_pview.viewID))
			{
				LevelManager.inst.networkKillViewExclusions.Add(_pview.viewID);
			}
			_pview.RPC("Network_Kill", PhotonTargets.Others);
		}
		
		// A unit killed before reaching half health still fires the marker's onHalfHP events once.
		if(!firedHalfHealthEvent && _pview.isMine)
		{
			if(parentMarker != null && !isSummoned)
			{
				firedHalfHealthEvent = true;
				EventReceiver.FireEvents(parentMarker.enemyData.onHalfHP, parentMarker.gameObject, parentMarker.tile._ID);
			}
		}
		isDead = true;
		
		if(!onFire && !hasPlayedDeath && damageSoundFX != null && damageSoundFX.Length > 0)
		{
			SoundManager.inst.PlayProximityClipAtPos(GetDamageSoundClip(), _transform.position, 1f, 1 + Random.Range(-0.2f, 0.2f));
		}
		PlayAudio_Death();

		ProcessKeyDrop();
		
		if(HasEffect(EffectType.IncendiaryCurse))
		{
			Effect eff = GetEffect(EffectType.IncendiaryCurse);
			if(eff != null && eff.sourceCharacter != null)
			{
				eff.sourceCharacter.DeployMeleeRadialDamage(_pview.isMine, ItemProgressManager.inst.incendiaryCurseExplosionEffect, -1f, _collider.bounds.center, _transform.position, 0f, 2.5f);
			}else{
				Instantiate(ItemProgressManager.inst.incendiaryCurseExplosionEffect, _collider.bounds.center, _transform.rotation);
			}
		}
		
		if(LevelManager.inst != null && !isSummoned)
		{
			// For example, lootValue 0.5 × 1.5 × 1.5 (two or more players) × 1.2 (reward
			// adventure) = 1.35, plus 40% at difficulty 2 = 1.89 points. Rat and scarab kills are
			// left out of pTotalLootPoints.
			float bonus = 1f;
            if (LevelManager.inst._characters.Count >= 2)
            {
                bonus = 1.5f;
            }

            float pts = lootValue * 1.5f * bonus * ((AdventureManager.inst.currentAdventure.rewards) ? 1.2f : 1f);

			float pos = pts * (lootPointDifficultyModifier * difficulty);
			pts += pos;

			LevelManager.inst.lootPoints += pts;
			if (analyticKey != EnemyAnalyticsKey.RatMelee && analyticKey != EnemyAnalyticsKey.ScarabMelee)
			{
				LevelManager.inst.pTotalLootPoints += pts;
			}
		}
		
        bool lootDroppedThisKill = false;
		// During the tutorial only the first kill drops anything: a junk pair of gloves.
		if(LevelManager.inst != null && LevelManager.inst.tutorialStage1)
		{
			lootDroppedThisKill = true;
			if(!LevelManager.inst.firstLootDropped)
			{
				LevelManager.inst.firstLootDropped = true;
				Item lootDrop = Item.GetNewItem(ItemType.Gloves, GM.theCharacter.level, 0, Rarity.Junk, false, false, null);
				ItemPickup worldDrop = lootDrop.CreateWorldItemPickup(lootSpawnPoint.position, false);
				worldDrop.transform.rotation = Random.rotation;
				worldDrop._rigidbody.AddExplosionForce(Random.Range(2f,5f), transform.position, 1f);
			}
		}else if(lootSpawnPoint != null && Random.Range(0,10) > 3 && dropsLoot)
		{
			// Reached on a 60% roll (4 to 9 of 0 to 9) with dropsLoot set, and only above y = 0.
			// Online the item is rolled for the local character, offline for a random party
			// member.
			if(transform.position.y > 0f)
			{
				if(!isSummoned)
				{
					Item newItem = null;
					if(!lootDroppedThisKill && CanDropLoot)
					{
						if(LevelManager.inst._characters.Count > 0)
						{
							Character lootCharacter = null;
							if(NM.inst.isOnlineGame)
							{
								lootCharacter = GM.theCharacter;
							}else{
								int ran = Random.Range(0, LevelManager.inst._characters.Count);
								if(LevelManager.inst._characters[ran] != null)
								{
									lootCharacter = LevelManager.inst._characters[ran].rpgCharacter;
								}
							}
							newItem = Item.RequestItemForDrop((lootCharacter != null) ? lootCharacter.level : GM.theCharacter.level, 3, Rarity.Junk, true, lootCharacter, false);
						}
					}
					if(newItem != null)
					{
						ItemPickup worldDrop = newItem.CreateWorldItemPickup(lootSpawnPoint.position, false);
						if(worldDrop != null)
						{
							worldDrop.transform.rotation = Random.rotation;
							worldDrop._rigidbody.AddExplosionForce(Random.Range(2f,5f), transform.position, 1f);
						}
					}else{
						// With no item, 6 in 10 drop a potion if potions are allowed; otherwise
						// coins are dropped with a small random spread.
						int i = Random.Range(0, 10);
						if(i > 3 && CanDropPotions)
						{
							EnemyManager.inst.DropPotion(_transform.position, false, false);
						}else{
							Coins coin = EnemyManager.inst.DropCoins(lootSpawnPoint.position, true);
							if(coin != null)
							{
								Vector3 spread = _transform.position; // We don't want the coins to get kicked too hard
								spread.x += Random.Range(-1f, 1f);
								spread.z += Random.Range(-1f, 1f);
								coin._rigidbody.AddExplosionForce(Random.Range(2f,5f), spread, 1f);
							}
						}
					}
				}else{
					// Summoned units drop only potions, on 3 rolls in 10.
					if(Random.Range(0,10) > 6)
					{
						EnemyManager.inst.DropPotion(_transform.position, false, false);
					}
				}
			}
		}

		if(lastAttacker != null && lastAttacker.rpgCharacter.isLocal)
		{
			if(parentMarker != null && !string.IsNullOrEmpty(parentMarker.enemyGameName) && !isSummoned)
			{	
				UIPlayerInfo.inst(lastAttacker.rpgCharacter.cameraID).AddInfo(string.Format("[aaaaaa]YOU KILLED [ffffff]{0}", parentMarker.enemyGameName.ToUpper()));
			}else{
				UIPlayerInfo.inst(lastAttacker.rpgCharacter.cameraID).AddInfo(string.Format("[aaaaaa]YOU KILLED A {0}", enemyName.ToUpper()));
			}
			lastAttacker.NotifyKill(this);
		}
		// XP goes to locally owned characters. Each mutator adds base XP times its bonus,
		// difficulty adds 20% per step, a PassiveXP modifier adds its value, an XP boost makes it
		// 2.5 ×, and the global difficulty modifier scales the result.
		if(!isSummoned)
		{
			if(!LevelManager.inst.tutorialStage1)
			{
				// Add the xp values of the enemy
				int xpGiven = XpValue;
				for(int i = 0; i < mutators.Count; i++)
				{
					if(mutators[i] != null)
					{
						int bonus = (int)(XpValue * mutators[i].bonusXpMultiplier);
						xpGiven += bonus;
					}
				}
			
				// The difficulty bonus is computed from the total including mutator bonuses and is
				// truncated when added.
				float pos = xpGiven * (xpDifficultyModifier * difficulty) * ((AdventureManager.inst.currentAdventure.rewards) ? 1.2f : 1f);
				
				foreach (CharController item in LevelManager.inst._characters)
				{
					if(item._pview.isMine)
					{
						int newXp = xpGiven + (int)pos;
						if(item.rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveXP))
						{
							newXp += (int)item.rpgCharacter.activeModifiers[ModifierType.PassiveXP].mFlt;
						}
						// newXp plus 1.5 × newXp, so a boosted 40 becomes 100.
						if(item.HasXPBoost)
						{
							newXp += (int)(newXp * 1.5f);
						}
						newXp = (int)(newXp * AdventureManager.inst.difficultySettings.globalDifficultyModifier);
						item.rpgCharacter.AwardXP((uint)(newXp));
						
						EnemyManager.inst.NumberPopup(string.Format("{0}XP", newXp), Color.yellow, new Vector3(_collider.bounds.center.x, _collider.bounds.max.y, _collider.bounds.center.z), 1.4f, 1f);
					}
				}
			}else{
				// Tutorial XP Awards
				foreach (CharController item in LevelManager.inst._characters)
				{
					// Tutorial kills give 3 XP for rats and 5 otherwise, integer-divided by the
					// number of tracked characters; 5 shared by 2 gives 2.
					if(item._pview.isMine)
					{
						int xpGiven = (analyticKey == EnemyAnalyticsKey.RatMelee) ? 3 : 5;
						item.rpgCharacter.AwardXP((uint)(xpGiven/Mathf.Max(1, aggression.Count)));
						if(NM.inst.isOnlineGame)
						{
							Debug.Log(string.Format("{0} awarding {1}xp to {2}", gameObject.name, xpGiven, item.rpgCharacter.name));
						}
						EnemyManager.inst.NumberPopup(string.Format("{0}XP", xpGiven), Color.yellow, new Vector3(_collider.bounds.center.x, _collider.bounds.max.y, _collider.bounds.center.z), 1.4f, 1f);
					}
				}
			}
		}else{
			if(summonedBy != null)
			{
				summonedBy.OnSpawnedEnemyKilled(this);
			}
		}
		
		// A ragdoll is spawned and given the skin colour. levelRagdolls is indexed by difficulty +
		// 1, and a null entry spawns nothing.
		if(ragdoll != null)
		{
			Ragdoll spawnedRagdoll = Instantiate(ragdoll, _transform.position, _transform.rotation) as Ragdoll;
			spawnedRagdoll.MirrorEnemy(this, setSkinColour, skinColour);
			LevelManager.inst.AddPlayOnlyGameObject(spawnedRagdoll.gameObject);
		}else if(levelRagdolls.Length > 0){
			// Here the death object can appear alongside a ragdoll. Gory death objects are
			// replaced by the low-violence gib when blood is off.
			Ragdoll r = null;
			r = levelRagdolls[difficulty+1];
			
			if(r != null)
			{
				Ragdoll spawnedRagdoll = Instantiate(r, _transform.position, _transform.rotation) as Ragdoll;
				spawnedRagdoll.MirrorEnemy(this, setSkinColour, skinColour);
				LevelManager.inst.AddPlayOnlyGameObject(spawnedRagdoll.gameObject);
			}
		}
		if(deathObject != null)
		{
			if(UserManager.master.s.showblood || !deathObjectViolent)
			{
				GameObject newObj = Instantiate(deathObject, _transform.position, _transform.rotation) as GameObject;
				LevelManager.inst.AddPlayOnlyGameObject(newObj);
			}else{
				if(lowViolenceGib != null)
				{
					GameObject newObj = Instantiate(lowViolenceGib, _transform.position, _transform.rotation) as GameObject;
					LevelManager.inst.AddPlayOnlyGameObject(newObj);
				}
			}
		}
		if(UserManager.master.s.showblood && PoolManager.inst != null && _bloodID != -1)
		{
			Blood blood = PoolManager.inst.GetBlood(_bloodID);
			if(blood != null)
			{
				blood.Play(_bloodID, _transform.position);
			}
		}
		
		// Deregister this enemy from the target
		if(targetController != null)
		{
			targetController.DeregisterNearbyEnemy(this);
		}
		EnemyManager.inst.DeregisterEnemy(this);
		if(traps != null)
		{
			traps.Clear();
		}
		// Only the owner tells the marker and destroys the object for everyone.
		if(_pview.isMine)
		{
			if(parentMarker != null)
			{
				parentMarker.OnEnemyKilled(this, true);
			}
			PhotonNetwork.RemoveRPCs(_pview);
			PhotonNetwork.Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// A key id from 1 up to keyPrefabs.Length − 1 counts, and summoned units never carry keys.
	/// Above y = 0.45 the key drops at the loot point. Otherwise it drops at the marker if the
	/// marker sits on a Level tile, and if not it is collected directly. Messages go to the last
	/// attacker's screen if it has a camera, else to the local player.
	/// </summary>
	private void ProcessKeyDrop()
	{
		if(behaviourData.dropsKey > 0 && behaviourData.dropsKey < EnemyManager.inst.keyPrefabs.Length)
		{
			if(!isSummoned)
			{			
				if(transform.position.y > 0.45f)
				{
					EnemyManager.inst.DropKey(lootSpawnPoint.position, behaviourData.dropsKey);
					if(lastAttacker != null && lastAttacker.rpgCharacter.cameraID > -1)
					{
						UIPlayerInfo.inst(lastAttacker.rpgCharacter.cameraID).AddInfo(string.Format("{0} DROPPED A KEY", enemyName).ToUpper());
					}else{
						UIPlayerInfo.inst(GM.theCharacter.cameraID).AddInfo(string.Format("{0} DROPPED A KEY", enemyName).ToUpper());
					}
				}else{
					if(parentMarker.tile != null && parentMarker.tile._Type == TileType.Level)
					{
						if(lastAttacker != null && lastAttacker.rpgCharacter.cameraID > -1)
						{
							UIPlayerInfo.inst(lastAttacker.rpgCharacter.cameraID).AddInfo(string.Format("{0} DROPPED A KEY AT IT'S SPAWN POSITION", enemyName).ToUpper());
						}else{
							UIPlayerInfo.inst(GM.theCharacter.cameraID).AddInfo(string.Format("{0} DROPPED A KEY AT IT'S SPAWN POSITION", enemyName).ToUpper());
						}
						EnemyManager.inst.DropKey(parentMarker.transform.position, behaviourData.dropsKey);
					}else{
						if(lastAttacker != null && lastAttacker.rpgCharacter.cameraID > -1)
						{
							UIPlayerInfo.inst(lastAttacker.rpgCharacter.cameraID).AddInfo(string.Format("PLAYER COLLECTED {0}'S KEY", enemyName).ToUpper());
						}else{
							UIPlayerInfo.inst(GM.theCharacter.cameraID).AddInfo(string.Format("PLAYER COLLECTED {0}'S KEY", enemyName).ToUpper());
						}
						LevelManager.inst.Key_Collect((LockKeys)behaviourData.dropsKey);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Mirrors the owner's death on other clients, with the same key, sound, curse, loot points,
	/// drops, kill message and XP. Item drops are rolled for the local character. Unlike KillUnit,
	/// the death object appears only when no ragdoll is used. It never destroys the object; the
	/// owner does that.
	/// </summary>
	[RPC]
	public void Network_Kill()
	{
		isDead = true;
		if(!LevelManager.inst.networkKillViewExclusions.Contains(_pview.viewID))
		{
			LevelManager.inst.networkKillViewExclusions.Add(_pview.viewID);
		}
		ProcessKeyDrop();
		PlayAudio_Death();
		if(HasEffect(EffectType.IncendiaryCurse))
		{
			Effect eff = GetEffect(EffectType.IncendiaryCurse);
			if(eff != null && eff.sourceCharacter != null)
			{
				eff.sourceCharacter.DeployMeleeRadialDamage(_pview.isMine, ItemProgressManager.inst.incendiaryCurseExplosionEffect, -1f, _collider.bounds.center, _transform.position, 0f, 2.5f);
			}else{
				Instantiate(ItemProgressManager.inst.incendiaryCurseExplosionEffect, _collider.bounds.center, _transform.rotation);
			}
		}
		if(LevelManager.inst != null && !isSummoned)
		{
			float bonus = (LevelManager.inst._characters.Count >= 2) ? 1.5f : 1f;
			float pts = lootValue * 1.5f * bonus * ((AdventureManager.inst.currentAdventure.rewards) ? 1.2f : 1f);
			float pos = pts * (lootPointDifficultyModifier * difficulty);
			pts += pos;
			LevelManager.inst.lootPoints += pts;
			if(analyticKey != EnemyAnalyticsKey.RatMelee && analyticKey != EnemyAnalyticsKey.ScarabMelee)
			{
				LevelManager.inst.pTotalLootPoints += pts;
			}
		}
		if(lootSpawnPoint != null && Random.Range(0,10) > 3 && dropsLoot)
		{
			if(!isSummoned)
			{
				Item newItem = null;
				if(CanDropLoot)
				{
					newItem = Item.RequestItemForDrop(GM.theCharacter.level, 3, Rarity.Junk, true, GM.theCharacter, false);
				}
				if(newItem != null)
				{
					ItemPickup worldDrop = newItem.CreateWorldItemPickup(lootSpawnPoint.position, false);
					worldDrop.transform.rotation = Random.rotation;
					worldDrop._rigidbody.AddExplosionForce(Random.Range(2f,5f), transform.position, 1f);
				}else{
					int i = Random.Range(0, 10);
					if(i > 3 && CanDropPotions)
					{
						EnemyManager.inst.DropPotion(_transform.position, false, false);
					}else{
						Coins coin = EnemyManager.inst.DropCoins(lootSpawnPoint.position, true);
						if(coin != null)
						{
							Vector3 spread = _transform.position; // We don't want the coins to get kicked too hard
							spread.x += Random.Range(-1f, 1f);
							spread.z += Random.Range(-1f, 1f);
							coin._rigidbody.AddExplosionForce(Random.Range(2f,5f), spread, 1f);
						}
					}
				}
			}else{
				if(Random.Range(0,10) > 6)
				{
					EnemyManager.inst.DropPotion(_transform.position, false, false);
				}
			}
		}
		if(lastAttacker != null && lastAttacker.rpgCharacter.isLocal)
		{
			if(parentMarker != null && !string.IsNullOrEmpty(parentMarker.enemyGameName))
			{	
				UIPlayerInfo.inst(lastAttacker.rpgCharacter.cameraID).AddInfo(string.Format("[aaaaaa]YOU KILLED [ffffff]{0}", parentMarker.enemyGameName.ToUpper()));
			}else{
				UIPlayerInfo.inst(lastAttacker.rpgCharacter.cameraID).AddInfo(string.Format("[aaaaaa]YOU KILLED A {0}", enemyName.ToUpper()));
			}
			lastAttacker.NotifyKill(this);
		}
		if(!isSummoned)
		{
			// Add the xp values of the enemy
			int xpGiven = XpValue;
			for(int i = 0; i < mutators.Count; i++)
			{
				if(mutators[i] != null)
				{
					int bonus = (int)(XpValue * mutators[i].bonusXpMultiplier);
					xpGiven += bonus;
				}
			}

			float pos = xpGiven * (xpDifficultyModifier * difficulty) * ((AdventureManager.inst.currentAdventure.rewards) ? 1.2f : 1f);
			
			foreach (CharController item in LevelManager.inst._characters)
			{
				if(item._pview.isMine)
				{
					int newXp = xpGiven + (int)pos;
					if(item.rpgCharacter.activeModifiers.ContainsKey(ModifierType.PassiveXP))
					{
						newXp += (int)item.rpgCharacter.activeModifiers[ModifierType.PassiveXP].mFlt;
					}
					if(item.HasXPBoost)
					{
						newXp += (int)(newXp * 1.5f);
					}
					newXp = (int)(newXp * AdventureManager.inst.difficultySettings.globalDifficultyModifier);
					item.rpgCharacter.AwardXP((uint)(newXp));
					
					if(NM.inst.isOnlineGame)
					{
						Debug.Log(string.Format("{0} awarding {1}xp to {2}", gameObject.name, newXp, item.rpgCharacter.name));
					}
					EnemyManager.inst.NumberPopup(string.Format("{0}XP", newXp), Color.yellow, new Vector3(_collider.bounds.center.x, _collider.bounds.max.y, _collider.bounds.center.z), 1.4f, 1f);
				}
			}
		}else{
			if(summonedBy != null)
			{
				summonedBy.OnSpawnedEnemyKilled(this);
			}
		}
		// Uses the assigned ragdoll first, then levelRagdolls indexed by difficulty + 1.
		Ragdoll r = ragdoll;
		if(r == null && levelRagdolls.Length > 0)
		{
			r = levelRagdolls[difficulty+1];
		}
		if(r != null)
		{
			Ragdoll spawnedRagdoll = Instantiate(r, _transform.position, _transform.rotation) as Ragdoll;
			spawnedRagdoll.MirrorEnemy(this, setSkinColour, skinColour);
			LevelManager.inst.AddPlayOnlyGameObject(spawnedRagdoll.gameObject);
		}else if(deathObject != null){
			if(UserManager.master.s.showblood || !deathObjectViolent)
			{
				GameObject newObj = Instantiate(deathObject, _transform.position, _transform.rotation) as GameObject;
				LevelManager.inst.AddPlayOnlyGameObject(newObj);
			}else{
				if(lowViolenceGib != null)
				{
					GameObject newObj = Instantiate(lowViolenceGib, _transform.position, _transform.rotation) as GameObject;
					LevelManager.inst.AddPlayOnlyGameObject(newObj);
				}
			}
		}
		if(UserManager.master.s.showblood && _bloodID != -1)
		{
			Blood blood = PoolManager.inst.GetBlood(_bloodID);
			if(blood != null)
			{
				blood.Play(_bloodID, _transform.position);
			}
		}
	}
	
	public virtual void OnSpawnedEnemyKilled(EnemyController killed)
	{
		if(spawnedEnemies.Contains(killed))
		{
			spawnedEnemies.Remove(killed);
		}
	}

	/// <summary>
	/// Throttled by particleDamageTick. The character is the root's CharController, replaced by the
	/// particle object's CharacterReference if there is one, and damage is dealt only on that
	/// character's owning client. FireLord flames also ignite the unit: 4 s worth 50% of max health
	/// while aiming, otherwise 2 s worth 14%. Ice wizards chill, and Rogue particles deal nothing.
	/// Particles from a projectile credit the projectile's owner.
	/// </summary>
	private void OnParticleCollision(GameObject other)
	{
		if(particleDamageTick < Time.time)
		{
			CharController character = other.transform.root.GetComponent<CharController>();
			if(character != null)
			{
				CharacterReference otherReference = other.GetComponent<CharacterReference>();
				if(otherReference != null)
				{
					character = otherReference.charController;
				}
			}
			if(character != null && character._pview.isMine)
			{
				if(character.rpgCharacter.charClass == Classes.FireLord)
				{
					if(character.aimingFlames)
					{
						character.TriggerDamage(this, 0.2f, 0.3f, true, false);
					}else{
						character.TriggerDamage(this, 0.8f, 1f, true, false);
					}
					if(!HasEffect(EffectType.Fire))
					{
						if(character.aimingFlames)
						{
							AddEffect(new Effect(4f, EffectType.Fire, startHealth * 0.5f, character));
						}else{
							AddEffect(new Effect(2f, EffectType.Fire, startHealth * 0.14f, character));
						}
					}
				}else if(character.rpgCharacter.charClass == Classes.IceWizard){
					character.TriggerDamage(this, 0.9f, 1f, true, false);
					if(!HasEffect(EffectType.Ice))
					{
						AddEffect(new Effect(2f, EffectType.Ice, 0f, character));
					}
				}else if(character.rpgCharacter.charClass == Classes.Rogue){
					Debug.LogWarning("Suppressing particle damage due to class!");
				}else{
					character.TriggerDamage(this, 0.8f, 1f, true, false);
				}
				particleDamageTick = Time.time + minParticleDamageFrequency;
			}else{
				Projectile projectile = other.transform.root.GetComponent<Projectile>();
				if (projectile != null && projectile.characterOwner != null && projectile.characterOwner._pview.isMine)
				{
					projectile.characterOwner.TriggerDamage(this, 0.8f, 1f, true, false);
					particleDamageTick = Time.time + minParticleDamageFrequency;
				}
			}
		}
	}
	
	/// <summary>
	/// A Player-tagged collider that is not yet tracked and not dead is registered, the unit is
	/// announced to that character, and the display is shown. SpawnEnemy and DamageUnit also call
	/// this directly with a character's collider. A PlayerWeapon collider makes its owner deal
	/// damage, on that owner's client.
	/// </summary>
	public void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			CharController controller = other.GetComponent<CharController>();
			if(controller != null)
			{
				if(!aggression.ContainsKey(controller))
				{
					if(!controller.isDead)
					{
						RegisterCharacter(controller);
						if(enemyDisplay != null)
						{
							enemyDisplay.SwitchCamera();
						}
						controller.RegisterNearbyEnemy(this);
						if(enemyDisplay != null)
						{
							enemyDisplay.ToggleDisplay(true);
						}
						if(enemyDisplay != null)
						{
							if(!enemyDisplay.gameObject.activeSelf)
							{
							enemyDisplay.gameObject.SetActive(true);
							}
						}
					}
				}
			}
		}else if(other.CompareTag("PlayerWeapon")){
			CharController controller = other.transform.root.GetComponent<CharController>();
			if(controller != null)
			{
				if(controller._pview.isMine)
				{
					controller.TriggerDamage(this, 1f, 1f, true, false);
				}
			}
		}
	}

	public void AddTrap(TrapBase trap)
	{
		if(_pview.isMine)
		{
			traps.Add(trap);
		}
	}

	public void RemoveTrap(TrapBase trap)
	{
		if(traps.Contains(trap))
		{
			traps.Remove(trap);
		}
	}
	
	/// <summary>
	/// A trap farther than 1 unit is dropped. A one-shot trap deals its fraction of max health once
	/// and is removed, so 0.1 on a 200 HP unit is 20. A continuous trap deals it whenever CanDamage
	/// allows.
	/// </summary>
	protected virtual void ProcessTraps()
	{
		if(traps.Count > 0)
		{
			for (int i = 0; i < traps.Count; i++)
			{
				if(traps[i] != null)
				{
					if(Vector3.Distance(_transform.position, traps[i].transform.position) > 1f)
					{
						if(traps.Count > i)
						{
							traps.RemoveAt(i);
						}
					}else{
						if(!traps[i].continuous)
						{
							DamageUnit(startHealth * traps[i].damageAmount, null);
							if(traps.Count > i)
							{
								traps.RemoveAt(i);
							}
						}else if(traps[i].CanDamage()){
							DamageUnit(startHealth * traps[i].damageAmount, null);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Damages the current targetController with GetDamageAmount times multiplier, and adds the
	/// on-hit status worth statusDamageAmount of that damage when enabled.
	/// </summary>
	public virtual void TriggerDamage(CharController target, float multiplier = 1f)
	{
		float damage = GetDamageAmount() * multiplier;
		if(targetController != null)
		{
			targetController.DamageCharacter(damage, this, 0);
			if(applyStatusOnHit)
			{
				targetController.AddEffect(new Effect(effectDuration, statusEffectType, damage * statusDamageAmount));
			}
		}
	}
	
	/// <summary>
	/// An animator detached for a climb or intro is no longer a child, so it would survive this
	/// object unless destroyed here.
	/// </summary>
	private void OnDestroy()
	{
		if(enemyDisplay != null)
		{
			enemyDisplay.RemoveDisplay();
		}
		if(_animator != null)
		{
			if(_animator.transform.parent == null)
			{
				Destroy(_animator.gameObject);
			}
		}
	}
	
	public virtual void OnCollisionEnter(Collision collision)
	{
	}
	
	/// <summary>
	/// Null or dead characters are ignored, and a new entry starts at 0. The target is re-evaluated
	/// on every call, even for characters already tracked.
	/// </summary>
	public void RegisterCharacter(CharController character)
	{
		if(character == null)
		{
			return;
		}
		if(character.isDead)
		{
			return;
		}
		if(!aggression.ContainsKey(character))
		{
			aggression.Add(character, 0f);
		}
		
		UpdateTarget();
	}
	
	public void DeregisterCharacter(CharController character)
	{
		if(aggression.ContainsKey(character))
		{
			aggression.Remove(character);
		}
		UpdateTarget();
	}
	
	public void UpdateAggressionValue(CharController character, float newDamage)
	{
		if(aggression.ContainsKey(character))
		{
			aggression[character] += newDamage;
		}
		UpdateTarget();
	}
	
	private void PrintAggression()
	{
	}
	
	/// <summary>
	/// Owner only. Normally it picks the living entry with the highest score, keeping the earlier
	/// one on ties. While canChangeTarget is set it takes the entry at a random position in
	/// dictionary order instead. The choice is recorded with EnemyManager, and a change of target
	/// is sent as a buffered RPC.
	/// </summary>
	public void UpdateTarget()
	{
		if(!_pview.isMine)
		{
			return;
		}
		CharController newTarget = null;
		if(aggression.Count > 0)
		{
			bool valid = canChangeTarget;
			int randomFowards = Random.Range(0, aggression.Count);
			int count = 0;
			float highestAggro = -1f;
			foreach(KeyValuePair<CharController,float> pair in aggression)
			{
				if(valid && count == randomFowards)
				{
					newTarget = pair.Key;
					break;
				}
				if(pair.Value > highestAggro || newTarget == null || valid)
				{
					if(valid)
					{
						canChangeTarget = false;
					}
					if(!pair.Key.isDead)
					{
						newTarget = pair.Key;
						highestAggro = (valid) ? float.MaxValue : pair.Value;
					}
				}
				count++;
			}
		}
		if(canChangeTarget)
		{
			canChangeTarget = false;
		}
		EnemyManager.inst.RegisterEncounterTarget(targetController, newTarget, this);
		// Going from no target to a target counts as entering combat. Having no target after the
		// update always unblocks input and runs OnExitedCombat, even if there was none before.
		bool entered = false;
		if(targetController == null && newTarget != null)
		{
			// Entered radius
			entered = true;
		}
		if(targetController == null || targetController != newTarget)
		{
			targetController = newTarget;
			if(targetController != null)
			{
				if(NM.inst.isOnlineGame && _pview.isMine)
				{
					_pview.RPC("Network_UpdateTarget", PhotonTargets.OthersBuffered, newTarget.name);
				}
			}
		}else{
			targetController = newTarget;
		}
		
		if(targetController == null)
		{
			blockInput = false;
			OnExitedCombat();
		}
		if(entered)
		{
			OnEnteredCombat();
		}
	}

	private IEnumerator BlockInput(float time)
	{
		blockInput = true;
		yield return new WaitForSeconds(time);
		blockInput = false;
	}

	/// <summary>
	/// Returns true when the point lies behind the unit's facing (negative dot product).
	/// </summary>
	private bool GetForward(Vector3 target)
	{
		Vector3 forward = _transform.TransformDirection(Vector3.forward);
		Vector3 toTarget = target - _transform.position;
		return Vector3.Dot(forward, toTarget) < 0f;
	}

	/// <summary>
	/// Returns true when the point lies on the unit's right side, since the dot product with its
	/// left is negative.
	/// </summary>
	private bool GetLeft(Vector3 target)
	{
		Vector3 left = _transform.TransformDirection(Vector3.left);
		Vector3 toTarget = target - _transform.position;
		return Vector3.Dot(left, toTarget) < 0f;
	}
	
	/// <summary>
	/// Replaces the shown weapon: melee on the right root with meleeWeaponScale, ranged on the left
	/// root at native scale. The enemy variant node is shown and the player node hidden.
	/// </summary>
	public void UpdateWeaponVisuals()
	{
		if(visibleWeapon != null)
		{
			Destroy(visibleWeapon.gameObject);
		}
		if(combatType == CombatType.Melee)
		{
			if(currentMeleeWeapon != null)
			{
				ItemVisual iv = Instantiate(currentMeleeWeapon, rightWeaponRoot.position, rightWeaponRoot.rotation) as ItemVisual;
				if(iv != null)
				{
					Transform visual = iv.transform;
					visual.parent = rightWeaponRoot;
					visual.localPosition = Vector3.zero;
					visual.localEulerAngles = Vector3.zero;
					visual.transform.localScale = meleeWeaponScale;

					if(iv.enemyNull != null)
					{
						iv.enemyNull.SetActive(true);
						iv.playerNull.SetActive(false);
					}
					visibleWeapon = visual;
					iv.RemoveItemVisual();
				}else{
					Debug.LogError("COULD NOT FIND ITEM VISUAL");
				}
			}
		}else if(combatType == CombatType.Ranged){
			if(currentRangedWeapon != null)
			{
				ItemVisual iv = Instantiate(currentRangedWeapon, leftWeaponRoot.position, leftWeaponRoot.rotation) as ItemVisual;
				if(iv != null)
				{
					Transform visual = iv.transform;
					visual.parent = leftWeaponRoot;
					visual.localPosition = Vector3.zero;
					visual.localEulerAngles = Vector3.zero;

					if(iv.enemyNull != null)
					{
						iv.enemyNull.SetActive(true);
						iv.playerNull.SetActive(false);
					}
					visibleWeapon = visual;
					iv.RemoveItemVisual();

				}else{
					Debug.LogError("COULD NOT FIND ITEM VISUAL");
				}
			}
		}
	}
	#region UTILITY
	/// <summary>
	/// Flashes locally while alive, and online sends the amount with the last attacker's name
	/// (empty if none), so other clients subtract the health themselves.
	/// </summary>
	public void FlashUnit(float amount)
	{
		if(Health > 0)
		{
			StartCoroutine(FlashUnitNow());
		}
		if(NM.inst.isOnlineGame)
		{
			if(lastAttacker != null)
			{
				_pview.RPC("Network_FlashUnit", PhotonTargets.Others, lastAttacker.name, amount);
			}else{
				_pview.RPC("Network_FlashUnit", PhotonTargets.Others, string.Empty, amount);
			}
		}
	}
	
	/// <summary>
	/// Swaps each enabled renderer that has a cached material to the flash material for 0.2 s, then
	/// restores it. Hits during a flash do not extend it.
	/// </summary>
	IEnumerator FlashUnitNow()
	{
		if(flashing){
			yield break;
		}
		flashing = true;
		for(int i = 0; i < _renderers.Length; i++)
		{
			if(_renderers[i] != null)
			{
				if(_renderers[i].enabled)
				{
					if(cachedMaterials[i] != null)
					{
						_renderers[i].material = GM.inst.enemyFlashMaterial;
					}
				}
			}
		}
		yield return new WaitForSeconds(0.2f);
		for(int i = 0; i < _renderers.Length; i++)
		{
			if(_renderers[i] != null)
			{
				if(_renderers[i].enabled)
				{
					if(cachedMaterials[i] != null)
					{
						_renderers[i].material = cachedMaterials[i];
					}
				}
			}
		}
		flashing = false;
	}
	
	/// <summary>
	/// Resamples at most every tileUpdateInterval plus 0 to 0.5 s, so enemies do not all cast on
	/// the same frame. It casts down half the collider height plus 0.1, and keeps the previous tile
	/// when nothing is hit.
	/// </summary>
	public void UpdateCurrentTile(bool force = false)
	{
		if(Time.time > nextTileUpdate || force)
		{
			nextTileUpdate = Time.time + tileUpdateInterval + Random.Range(0, 0.5f);
			if(Physics.Raycast(_collider.bounds.center, -Vector3.up, out tileHit, _collider.bounds.size.y * 0.5f + 0.1f, tileLayerMask))
			{
				if(currentTile == null || (currentTile != null && currentTile._collider != tileHit.collider))
				{
					Tile t = tileHit.collider.GetComponent<Tile>();
					if(t != null)
					{
						currentTile = t;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Owner only. It removes the unit without loot, XP or death effects and tells the marker with
	/// false instead of true.
	/// </summary>
	public virtual void KillFromManager()
	{
		if(_pview.isMine)
		{
			EnemyManager.inst.DeregisterEnemy(this);
			if(parentMarker != null)
			{
				parentMarker.OnEnemyKilled(this, false);
			}
			PhotonNetwork.RemoveRPCs(_pview);
			PhotonNetwork.Destroy(gameObject);
		}
	}
	
	public Tile currentTile;
	float nextTileUpdate = 0f;
	RaycastHit tileHit;
	[HideInInspector]
	public float tileUpdateInterval = 0.5f;
	
	/// <summary>
	/// Solves launch speed for a fixed angle with gravity scaled by 0.95: v = sqrt(d × g × 0.95 /
	/// sin 2a). For example, 6 units away at 45° on level ground gives about 7.48 along a direction
	/// rising 6 over 6. The height correction adds h / tan a to the distance, so a target 1 higher
	/// at 45° adds 1.
	/// </summary>
	protected Vector3 BallisticVelClassic(Vector3 target, float angle, float posYoffset) {
		Vector3 dir = target - _transform.position; // get target direction
		float h = dir.y;  // get height difference
		dir.y = 0;  // retain only the horizontal direction
		float dist = dir.magnitude ;  // get horizontal distance
		float a = angle * Mathf.Deg2Rad;  // convert angle to radians
		dir.y = dist * Mathf.Tan(a) + posYoffset;  // set dir to the elevation angle
		dist += h/Mathf.Tan(a); // correct for small height differences

		// calculate the velocity magnitude
		float vel = Mathf.Sqrt(dist * (Physics.gravity.magnitude * 0.95f) / Mathf.Sin(2*a));
		// When the square root has no real answer, the unscaled aim vector times 0.35 is returned
		// instead.
		if(float.IsNaN(vel))
		{
			return dir * 0.35f;
		}
		return vel * dir.normalized;
	}
	#endregion
	
	#region ANIMATION TRIGGER FUNCTIONS
	/// <summary>
	/// Starts at a random index, advances one step before each check, and takes the first name that
	/// differs from last; if every name equals last, last is replayed. The name is prefixed with
	/// "Base Layer." before hashing.
	/// </summary>
	private void CycleAnimation(string last, string[] options)
	{
		if(_pview.isMine)
		{
			int point = Random.Range(0, options.Length);
			string nextAnim = last;
			for (int i = 0; i < options.Length; i++)
			{
				point++;
				if(point == options.Length)
				{
					point = 0;
				}
				if(options[point] != last)
				{
					nextAnim = options[point];
					break;
				}
			}
			int trig = Animator.StringToHash(string.Format("Base Layer.{0}", nextAnim));
			_animator.CrossFade(trig, 0.2f);
			if(NM.inst.isOnlineGame && !NM.inst.inTransition)
			{
				_pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, trig, 0.2f, 0, 0f);
			}
		}
	}

	private IEnumerator ResetAttack()
	{
		yield return new WaitForSeconds(1f);
		attacking = false;
	}

	/// <summary>
	/// With an attack SFX set, it plays at volume 0.6 and a pitch between 0.65 and 0.75; otherwise
	/// the AudioSource's clip plays at a pitch of 1 ± 0.15.
	/// </summary>
	protected virtual void PlayAudio_Attack(bool pitch)
	{
		if(!GM.CanSFX())
		{
			return;
		}
		if(myAttackSFX != SFX.None)
		{
			SoundManager.inst.PlayEnemySFXat(myAttackSFX, _transform.position, 0.6f, 1f + Random.Range(-0.35f, -0.25f));
		}else if(_audioAttack != null && _audioAttack.clip != null)
		{
			SoundManager.inst.PlayProximityClipAtPos(_audioAttack.clip, _transform.position, 1f, 1f + Random.Range(-0.15f, 0.15f));
		}
	}

	/// <summary>
	/// Makes the death sound play once across KillUnit and Network_Kill; KillUnit also skips its
	/// hurt sound once this is set.
	/// </summary>
	protected bool hasPlayedDeath = false;
	protected void PlayAudio_Death()
	{
		if(hasPlayedDeath)
		{
			return;
		}
		hasPlayedDeath = true;
		if(myDeathSFX == DeathSFX.Female)
		{
			SoundManager.inst.PlayFemaleDeathSFXAtPos(_transform.position);
		}else if(myDeathSFX == DeathSFX.Male)
		{
			SoundManager.inst.PlayMaleDeathSFXAtPos(_transform.position);
		}else if(myDeathSFX != DeathSFX.None)
		{
			SoundManager.inst.PlayDeathSFXAtPos(myDeathSFX, _transform.position);
		}else{
			if(deathSoundFX != null && deathSoundFX.Length > 0)
			{
				SoundManager.inst.PlayProximityClipAtPos(GetDeathSoundClip(), _transform.position, 1f, 1 + Random.Range(-0.2f, 0.2f));
			}
		}
	}
	#endregion

	/// <summary>
	/// Gates all the debug logging in this class; it always returns false, so none of that logging
	/// runs.
	/// </summary>
	public bool isSelected
	{
		get
		{
            return false;
		}
	}
}
