using System;
using UnityEngine;
using System.Collections.Generic;

public partial class LevelManager : MonoBehaviour
{
	
	public const bool TRIGGERS_CAN_OVERLAP = true;          //This is used for triggers, if you want to do complex logic
	public static LevelManager inst;						//This class instance

	public const float STARTING_LOOTPOINTS = 5f;			//Just the default amount
	public const int MAX_TILE_COUNT = 1350;					//Maximum number of tiles that can be placed in the world
    public const int MAX_WATER_TILE_COUNT = 4000;           //Maximum number of water tiles that can be placed in the world
    public const int MAXLEVELPOINTS = 10000;				//100% * single player mode
	//###############################################################################################
	public Transform playerPrefab;
	float pEfficiency;
	/// <summary>
	/// The initial value matches STARTING_LOOTPOINTS, but it is a separate literal, so changing the
	/// constant does not change this starting value.
	/// </summary>
	float pLootPoints = 5f;
	public float playerEfficiency
	{
		get
		{
			return pEfficiency;
		}
		set
		{
			// Any value outside -1 to 1 is clamped to the nearest end, so 1.5 is stored as 1 and
			// -3 as -1.
			pEfficiency = Mathf.Clamp(value, -1f, 1f);
		}
	}
	public float lootPoints
	{
		get
		{
			return pLootPoints;
		}
		set
		{
			// Negative values are stored as 0, so subtracting more loot points than are left can
			// never take the total below zero.
			pLootPoints = Mathf.Clamp(value, 0, int.MaxValue);
		}
	}
	public Dictionary<Rarity, int> dropRates = new Dictionary<Rarity, int>();       //Keeps track of the amount of loot dropped
	public Dictionary<LockKeys, int> doorKeys = new Dictionary<LockKeys, int>();    //Keeps track of the keys found on the level
	//###############################################################################################
	public Renderer _groundGrid;							//Used this to set the color temporarily to indicate invalid placement
	public MeshFilter _groundMesh;							//This surface takes the height of the mouse on mouse raycast
	public Transform _groundMeshT;
	public GameObject _groundMeshG;
	Renderer _groundRenderer; 
	public Transform _killBox;								//This is a foam cube under all tiles
	//###############################################################################################
	public Tile markerPlayerSpawn;							//Reference to where the first player spawn marker is
	//###############################################################################################
	[InspectorNote("Player Stuff", "This is all of the player gameplay related stuff")]
	public bool notePlayer;
	public Transform spawnEffect;                           //Particle Effect that shows when PC is respawning or entering the game
	public Transform reSpawnEffect;                         //Particle Effect that shows when PC is respawning
	//=======================================================================================
	[InspectorNote("Tutorial Stuff", "")]
	public bool noteTutes;
	public bool tutorialStage1;                 //Determines if this character has been informed of the game and its mechanics yet
	public bool firstLootDropped;               //Determines if the first LootItem has dropped, if this happens then we'll tie it to the first object collection
	public bool combatHintShown;                //Shows the first tutorial about combat, dodging and attacking
	public bool potionHintShown;
	public bool checkpointHintShown;
	public bool tutorialStage2;					// Determines if the the first ice kill happened, for tutorial purposes
	//=======================================================================================
	public VenomExplosion venomExplosion;

	public float pTotalLootPoints;
	public int lootItemsDropped;
	
	//###############################################################################################
	[InspectorNote("Level Stuff", "This is all of the game related stuff")]
	public bool noteLevel;
	public static event EnteredEditMode onEnteredEditMode;
	
	public static event ResetEvents onResetEvents;
	
	public static event InitialiseEvents onInitialiseEvents;
	
	public static event PostInitialiseEvents onPostInitialiseEvents;
	
	public static event CheckEvents onCheckEvents;
	
	public static event GetEventsWithTarget getEventsWithTarget;

	public GameObject staticBatchRoot;                  //Parent Object for all tiles, allows all the tiles to be statically batched, saves drawcalls
	/// <summary>
	/// Each int in this list is excluded from the networked kill handling.
	/// </summary>
	public List<int> networkKillViewExclusions = new List<int>();
	public List<CharController> _characters = new List<CharController>();
	/// <summary>
	/// Every tile in this list has to be toggled whenever the player's visibility changes,
	/// otherwise the fog mask falls out of sync.
	/// </summary>
	public List<TileMask> _maskTiles = new List<TileMask>();    //List of all 'visual' tiles that need to be toggled when the player visibility changes, thus creating a fog mask effect
	
	//###############################################################################################
	[InspectorNote("Editor Stuff", "This is all of the editor related stuff")]
	public bool noteEditor;
	public EditModes currentEditMode = EditModes.Design;
	public EditSubModes currentEditSubMode = EditSubModes.Sculpt;
	public EditSubModes cachedEditSubMode = EditSubModes.Sculpt;
	public List<Tile> _selectedtiles = new List<Tile>();
	public List<GameObject> _itemsToRebuild = new List<GameObject>();
	//Sculpt
	public GameObject tilePrefab;
    public GameObject tileWaterPrefab;
    public GameObject tileDarkWaterPrefab;
    public GameObject tileBrownWaterPrefab;
    public GameObject tileSwampPrefab;                  //The tile prefab, all tiles are instantiated copies of this prefab
	public GameObject tileLavaPrefab;
	public GameObject tileToxicPrefab;
	public GameObject tileMudPrefab;

	public LogicBlock _logicBlock;
	public LogicRandom _logicRandom;
	public LogicCameraShake _logicCameraShake;
	public LogicVFX _logicVFX;
	public LogicSwitch _logicSwitch;
	public NotificationNode _notificationNode;
	public GoToNode _goToNode;
	public LogicAudioClip _logicAudioClip;

	Vector3 lastePastePosition = Vector3.zero;
	public Transform indicator;                     //Represents the minimum sculpt height that you can lay down a tile
	public Rigidbody indicatorRB;                   //Used to manipulate the indicator physics
	public Transform indicatorIcon;                 //Gives some client side (gizmo) hints to direction of the level, north, east south, etc..
	public GameObject indicatorPreview;             //Always shows where the indicator will go when you click
	Transform indicatorPreviewT;                    //Used to make the placement of the indicator preview more consistent w/ high and low tile depths
	Renderer indicatorVisual;                       //Used to cache the indicators renderer component, patch for performance as to not do so many Get<Renderer> calls
	public Transform pastePreview;                  //This is the indicator lowest point, a copy paste allows you to move the selection to any other location except in mouse raycast.
	public Transform pasteScaler;					//This is a container that allows us to rotate single tiles w/o it's parent movement
	public Renderer pasteRenderer;                  //Used to set the error color
	bool canPaste;
	public Color pasteOkColor;                      //Pasting OK
	public Color pasteErrorColor;                   //Pasting Error
	public float sculptHeight = 0.5f;               //This represents the max tile height you can layer, the higher the more precision, the lower the more speed
	/// <summary>
	/// This is clamped against sculptHeight after the mesh is flipped down.
	/// </summary>
	public float currentSculptHeight = 0.5f;        //Used to clamp the height after you flip down the mesh
	public int currentMeshID = 2;					//Represents the mesh you've selected from the sculpt palette
	public int lastMeshID = 2;						//Last one chosen
	public int currentMeshBlockID = 0;				//What block size we're currently using

    public Transform marquee;                       //the transform marker which visually displays what we're drag selecting
	Renderer marqueeVisual;							//Cached component
	public Vector3 startDragPos = Vector3.zero;		//Used to strip the mouse drag raycast to a grid forward/right representation
	public List<GameObject> playOnlyGameObjects = new List<GameObject>();
	public bool dragSelecting = false;              //Determines if we're drag click selecting
	bool cancelledDrag = false;						//Used to determine if we dragged off screen
	bool hasDragMoved = false;						//Because you ever so slightly move the mouse on a click, this prevents single selects from locking you in dragging mode
	/// <summary>
	/// A click that arrives within this time is treated as part of the same mouse action, which
	/// stops a quick re-click from being seen as a new drag.
	/// </summary>
	public float dragCheckTime;                     //This is a simple fix to a single click lagging when you pick up the mouse and click elsewhere, everything is one mouse click
	float lastDragMoveTime = 0;						//Tracks if we've recently moved a selection tile, basically this prevents dragging skipping a tile
	float lastTriggerPoll = 0f;						//When we are drag selecting with a trigger, we don't need to over poll it
	public bool draggedOnEmpty;						//If you drag left click from an ungrounded position, cancel drag select

	public UILabel ackVersion;
	public UIWidget ackMenuBackground;
	public GameObject ackModeratorButton;
	public GameObject teleporterConnectionDisplay;
	public Light toolbarPaintLight;

	//Design Mode
	public bool minEnemyKills = false;					//Enables/Disables finishing the adventure if you've killed all non-boss enemies in your level
	public bool canFinishAdventure = false;
	public int testEnemiesKilled = 0;     //How many enemies the player has killed so far

	public bool testingForPublish = false;				//Testing entire level for publish verification
	public bool hasSaved = false;						//Determines if this level has been saved before or not, useful for publishing and your first time play

	public bool dirtyPathScan							//Do we need to re-scan for paths?
	{
		get
		{
			return dPathScan;
		}
		set
		{
			// Setting the flag to true also clears canFinishAdventure and minEnemyKills, so any
			// level change that dirties paths forces both to be worked out again. Setting it to
			// false leaves them unchanged.
			dPathScan = value;
			if (dPathScan)
			{
				canFinishAdventure = false;
				minEnemyKills = false;
			}
		}
	}

	/// <summary>
	/// This starts as true, so a newly loaded level is treated as needing a path scan before it can
	/// count as finishable.
	/// </summary>
	private bool dPathScan = true;		       //Sets dirtyPathScan = true, but also tells us which enemies we can/cannot possibly finish the game with

	public List<TrapSpinning> _spinningTraps = new List<TrapSpinning>();
	public List<Collider> _bridgeColliders = new List<Collider>();    // This list holds all of the bridge trigger columns that we use to see which areas have bridges over them
	public List<Obscurer> _visualBlockers = new List<Obscurer>();
	public List<Fire> _ackFireLights = new List<Fire>();
	public List<AudioController> audioControllers = new List<AudioController>();
	public List<AudioControllerFX> audioControllersFX = new List<AudioControllerFX>();

	private Dictionary<int, List<Tile>> waterLayers = new Dictionary<int, List<Tile>>();
    private bool waterUsesPropsForLayers = true;

	Ray ray;
	public LayerMask selectionMaskCraft = -1;
	private LayerMask selectionMaskCurrent = -1;
	/// <summary>
	/// This now only holds the distance from the indicator and is no longer used to verify the
	/// stack.
	/// </summary>
	public int stackLevel = 0;						//Used to be a stack verification but now just used for indicating distance from indicator
	Collider oldCollider;
	Tile currentTile;
	Tile oldTile;
	Tile lastAddedTile;
	bool forceGround = false;
	bool justCycledHeight = false;
	public string eyeDropperTabname = string.Empty;
	public Tile OldTile
	{
		get
		{
			return oldTile;
		}
	}
    public UIPanel sculptInfoPanel;
    public GameObject[] sculptInfoOption;
    public GameObject sculptControllerInfo;
    public GameObject sculptMouseInfo;
	public bool uiOpen = false;
	public bool contextOpen = false;
	public Prop eyeDropperProp;
	
	//Detailing Mode
	public UITogglePanel menuMain;
	public float nextClick = 0f;
	private float lastQTap = 0f;
	private float quickSaveTimer = 0f;
	private float removeSelectedTimer = 0f;
	private bool floatedTile = false;

	//###############################################################################################
	[InspectorNote("Pathfinding Stuff", "This is all of the pathfinding related stuff")]
	public bool notePathfinding;
	//###############################################################################################
	[InspectorNote("Controller Stuff", "This is all of the gamepad related stuff")]
	public bool noteController;
	bool showControllerMessage;                     //This method will pop up a controller status message
	float nextCheckForNewPlayer = 0f;
	float nextTrapSpin = 0f;
	
	
	public int currentLevelPoints;                  //Keeps track of the fun for this level
	void Awake()
	{
		// The static instance is set first in Awake, so other scripts can use LevelManager.inst
		// from their own Start. If two managers load, the later one wins.
		inst = this;
		sculptHeight = 0.5f;
		// The components are cached here because the indicator, ground mesh and marquee are used
		// every frame while editing. Each of these references has to be assigned in the inspector,
		// or Awake fails at the first one that is missing.
		indicatorPreviewT = indicatorPreview.transform;
		indicatorRB = indicator.GetComponent<Rigidbody>();
		indicatorVisual = indicator.GetComponent<Renderer>();
		_groundRenderer = _groundMesh.GetComponent<Renderer>();
		_groundMeshT = _groundMesh.GetComponent<Transform>();
		_groundMeshG = _groundMesh.gameObject;

		marqueeVisual = marquee.GetComponent<Renderer>();
		// The marquee stays hidden until a drag select starts.
		marqueeVisual.enabled = false;
		
		// The editor visuals start hidden, and Start turns them on only when an editing session
		// begins.
		ShowEditorIndicators(false);
		_groundMeshG.SetActive(false);
		//
		if(toolbarPaintLight != null)
			toolbarPaintLight.enabled = false;
		//
		BuildHelpData();
		//
		NM.inst.inTransition = false;
		//
		CarryObject.ClearStatics();
        HealingPortal.ClearStatics();
        Switch.ClearStatics();
        Breakable.ClearStatics();
        Chest.ClearStatics();
        NPCMarker.ClearStatics();
        
        if (ackVersion != null)
        {
            // The build number is printed with one decimal place, so a version of 12 shows as
            // "build 12.0".
            ackVersion.text = string.Format("[999999]ADVENTURE CONSTRUCTION KIT [ffc900]| [cccccc]v{0} build {1:0.0}", GM.releaseVersion, GM.version);
        }
        
        if (ackModeratorButton != null)
        {
            // The moderator button only appears in a community build.
            ackModeratorButton.SetActive(GM.isCommunity);
        }
        
        if (ackMenuBackground != null)
        {
            // In a community build the menu background is 40 units wider (1635 against 1595),
            // which leaves space for the moderator button shown above.
            ackMenuBackground.width = GM.isCommunity ? 1635 : 1595;
        }
	}

    //==================================================================================================
	//Whenever this level loads, when we get to the dungeon editor (page), we show the gui and load the level details
	void Start()
	{
        // The character and stats panels for both slots, 0 and 1, are hidden before any mode is
        // chosen, so none of the branches below inherits a panel left open by the previous scene.
        UICharacterPanel.SetVisibility(0, false);
        UICharacterPanel.SetVisibility(1, false);

        UIPanelPlayerStatsDetails.SetVisibility(0, false);
        UIPanelPlayerStatsDetails.SetVisibility(1, false);

        // The "_EndFrame" scene and the "_DragonLair" scene both load the lair in the same way.
        // Load_LairAdventure is called before LoadLair in both cases.
        if (Application.loadedLevelName == "_EndFrame")
        {
            AdventureManager.inst.Load_LairAdventure();
            AdventureManager.inst.LoadLair();
        }
        else if (Application.loadedLevelName == "_DragonLair")
        {
            AdventureManager.inst.Load_LairAdventure();
            AdventureManager.inst.LoadLair();
        }
        else if ((!string.IsNullOrEmpty(GM.inst.adventureToLoad) && IC.inst.masterID > -1) || (NM.inst.isOnlineGame))
        {
            // The controller status message is switched off for network sessions.
            showControllerMessage = false;
            StartCoroutine(LoadNetworkGameSession(true));
        }
        else if (IC.inst.masterID > -1)
        {
            // The creator dashboard is opened before the edit session starts, and the loading
            // screen is closed only after the session has been set up.
            UICreatorDashboard.inst.Toggle(true);
            StartEditSession();
            GM.inst.CloseLoadingAdventure(false);
        }

        // This sets all of the character renderers off initially
        if ((PhotonNetwork.room != null))
        {
            for (int i = 0; i < GM.theCharacters.Count; i++)
            {
                // Only characters that have a controller but no photon view are hidden. The second
                // argument to ToggleRenderers is passed as true.
                if (GM.theCharacters[i].controller != null && !GM.theCharacters[i].controller._pview)
                {
                    GM.theCharacters[i].controller.ToggleRenderers(false, true);
                }
            }
        }
    }

    //==================================================================================================
	float nextAudioCheck = 0f;
	public float nextOnlineHeartBeat = 0f;
	public float nextOnlinePlayerUpdate = 0f;
	//==================================================================================================
    public GameObject uiRoot;
    private InputHelpData lastHelp;
    private InputHelpData sculptNoTile;
    private InputHelpData sculptWithTile;
    private InputHelpData sculptWater;
    private InputHelpData sculptLava;
    private InputHelpData sculptToxic;
    private InputHelpData sculptMud;
    private InputHelpData sculptPaint;
    private InputHelpData prop_OffProp;
    private InputHelpData prop_OnProp_Static;
    private InputHelpData prop_OnProp_StaticRaiseLower;
    private InputHelpData prop_OnProp_StaticRotate;
    private InputHelpData prop_OnProp_StaticRotateRaiseLower;
    private InputHelpData prop_OnProp_Interactive;
    private InputHelpData prop_OnProp_InteractiveRaiseLower;
    private InputHelpData prop_OnProp_InteractiveRotate;
    private InputHelpData prop_OnProp_InteractiveRotateRaiseLower;
    private InputHelpData prop_OnProp_DecalWall;
    private InputHelpData prop_OnProp_DecalGround;
    private InputHelpData prop_OnBridge;
    private InputHelpData prop_OffBridge;
    private InputHelpData prop_OnSteps;
    private InputHelpData prop_OffSteps;
    private InputHelpData prop_InteractConnectMode;
    private InputHelpData entityEnemies_OnEnemy;
    private InputHelpData entityEnemies_OnEnemy_Rotate;
    private InputHelpData entityEnemies_OffEnemy;
    private InputHelpData entityEnemyPath;
    private InputHelpData entityPlayerSpawn_OnSpawn;
    private InputHelpData entityPlayerSpawn_OffSpawn;
    private InputHelpData entityPlayerFinish;
    private InputHelpData entityNPC_On;
    private InputHelpData entityNPC_Off;
    private InputHelpData entityNPCHeight_On;
    private InputHelpData entityCheckpoint_On;
    private InputHelpData entityCheckpoint_Off;
    private InputHelpData logicNode_Off;
    private InputHelpData logicNode_On;

	public bool completedSuccessfully = false;
	public bool gameOver = false;
	
	private bool blockRB = false;
    //==================================================================================================
    

	
	//============================================================================================
	//All of our 'everything' bottom faces culled shit
	[InspectorNote("Mesh Sides", "")]
	public bool noteMeshSIdes;
	/// <summary>
	/// This mesh redraws the bottom faces that are culled under ground tiles. It needs
	/// menuMaterialBottom, an unlit material that draws culled faces, to render them.
	/// </summary>
	public MeshFilter levelSidesSB;				//The mesh on the level that draws all faces that are culled under all GROUND tiles, new performance patch
	public Material menuMaterialBottom;         //Because we're re-drawing the culled bottom faces, we need to create a unlit cull material to do this
	bool meshReady = false;
	
	Vector3[] vertsNew;
	Vector3[] normalsNew;
	Vector2[] uvNew;
	public List<Quad> sideQuadsSB = new List<Quad>();
	List<int> tri = new List<int>();
}
