/*
 * Holds the state of one player character (input and movement flags, stamina, combat and class
 * toggles, equipment slots, scene references, layer masks and cached Animator hashes) and derives
 * read-only answers from it. Unity serialises the public fields, so values set in the inspector or
 * a prefab replace the initialisers written here. The accessors at the end combine these fields.
 * CanSpecialAttack folds ten flags into one check, and magicCharge wraps the raw charge so a write
 * stamps the time of any increase and refreshes the HUD when the PhotonView is local.
 * nearestPickup clamps and stores the selection index before reading the nearby-object list.
 * Animator state and parameter names are hashed once, when the instance is constructed, so later
 * lookups compare ints instead of strings.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The main character controller that drives player input, movement, combat, inventory, abilities, and visual state.
/// </summary>
public partial class CharController : MonoBehaviour
{
    /// <summary>
    /// These are public const values, so any assembly that reads one has the number baked in at
    /// compile time and must be rebuilt after a change. ROGUE_STAMINA_MODIFIER times 20 gives the
    /// Rogue's 15 in SprintCostPerSecond, although that property uses literals and does not read
    /// this constant.
    /// </summary>
    public const float ROGUE_STAMINA_MODIFIER = 0.75f;
    public const float INVULNERABLE_DAMAGE_DAMPENER = 0.5f;
    public const float TURTLE_DAMAGE_MODIFIER = 0.1f;
    public const float XP_BOOST_MULTIPLIER = 1.5f;

    public HealingPortal lastCheckpoint;
    public Character rpgCharacter;
    public PhotonView _pview;
    public Transform visualRoot;
    public bool blockInput;
    public float blockSprint;
    float analyticsBreadcrumpTimer;
    float lastTileChange;
    public Collider currentCollider;
    public Tile currentTile;
    public GameObject lavaLight;
    public Light[] lavaLights;

    /// <summary>
    /// The bool is only the anchor for the InspectorNoteAttribute, which receives the heading and
    /// text passed here. The same pattern repeats for each note field further down.
    /// </summary>
    [InspectorNoteAttribute("States", "Current information on the character")]
    public bool noteStates;
    float moveTimer;
    public bool moving;
    public bool climbing;
    public bool highClimbing;
    public bool ladderClimbing;
    public bool attacking;
    public bool defending;
    public bool aiming;
    public bool dodging;
    public bool inMenu;
    public bool isPaused;
    public bool chargingRanged;
    public bool castingMagic;
    public bool carryingObject;
    public bool isDead;
    public bool invulnerable;
    public bool godMode;
    public bool inMenuTransition;
    public float nextMenuTransition;
    public bool jumping;
    public bool specialAttackActive;
    private float lastInteract;
    private bool resetTrails;
    private bool lastFrameBlockState;
    public bool inCombat;
    public bool holdingSpecialAttack;

    [InspectorNoteAttribute("Movement", "")]
    public bool noteMovement;
    private TileMovementState tileMovementState;
    private float distanceFromCurrentTile;
    private float nextJump;
    private float lastHighClimb;
    private float mouseMagnitude;
    private Ladder currentLadder;
    private int ladderStage;
    private float blockFall;
    private float dodgeResetTime;
    private float lastDamage;
    private bool isMMouseDragging;
    private Vector3 lastMMHitPos;
    private bool isLMouseDragging;
    private Vector3 lastLMHitPos;

    [InspectorNoteAttribute("Running/Sprinting", "")]
    public bool noteRunning;
    private float actualMidAirDampener;
    /// <summary>
    /// The current value is paired with maxStaminaAmount; normalizedStaminaAmount divides the two.
    /// Both are hidden from the inspector but still public, so they stay reachable from code.
    /// </summary>
    [HideInInspector]
    public float currentStaminaAmount;
    [HideInInspector]
    public float maxStaminaAmount;
    private float staminaRechargeBlockTime;
    public PhysicMaterial nonGroundedPhysicsMaterial;
    private float nextWaterDamageTime;

    [InspectorNoteAttribute("Combat", "")]
    public bool noteCombat;
    public CombatType combatType;
    public bool queuedAttack;
    private float nextAttackTime;
    public AttackType nextAttack;
    public float rangedAttackChargeAmount;
    private float dragonDamageTick;
    private float particleDamageTick;
    private float lavaTick;
    /// <summary>
    /// Raw, unrounded charge. Writes should go through magicCharge so that lastReceivedMagic and
    /// the HUD stay in step; assigning mCharge directly skips both.
    /// </summary>
    private float mCharge;
    /// <summary>
    /// Stamped with Time.time by the magicCharge setter, but only when a write raises the charge.
    /// Writes that lower it or leave it equal keep the old time.
    /// </summary>
    private float lastReceivedMagic;
    private bool tappingMagic;
    private float tapStart;
    private int taps;
    public Vector3[] combatPositions;
    private EnemyController[] occupiedPositions;
    private float lastJitter;
    public Navigation currentDpadNavigation;
    private float nextRangedAttack;

    [InspectorNoteAttribute("Audio", "Character specific audio")]
    public bool noteAudio;
    public AudioClip carryObjectLiftSound;
    public AudioClip carryObjectPlaceSound;
    public AudioClip defaultSecondaryStartSound;
    public AudioControllerFX[] effectAudio;

    [InspectorNoteAttribute("Pathfinding", "")]
    public bool notePathfinding;
    public Vector3 currentTarget;
    private Collider lastClickedCollider;
    public int pathIndex;
    public float distMag;
    private Vector3 seekPos;
    private bool fetchingPath;
    public List<Vector3> path;
    public int pathLength;
    public bool usingPathfinding;
    public bool moved;
    public bool sprinting;

    [InspectorNoteAttribute("Internal", "")]
    public bool noteInternal;
    [HideInInspector]
    public Transform _transform;
    [HideInInspector]
    public Rigidbody _rigidbody;
    [HideInInspector]
    public Collider _collider;
    [HideInInspector]
    public CapsuleCollider _capsuleCollider;
    public Animator _animator;
    public Renderer _renderer;
    private Transform groundedRoot;
    private Texture2D cachedSkinMask;
    public SphereCollider _fogWarRange;
    public GameObject _dungeonLight;
    public Transform _camTragetTransform;
    public WaterSplash _splash;
    public Transform rightWeaponRoot;
    public Transform leftWeaponRoot;
    public Transform leftTomeRoot;
    public Transform leftShoulderRoot;
    public Transform rightShoulderRoot;
    public Transform chestRoot;
    public Transform midRoot;
    public Transform hipsRoot;
    public Transform carryObjectRoot;
    public Transform uiTarget;
    public Transform pickupPlaceTransform;
    public Transform rangedTargetTransform;
    public SkinnedMeshRenderer glovesRenderer;
    public SkinnedMeshRenderer bootRenderer;
    public SkinnedMeshRenderer chestRenderer;
    public GameObject disableObject;
    private UIPlayerDisplay healthDisplay;
    public Transform headBone;
    public ParticleSystem particleSystem;
    public Transform rangedFirePoint;
    public Ragdoll deathObject;
    public Ragdoll currentRagdoll;
    private CharController spectatingCharacter;
    public ElementalParticleSet[] particleSets;
    private float startDrag;

    [InspectorNoteAttribute("Layers", "")]
    public bool noteLayers;
    /// <summary>
    /// Public LayerMasks are set in the inspector; the masks below default to no layers unless
    /// assigned there.
    /// </summary>
    public LayerMask clickMovementLayerMask;
    public LayerMask jumpRaycastLayerMask;
    public LayerMask isGroundedMask;
    public LayerMask attackMask;
    public LayerMask rangedTargetingMask;
    public LayerMask itemInteractLayer;
    public LayerMask playerLayer;
    public LayerMask heavyAttackSightMask;
    public LayerMask destructibleObjectMask;

    [InspectorNoteAttribute("Animation", "")]
    public bool noteAnimation;
    /// <summary>
    /// Current combat animation set, separate from defaultCombatAnimationSet and the
    /// combatAnimationSets list declared further down.
    /// </summary>
    [HideInInspector]
    private CombatAnimationSet currentAnimationSet;
    public RuntimeAnimatorController noWeaponAnimationSet;

    [InspectorNoteAttribute("Interaction", "")]
    public bool noteInteraction;
    public int pickupSelectionIndex;
    public CarryObject heldObject;

    [InspectorNoteAttribute("Stats", "")]
    public bool noteStats;
    private float nextStatTick;

    [InspectorNoteAttribute("Weapons/Gear", "")]
    public bool noteWeapons;
    public Weapon currentRightWeaponPri;
    public Weapon currentRightWeaponAlt;
    public Weapon currentLeftWeapon;
    public TimedItem currentTimedItem;
    public DragonRing currentDragonRing;
    public Booster currentBooster;

    // weapon swapping
    private ItemVisual visibleRightWeapon;
    private ItemVisual visibleLeftWeapon;
    private ItemVisual visibleChestPiece;
    private ItemVisual visibleLeftShoulder;
    private ItemVisual visibleHelmet;
    private GameObject visibleRightShoulder;
    private GameObject visibleHips;
    private GameObject visibleMid;
    private bool useLeftHandRangedOrigin;
    public Transform headLook;

    [InspectorNoteAttribute("Visual Customisation", "")]
    public bool noteVisualCustomisation;
    public SkinnedMeshRenderer visualBody;
    public Renderer currentHairR;
    public MeshFilter currentHairM;
    public Renderer currentHeadR;
    public MeshFilter currentHeadM;

    [InspectorNoteAttribute("Upgrade Effects", "")]
    public bool noteUpgradeEffects;
    // chargeup vfx
    public ParticleSystem[] upgradeParticles;
    public Light upgradeLight;
    public Transform upgradeRoot;

    // cached
    private bool grabbingRPGdetails;

    [InspectorNoteAttribute("Effects", "")]
    public bool noteEffects;
    // effects
    private float nextEffectTick;

    // particle effects
    public ParticleSystem healthPotionEffect;
    public ParticleSystem manaPotionEffect;

    [InspectorNoteAttribute("Networking", "")]
    public bool noteNetworking;
    // networking
    public SyncRigidbody syncRB;

    [InspectorNoteAttribute("Class Specfic Visuals", "")]
    public bool noteClassVisuals;
    // visuals
    public ParticleSystem[] handEmitters;
    public Light[] handLights;
    public bool lightRampOn;
    public bool lightRampOff;

    [InspectorNoteAttribute("Secondary Attacks", "")]
    public bool noteSecondaryAttacks;
    // secondary attack
    public GameObject explodeSecondaryPrefab;
    public GameObject spearSecondaryEffect;
    public GameObject greatswordSecondaryEffect;
    public GameObject hammerSecondaryEffect;
    public GameObject staffSecondaryEffect;
    public GameObject frostStaffSecondaryEffect;
    public GameObject iceShieldDetonateEffect;
    public GameObject daggerSecondaryEffect;
    public GameObject shortSwordsSecondaryEffect;
    public GameObject shieldBashEffect;

    [InspectorNoteAttribute("Special Attacks", "")]
    public bool noteSpecialAttacks;

    [InspectorNoteAttribute("Class: Fighter", "")]
    public bool noteFighter;
    private float passiveRageRechargeTick;
    public bool spinning;
    [HideInInspector]
    public bool vacuumPushBack;
    [HideInInspector]
    public bool triggeredShieldPush;
    [HideInInspector]
    public bool completedShieldPush;
    public bool beserking;
    public float beserkTimeLeft;
    public HeatWaveEffect shieldPushEffect;
    public GameObject vortexEffect;
    public GameObject vortexLandEffect;
    public ParticleSystem whirlwindEffect;
    public Tornado tornadoComponent;
    public bool turtling;
    public ParticleSystem turtleEffect;

    [InspectorNoteAttribute("Class: Fire Lord", "")]
    public bool noteFirelord;
    public bool aimingFlames;
    public SkinnedMeshRenderer sleevesRenderer;
    public GameObject fireCastObject;
    public GameObject fireAOEEffect;
    public ParticleSystem[] fireSystems;
    public Transform fireExpanderParent;
    public ParticleSystem fireExpander;
    [HideInInspector]
    public bool fireSpinFinished;
    [HideInInspector]
    public bool deployIgniteAttack;
    [HideInInspector]
    public bool fireRainSummoned;
    public Projectile fireRainProjectile;
    public FireMine fireMinePrefab;
    public GameObject fireBoltInHand;

    [InspectorNoteAttribute("Class: Frost Wizard", "")]
    public bool noteFrostWizard;
    public GameObject frostCastObject;
    public GameObject frostAOEEffect;
    public GameObject frostBounceEffect;
    [HideInInspector]
    public bool beginIceChain;
    public bool iceShieldActive;
    public float iceShieldCountdown;
    public GameObject iceShieldEffect;

    [InspectorNoteAttribute("Class: Rogue", "")]
    public bool noteRogue;
    public bool isStealthed;
    public ParticleSystem stealthParticle;
    public GameObject stealthBreakEffect;
    [HideInInspector]
    public bool deployRogueMine;
    public ElectricMine electricMinePrefab;
    public GameObject electicMineInHand;
    public Projectile bladeWhirlPrefab;
    public Projectile rogueGrenade;
    public RogueSmokeBombEventReceiver smokeBombEffect;
    public GameObject focusShardInHand;

    public DamageType lastDamageType;
    private EnemyController lastAttackedBy;
    private float health;
    private bool isShowingPlayerName;
    public bool isReady;
    private bool hasMoved;
    private bool deployedHint;
    private float timeSinceLastMove;
    private Tile dropTargetTile;
    private Tile lastValidDropTile;
    private bool lastSprintInput;
    private bool gameOverReset;
    private Vector3 cachedDodgeAngle;
    [HideInInspector]
    public float rangedLeadAmount;
    private GameObject leadIndicator;
    private float nextMoveTick;
    private float effectLockOut;
    private float nextCleanup;
    [HideInInspector]
    public RogueHandVisualType rogueHandVisualType;
    private float lastNPCTalk;
    private bool checkedEndMarker;
    public bool allowInventoryOverflow;

    private float nextObscurerCheck;
    private Transform camTran;
    private Vector3 p1;
    private RaycastHit[] cols;
    private Collider theCol;
    private float obscureTimer;
    private float oldCamAngleY;
    private float rampUp;
    private float rampDown;
    private Transform animatorParent;
    private Transform lastRagdollStand;
    private bool guidedJump;
    private Transform targetNull;
    private float jumpStartTime;
    private bool debugMoving;
    private bool physicsMove;

    [HideInInspector]
    public bool externalOpenMenuInput;
    [HideInInspector]
    public bool externalCycleSpectateLeft;
    [HideInInspector]
    public bool externalCycleSpectateRight;
    [HideInInspector]
    public MouseAttackInput lastMouseAttackInput;
    private float nextAttackInput;
    private float nextStaminaMessage;
    private float nextDodgeMessage;
    [HideInInspector]
    public float inventoryInputDelay;
    private bool triggerControllerWeaponSwap;
    private bool isUpgrading;

    // Ranged state
    private bool hasQueuedRangedAttack;
    private bool spreadShotActive;
    private Projectile_Shuriken workingShuriken;
    private bool cachedTargetEnemy;
    private Collider cachedEnemyCollider;
    private bool flashing;
    private bool respawnReady;
    private float nextLavaDamageTime;
    private float blockSwapWeaponUntil;
    [HideInInspector]
    public bool blockNextReset;
    private float lastTomeAttack;
    private float nextSkillRingTick;

    /// <summary>
    /// Vector3.zero is the starting value until a checkpoint position is written. Because it is
    /// public, a serialised scene value takes its place.
    /// </summary>
    public Vector3 lastCheckpointPos = Vector3.zero;
    /// <summary>
    /// Starts as string.Empty rather than null, so string comparisons against it never need a null
    /// check.
    /// </summary>
    public string cachedClass = string.Empty; // cached class for quick comparison
    private float visualPositionLerper = 8f;
    /// <summary>
    /// canAttack and isGrounded both start true. Both must stay true for CanSpecialAttack to pass.
    /// </summary>
    public bool canAttack = true;
    public bool isGrounded = true;
    public float mouseDeadZoneMagnitude = 2f;
    public float minMoveSpeed = 2f;
    public float maxMoveSpeed = 3.5f;
    /// <summary>
    /// The private working speed starts at 2, the same as minMoveSpeed. It is not serialised, so
    /// the inspector cannot change this start value.
    /// </summary>
    private float actualMaxMoveSpeed = 2f;
    private float classMoveMultiplier = 1f;
    public float actualMoveSpeed = 2f;
    public float playerRotSpeed = 5f;
    public float rotSpeed = 1f;
    public float sprintMultiplier = 2f;
    public float jumpHeight = 2f;
    public float midAirMovementMultiplier = 0.2f;
    public float rollForce = 2f;
    public float rollLockTime = 1f;
    public float mmbSensitivity = 5f;
    private Vector3 tileDistanceDelta = Vector3.zero;
    private Vector3 lastTilePos = Vector3.zero;
    [HideInInspector]
    public Vector3 mouseLook = Vector3.zero;
    private bool canStepLadder = true;
    private Vector2 keyboardInput = Vector2.zero;
    private Vector3 lastMMDragPos = Vector3.zero;
    private Vector3 lastMMPos = Vector3.zero;
    private Vector3 lastLMDragPos = Vector3.zero;
    private Vector3 lastLMPos = Vector3.zero;
    [HideInInspector]
    public Vector3 moveDelta = Vector3.zero;
    private bool attackButtonReleased = true;
    public float climbRaycastLength = 0.3f;
    public float isGroundedRaycastLength = 1f;
    public float autoKillHeight = -10f;
    public float waterDamageHeight = -0.5f;
    private Vector3 cachedRotationDelta = Vector3.zero;
    /// <summary>
    /// Public lists are created here so they are never null at construction. Unity serialisation
    /// may replace them with the list stored in the scene or prefab.
    /// </summary>
    public List<EnemyController> nearbyHostiles = new List<EnemyController>();
    public float dragonDamageCooldown = 1f;
    public float minParticleDamageFrequency = .5f;
    public float lavaDamageFrequency = 1f;
    /// <summary>
    /// Base charge used by mChargePerHit, which triples it when a Skill ring is active. With the
    /// default of 2, that gives 2 normally and 6 with the ring.
    /// </summary>
    public float magicChargePerHit = 2f;
    public float attackPushAmount = 1f;
    public float positionJitterFrequency = 5f;
    public float rangedAttackFrequency = 2f;
    public float distCheck = 1f;
    public List<Transform> characterBones = new List<Transform>();
    private Dictionary<string, Transform> boneDictionary = new Dictionary<string, Transform>();
    private Dictionary<Renderer, Material> skinRenderers = new Dictionary<Renderer, Material>();
    private Dictionary<Renderer, Color> startSkinColors = new Dictionary<Renderer, Color>();
    /// <summary>
    /// LayerMask converts implicitly from int. 512 is 1 &lt;&lt; 9, so the default mask has only
    /// layer 9 set.
    /// </summary>
    public LayerMask tileMask = 512;
    public CombatAnimationSet defaultCombatAnimationSet = new CombatAnimationSet();
    public List<CombatAnimationSet> combatAnimationSets = new List<CombatAnimationSet>();
    public List<InteractiveObject> nearbyInteractiveObjects = new List<InteractiveObject>();
    public float sprintRechargeModifier = 1f;
    /// <summary>
    /// ObscuredFloat, from the anti-cheat toolkit imported above, stores the value in encoded form
    /// and converts implicitly from the float literal 100f.
    /// </summary>
    public ObscuredFloat startHealth = 100f;
    public float weaponRange = 1f;
    public float secondaryAttackStaminaCost = 0.3f;
    public float secondaryAttackSplashForce = 1f;
    public float secondaryAttackStunDuration = 1f;
    public float dodgeStaminaCost = 0.1f;
    public List<Effect> currentEffects = new List<Effect>();
    public List<ParticleSystem> effectVisuals = new List<ParticleSystem>();

    // light speed
    public float lightMaxIntensity = 3f;
    public float lightOnRampSpeed = 1f;
    public float lightOffRampSpeed = 1f;

    /// <summary>
    /// Four slots are allocated up front, so indexes 0 to 3 are valid. Each starts at the type's
    /// default until assigned or overwritten by serialisation.
    /// </summary>
    public CharacterAbility[] characterAbilities = new CharacterAbility[4];

    // passive perks
    public float passiveRageRechargeRate = .5f;
    public List<FireMine> spawnedFireMines = new List<FireMine>();
    public bool fireSwordActive = true;
    public float iceShieldDuration = 6f;
    public float bladeWhirlFrequency = 0.3f;
    public float bladeWhirlDuration = 5f;
    public float flashPowderRange = 3f;
    public float greandeThrowForce = 1f;
    private float dropForce = 200f;

    // Special FSM animation callbacks
    private int[] attackStage1 = { Animator.StringToHash("Attack FSM.Attack1"), Animator.StringToHash("Attack FSM.Attack1_2") };
    private int[] attackStage2 = { Animator.StringToHash("Attack FSM.Attack2"), Animator.StringToHash("Attack FSM.Attack2_2") };
    private int[] attackStage3 = { Animator.StringToHash("Attack FSM.Attack3"), Animator.StringToHash("Attack FSM.Attack3_2") };
    /// <summary>
    /// Three heavy-attack states, against one ranged-attack state in the next array. Code walking
    /// these arrays must use their Length rather than assume the same count.
    /// </summary>
    private int[] heavyAttacks = { Animator.StringToHash("Attack FSM.HeavyAttack 1"), Animator.StringToHash("Attack FSM.HeavyAttack 2"), Animator.StringToHash("Attack FSM.HeavyAttack 3") };
    private int[] rangedAttacks = { Animator.StringToHash("Attack FSM.Ranged Attack 1") };
    private int anim_magicAttack = Animator.StringToHash("Attack FSM.Magic 1");
    private int anim_wave = Animator.StringToHash("Misc Events.Wave");

    // Misc anims
    private int anim_equip = Animator.StringToHash("Misc Events.ChangeEquipCombat");
    private int anim_Jump = Animator.StringToHash("Misc Events.Jump");
    private int anim_HighJump = Animator.StringToHash("Base Layer.HighClimb");
    private int anim_LadderFinish = Animator.StringToHash("Base Layer.LadderFinish");

    // idles
    private int anim_Idle = Animator.StringToHash("Idle FSM.Idle Base");
    private int anim_IdleCarry = Animator.StringToHash("Idle FSM.Idle Carrying");
    private int anim_Roll = Animator.StringToHash("Base Layer.Dodge");
    private int anim_Defending = Animator.StringToHash("Base Layer.Defending");

    // movement
    private int anim_WalkBase = Animator.StringToHash("Walk FSM.Walk Base");
    private int anim_WalkCombat = Animator.StringToHash("Walk FSM.Walk Combat");

    // climbing
    private int[] ladderClimbs = { Animator.StringToHash("Base Layer.LadderClimb1"), Animator.StringToHash("Base Layer.LadderClimb2") };
    private int ladderStartPose = Animator.StringToHash("Base Layer.LadderClimb2Pose");

    // special attacks
    private int specialSpinStart = Animator.StringToHash("Special Attacks.SpecialSpinStart");
    private int specialSpinEnd = Animator.StringToHash("Special Attacks.SpecialSpinEnd");
    private int specialBeserk = Animator.StringToHash("Special Attacks.SpecialBeserk");
    private int specialForcePush = Animator.StringToHash("Special Attacks.SpecialForcePush");
    private int specialVacuum = Animator.StringToHash("Special Attacks.SpecialVacuum");
    private int specialFireRain = Animator.StringToHash("Special Attacks.SpecialFireRain");
    private int specialIceRain = Animator.StringToHash("Special Attacks.SpecialIceRain");
    private int specialFireRing = Animator.StringToHash("Special Attacks.SpecialFireRing");
    private int specialFlamethrowerStart = Animator.StringToHash("Special Attacks.SpecialFlameThrowerStart");
    private int specialIgniteAttack = Animator.StringToHash("Special Attacks.SpecialIgniteAttack");
    private int specialFlamethrowerMid = Animator.StringToHash("Special Attacks.SpecialFlameThrower");
    private int specialIceChain = Animator.StringToHash("Special Attacks.SpecialIceChain");

    // event anims
    private int anim_defend = Animator.StringToHash("Base Layer.Defending");
    private int anim_JumpLong = Animator.StringToHash("Misc Events.Jump Long");
    private int anim_JumpLand = Animator.StringToHash("Misc Events.Jump Land");
    private int anim_JumpShort = Animator.StringToHash("Misc Events.Jump Short");
    private int anim_ShieldBash = Animator.StringToHash("Attack FSM.Shield Bash");
    private int anim_PlantMine = Animator.StringToHash("Attack FSM.Plant Mine");
    private int anim_IceShield = Animator.StringToHash("Attack FSM.Ice Shield");
    private int anim_ThrowBomb = Animator.StringToHash("Attack FSM.Throw Bomb");
    private int anim_fireLordGesture = Animator.StringToHash("Misc Events.Fire Lord Gesture");
    private int anim_iceWizardGesture = Animator.StringToHash("Misc Events.Ice Wizard Gesture");
    private int anim_rogueGesture = Animator.StringToHash("Misc Events.Rogue Gesture");
    private int anim_rogueSpinStart = Animator.StringToHash("Special Attacks.RogueSpinStart");
    private int anim_rogueSpinEnd = Animator.StringToHash("Special Attacks.RogueSpinEnd");
    private int anim_rogueMinePlant = Animator.StringToHash("Special Attacks.RogueMinePlant");

    // Animator parameters
    private int animState_IsGrounded = Animator.StringToHash("Grounded");
    private int animState_Walking = Animator.StringToHash("Walking");
    private int animState_Running = Animator.StringToHash("Running");
    private int animState_Climbing = Animator.StringToHash("Climbing");
    private int animState_Attacking = Animator.StringToHash("Attacking");
    private int animState_InCombat = Animator.StringToHash("InCombat");
    private int animState_Defending = Animator.StringToHash("Defending");
    private int animState_Charging = Animator.StringToHash("Charging");
    private int animState_RangedCharging = Animator.StringToHash("RangedCharging");
    private int animState_CarryingObject = Animator.StringToHash("CarryingObject");
    private int animState_MoveMultiplier = Animator.StringToHash("MoveMultiplier");
    /// <summary>
    /// Hash of a trigger parameter, unlike the bool and float parameters hashed just above it.
    /// </summary>
    private int animTrigger_FinishedFlamethrower = Animator.StringToHash("FinishedFlamethrower");

    public Dictionary<string, ItemPickup> networkedItems = new Dictionary<string, ItemPickup>();
    private List<NPCMarker> npcsSpokenTo = new List<NPCMarker>();
    /// <summary>
    /// The cached layer indexes start at -1, which is not a valid Unity layer index (valid ones run
    /// from 0 to 31).
    /// </summary>
    private int cachedEnemyLayer = -1;
    private int cachedDefaultLayer = -1;
    private int cachedDragonLayer = -1;
    private int cachedPlayerWeaponLayer = -1;
    private List<TrapBase> traps = new List<TrapBase>();
    private Quaternion cacheDodgeRotation = Quaternion.identity;
    private Vector3 oldPos = Vector3.zero;
    [HideInInspector]
    public Vector3 rangedTargetLeadPos = Vector3.zero;
    private float keyboardSensitivity = 5f;
    private List<InteractiveObject> toRemove = new List<InteractiveObject>();

    // cleanup
    private float cleanupInterval = 1f;
    private bool canReset = true;
    private float tileClimbDistance = 0.67f;
    private List<Tile> tileTrail = new List<Tile>();
    private Vector3 jumpTargetPos = Vector3.zero;
    [HideInInspector]
    public Vector2 currentInput = Vector2.zero;
    private Vector2 debugMove = Vector2.zero;
    /// <summary>
    /// Starts as Keyboard, not the enum's first member, so the initial input source is explicit.
    /// </summary>
    [HideInInspector]
    public MouseAttackInput lastSpecialAttackInput = MouseAttackInput.Keyboard;
    /// <summary>
    /// Both start at -1, below any Time.time or non-negative index.
    /// </summary>
    private float lastInput = -1;
    private int lastAttack = -1;
    private float minShieldBashAngle = 45f;
    private float minSpearSecondaryAngle = 90f;
    private float spreadShotDamageMultiplier = 1f;
    private Vector3 cachedRangedTarget = Vector3.zero;
    private List<Collider> cachedRangedHits = new List<Collider>();
    private float damageMultiplier = 1f;

    // cache
    private string currentAttackAnimation = string.Empty;

    /// <summary>
    /// Initialised to SwordLungeSlash; the type is nested in CharController, hence the qualified
    /// name.
    /// </summary>
    private CharController.AttackSFXType sfxRef = CharController.AttackSFXType.SwordLungeSlash;

    /// <summary>
    /// Read from whether lavaLight is active itself (activeSelf), ignoring its parents. The
    /// property needs lavaLight assigned; an inactive parent does not change the answer.
    /// </summary>
    public bool inLava { get { return this.lavaLight.activeSelf; } }

    /// <summary>
    /// True only when there is a current tile and that tile reports IsWater(). A null currentTile
    /// gives false instead of throwing.
    /// </summary>
    public bool inWater
    {
        get
        {
            bool result = false;


            if (this.currentTile != null && this.currentTile.IsWater())
            {
                result = true;
            }

            return result;
        }
    }

#region Class Accessors
/// <summary>
/// All ten conditions must pass: no special already running, and not climbing, high-climbing,
/// attacking, stealthed, dead or carrying, while canAttack and isGrounded are true and blockInput
/// is false. For example, a grounded character carrying an object gets false from the last term
/// alone.
/// </summary>
public bool CanSpecialAttack
{
    get
    {
        return !specialAttackActive && !climbing && !attacking && canAttack && isGrounded && !isStealthed && !blockInput && !highClimbing && !isDead && !carryingObject;
    }
}

/// <summary>
/// lastDamage starts at 0, so before any hit this returns the full Time.time since startup. It only
/// measures time since a hit once lastDamage has been written.
/// </summary>
float TimeSinceLastDamage
{
    get
    {
        return Time.time - lastDamage;
    }
}

/// <summary>
/// Divides current by max stamina: 45 of 60 gives 0.75. There is no clamp, so a current above max
/// gives more than 1. With maxStaminaAmount at 0, float division gives infinity or NaN rather than
/// an exception.
/// </summary>
public float normalizedStaminaAmount
{
    get
    {
        return currentStaminaAmount / maxStaminaAmount;
    }
}

/// <summary>
/// Checks the Skill ring on every read, so the result follows the ring state at the moment of the
/// hit rather than a cached value.
/// </summary>
float mChargePerHit
{
    get
    {
        if(HasActiveRing(RingPerk.Skill))
            return magicChargePerHit * 3f;
        return magicChargePerHit;
    }
}

/// <summary>
/// The getter rounds the stored charge with Mathf.Round, which sends .5 cases to the even
/// neighbour: 47.5 reads as 48, 48.5 as 48, and 48.6 as 49.
/// </summary>
public float magicCharge
{
    get
    {
        return Mathf.Round(mCharge);
    }
    set
    {
        // Only an increase refreshes lastReceivedMagic; spending or resetting the charge leaves
        // the timestamp alone.
        if(this.mCharge < value)
        {
            this.lastReceivedMagic = Time.time;
        }

        // The raw value is stored without clamping, so charges below 0 or above 100 are kept as
        // given.
        this.mCharge = value;

        // The HUD is updated only for the local PhotonView, once the UISecondaryAttack instance
        // exists and the character has a camera ID of 0 or more. Remote copies and characters
        // without a camera ID change the charge silently. The update sends the rounded value plus
        // rpgCharacter.level.
        if(this._pview.isMine && UISecondaryAttack.inst != null && rpgCharacter.cameraID > -1)
        {
            UISecondaryAttack.inst[rpgCharacter.cameraID].SetPower(magicCharge, rpgCharacter.level);
        }
    }
}

/// <summary>
/// Returns magic charge as a 0-1 normalized value (0 = empty, 1 = full).
/// </summary>
public float normalisedMagicCharge
{
    // Uses the rounded magicCharge over 100: a raw 49.6 rounds to 50 and gives 0.5. No clamp is
    // applied, so a charge above 100 returns more than 1 despite the summary.
    get
    {
        return magicCharge / 100f;
    }
}

public float SprintCostPerSecond
{
    get
    {
        // A flat cost per second chosen only by class: 15 for a Rogue, 20 for every other class.
        return rpgCharacter.charClass == Classes.Rogue ? 15f : 20f;
    }
}

/// <summary>
/// Falls back to the character's own cached _transform when there is no ragdoll, so a living
/// character is followed directly.
/// </summary>
public Transform spectateTarget
{
    get
    {
        // if this character is dead continue to spectate the ragdoll midRoot
        if(currentRagdoll != null)
            return currentRagdoll.midRoot;
        return _transform;
    }
}

/// <summary>
/// The returned object is whichever entry pickupSelectionIndex points at, not one chosen by
/// distance. An empty list returns null and leaves the index untouched.
/// </summary>
public InteractiveObject nearestPickup
{
    get
    {
        // select from the list of nearby objects
        if(nearbyInteractiveObjects.Count > 0)
        {
            // The getter writes the clamped index back, so reading it corrects a stale selection.
            // With 3 nearby objects, an index of 5 becomes 2, and -1 becomes 0.
            pickupSelectionIndex = Mathf.Clamp(pickupSelectionIndex, 0, nearbyInteractiveObjects.Count - 1);
            return nearbyInteractiveObjects[pickupSelectionIndex];
        }

        return null;
    }
}
#endregion
}
