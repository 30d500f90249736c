/*
 * Runs the home menu scene and the overhead world map that opens from it. Awake registers the
 * instance, sets the game state to Menu and builds four input-help tables. Start launches
 * StartGame, which loads the home level, places the hut, signs and other props on tagged tiles,
 * sorts water tiles into depth rings and builds the side mesh, then sets spawnPlayerNow. Update
 * waits for the logos, the loaded menu, the online setup, an empty adventure grab list and a still
 * camera. It then drives master-input selection, the player spawn, split-screen drop-in and
 * per-device menu input. On the map, selecting, moving, favouriting and deleting markers share
 * cachedmarker, markerFromMove, markerToMove and isMovingAdventure, and UIAlertBox callbacks
 * finish each action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class MenuManager : MonoBehaviour
{
	/// <summary>
	/// Signature of onSelectedMaster. ProcessPlayerStart and ShowPS4Menu raise it with no arguments
	/// once the master input device has been chosen.
	/// </summary>
	public delegate void MasterSelectedHandler();

	/// <summary>
	/// Set in Awake only when GM.inst exists. MouseMenuInput reads showingContextMenu through it.
	/// </summary>
	public static MenuManager inst;

	/// <summary>
	/// Turned on as the last step of StartGame, after spawnPlayerNow has been set.
	/// </summary>
	public bool ready;
	/// <summary>
	/// StartGame replaces the inspector value with the "Door" child of the spawned hut. OpenDoor
	/// and CloseDoor rotate it.
	/// </summary>
	public Transform theDoor;
	public AudioClip doorClip;

	/// <summary>
	/// Static event, so handlers stay attached across instances of this component.
	/// </summary>
	public static event MenuManager.MasterSelectedHandler onSelectedMaster;

	public Transform playerPrefab;
	public CharController spawnedPlayer;

	public Transform reSpawnEffect;
	public Transform reSpawnEffectDragon;

	public Transform manRoot;

#pragma warning disable 0414
	/// <summary>
	/// Holds no data. It exists only to carry the "Home Meshes" note shown in the inspector.
	/// </summary>
	[InspectorNoteAttribute("Home Meshes", "")]
	public bool noteHomeMesh = false;
#pragma warning restore 0414

	public GameObject tilePrefab;
	/// <summary>
	/// Target for BuildSides. Its mesh is cleared and fully rewritten on each build.
	/// </summary>
	public MeshFilter menuSides;
	/// <summary>
	/// Target for BuildSidesSB, which StartGame calls while the home is being set up.
	/// </summary>
	public MeshFilter menuSidesSB;
	public Material menuMaterialBottom;
	/// <summary>
	/// Set true after either side mesh has been built.
	/// </summary>
	private bool meshReady = false;

	/// <summary>
	/// Input quads for BuildSides. Each build writes the quad's vertex indices back into v1..v4, so
	/// the list is also changed by the build.
	/// </summary>
	public List<Quad> sideQuads = new List<Quad>();
	public List<Quad> sideQuadsSB = new List<Quad>();

	public AudioClip[] startSoundsFighter;
	public AudioClip startSoundsFirelord;
	public AudioClip startSoundsIcewizard;
	public AudioClip[] startSoundsRogue;

	/// <summary>
	/// Prefab that StartGame places at the first tile tagged Hut. The next three fields are then
	/// replaced by children of that instance.
	/// </summary>
	public Transform playerHut;
	public GameObject playerHutMenu;
	public GameObject playerHutBackpack;
	public GameObject playerHutLoadoutBook;

	public Transform playerTreeStump;

	/// <summary>
	/// Sign prefabs, each placed at the first tile tagged with the matching menu prop. The
	/// sparring, shrine and dragon signs also need a minimum home level.
	/// </summary>
	public Transform signAdventure;
	public Transform signCustomise;
	public Transform signCreate;
	public Transform signOnline;
	public Transform signDragon;
	public Transform signSparring;
	public Transform signShrine;
	public Transform dragonTelerporter;
	/// <summary>
	/// Spawned dragon teleporter. When newHomeLevel is 2, SpawnPlayer uses it as the camera target
	/// for the intro.
	/// </summary>
	private Transform spawnedDragonTeleporter;
	public Transform lootShrine;
	/// <summary>
	/// Spawned loot shrine. When newHomeLevel is 1, SpawnPlayer uses it as the camera target for
	/// the intro.
	/// </summary>
	private Transform spawnedLootShrine;
	private Transform spawnedLectern;

	/// <summary>
	/// StartGame overwrites these with the Animation components of the spawned signs. ShowPostsNow
	/// plays them one after another.
	/// </summary>
	public Animation signAdventureAnimation;
	public Animation signCreateAnimation;
	public Animation signCustomiseAnimation;
	public Animation signOnlineAnimation;

	/// <summary>
	/// Keeps ShowPostsNow from replaying the sign animations after the first time in this scene.
	/// </summary>
	private bool signsOpen = false;

	public Renderer _groundGrid;
	public MeshFilter _groundMesh;
	/// <summary>
	/// Taken from _groundMesh in Awake.
	/// </summary>
	private Renderer _groundRenderer;

	public GameObject staticBatchRoot;

	private int currentMenuID = -1;

	// worldmap
	public Tile markerPlayerSpawn;
	/// <summary>
	/// Remembers the empty tile a random adventure was requested for. It is set before
	/// RetrieveNewAdventure is called.
	/// </summary>
	public MapMarker loadIntoMapMarker;
	/// <summary>
	/// Marker that the context-menu and delete actions work on. OnShowContextMenu and OnDeleteTile
	/// set it, and a confirmed delete clears it.
	/// </summary>
	private MapMarker cachedmarker;
	/// <summary>
	/// Destination of a move or swap. MoveSwapAdventureTile sets it, and confirming, cancelling or
	/// CancelMidMove clears it.
	/// </summary>
	public MapMarker markerToMove;
	/// <summary>
	/// Source of a move or swap. MoveAdventure copies it from cachedmarker.
	/// </summary>
	public MapMarker markerFromMove;
	/// <summary>
	/// Faded in by MoveAdventure and faded out when a move is confirmed, declined or cancelled.
	/// </summary>
	public GameObject moveUI;
	/// <summary>
	/// While true, controller map navigation and the Space shortcut to difficulty settings are off.
	/// MoveAdventure clears it.
	/// </summary>
	public bool showingContextMenu = false;
	/// <summary>
	/// Result of SwitchedHomeLevel in StartGame. SpawnPlayer shows the loot shrine intro for 1 and
	/// the dragon arena intro for 2. At -1 neither plays.
	/// </summary>
	private int newHomeLevel = -1;
	public RuntimeAnimatorController defaultController;
	/// <summary>
	/// Indexed by the integer value of ItemType. See GetControllerForItemType.
	/// </summary>
	public RuntimeAnimatorController[] overrideControllers;
	/// <summary>
	/// Water tiles grouped by ring distance from land. Key 0 holds tiles next to land, and each
	/// higher key is one ring further out.
	/// </summary>
	private Dictionary<int, List<Tile>> waterLayers = new Dictionary<int, List<Tile>>();


	public UISettingsDisplay desktopSettings;
	public UISettingsDisplay playstationSettings;

	/// <summary>
	/// True while blockedInput is positive. Update subtracts deltaTime each frame and skips all
	/// menu input until then. For example, 0.5 set by the gallery blocks input for about half a
	/// second.
	/// </summary>
	public bool InputBlocked
	{
		get
		{
			return blockedInput > 0;
		}
	}
	public float blockedInput = 0f;

	public float dragCheckTime;
	/// <summary>
	/// Set by ShowPostsNow. Update handles drop-in, menu input, the heartbeat and map upkeep only
	/// after it is true.
	/// </summary>
	public bool menuReady = false;

	/// <summary>
	/// Set at the end of StartGame. ProcessPlayerStart clears it as it starts SpawnPlayer, so the
	/// player spawns only once.
	/// </summary>
	private bool spawnPlayerNow = false;

	private float lastTriggerPoll = 0f;

	/// <summary>
	/// True while the choose-master-controller prompt is shown. It also marks the first frame after
	/// a master is chosen.
	/// </summary>
	private bool showControllerMessage = false;
	private bool showControllerKeys = false;
	/// <summary>
	/// Second step after the master is chosen: on the next frame the screen fades back in from
	/// black.
	/// </summary>
	private bool startMenu = false;

	/// <summary>
	/// Time before which no new drop-in controller is polled. Each spawn attempt pushes it 0.5 s
	/// ahead.
	/// </summary>
	private float nextCheckForNewPlayer;

	private float lastKeyboardTime = 0f;
	public float keyboardTime = 1f;

	/// <summary>
	/// Hour of day. Start picks it at random, and StartGame can read it from the room's "TOD"
	/// property.
	/// </summary>
	private float randomTime = 12;

	/// <summary>
	/// False from Awake until StartGame has placed the props and built the meshes. Update does
	/// nothing before then.
	/// </summary>
	public bool menuLoaded = false;

	/// <summary>
	/// True from MoveAdventure until the move is confirmed, declined or cancelled. While true,
	/// selecting a non-home tile picks the destination.
	/// </summary>
	public bool isMovingAdventure = false;
	/// <summary>
	/// Update hides the map info panel while this is zero or more and counts it down in real time.
	/// A confirmed move sets 0.7, hiding the panel for about 0.7 s while the tiles tween.
	/// </summary>
	public float moveTimer = 0f;

	/// <summary>
	/// Enabled at a 20% chance in StartGame, and only after more than one tutorial has been played.
	/// </summary>
	public GameObject rainFX;

#pragma warning disable 0414
	[InspectorNoteAttribute("UI", "")]
	public bool noteUI = false;
#pragma warning restore 0414

	public bool uiOpen;
	public float nextClick;
	private bool floatedTile;

#pragma warning disable 0414
	[InspectorNoteAttribute("New Adventure Notification", "")]
	public bool noteAdvNotification = false;
#pragma warning restore 0414

	public UIPanel notificationPanel;
	public UILabel notificationFriends;
	public UILabel notificationFollowers;
	public UILabel notificationMain;

#pragma warning disable 0414
	[InspectorNoteAttribute("Spinners", "")]
	public bool noteSpinners = false;
#pragma warning restore 0414

	/// <summary>
	/// Rotated about the up axis at spinnerSpeed degrees per second while the overhead map is open.
	/// Null entries are removed during that pass.
	/// </summary>
	public List<Transform> mapSpinners = new List<Transform>();
	public float spinnerSpeed = 10f;

	/// <summary>
	/// When the master client is online, the SQL server is updated and this is pushed 10 s ahead.
	/// </summary>
	public float nextOnlineHeartBeat;
	private bool updatingAdventuresNow;
	/// <summary>
	/// Set once ProcessPlayerStart_PS4 or ShowPS4Menu has taken the player setup path.
	/// </summary>
	public bool PS4PlayerSetup;
	/// <summary>
	/// Set when a tile selection starts. It is cleared a frame plus 0.2 s after
	/// OnSelectedMapTileNow or LoadAdventure_Now finishes, so repeated presses cannot queue several
	/// loads.
	/// </summary>
	private bool blockMapPlacement;

	/// <summary>
	/// Without GM.inst the scene has been entered without its manager. The scene at build index 0
	/// is loaded and everything else is skipped, so inst stays unset.
	/// </summary>
	private void Awake()
	{
		if(GM.inst == null)
		{
			Application.LoadLevel(0);
			return;
		}
		inst = this;
		GM.inst.state = GameState.Menu;

		_groundRenderer = _groundMesh.GetComponent<Renderer>();
		MusicManager.inst.SwitchThemeMenu(true);
		NM.inst.inTransition = false;
		menuLoaded = false;

		// Each table holds gamepad hints and mouse hints for one kind of map marker. A mouse entry
		// pairs an optional key (empty when none) with an optional mouse button and a label.
		// UpdateControllerHelp picks the table.
		mapHelpDataOnHome = new InputHelpData();
		mapHelpDataOnHome.AddGamepadEntry(GamePadInput.A, "HOME");
		mapHelpDataOnHome.AddGamepadEntry(GamePadInput.B, "BACK");
		mapHelpDataOnHome.AddGamepadEntry(GamePadInput.LEFTSTICK, "ZOOM IN");
		mapHelpDataOnHome.AddGamepadEntry(GamePadInput.RIGHTSTICK, "ZOOM OUT");
		mapHelpDataOnHome.AddGamepadEntry(GamePadInput.START, "FILTERING");
		mapHelpDataOnHome.AddMouseEntry(string.Empty, "lmb", "HOME");
		mapHelpDataOnHome.AddMouseEntry(string.Empty, "rmb", "MOVE CAMERA");
		mapHelpDataOnHome.AddMouseEntry(string.Empty, "mmb", "ZOOM");
		mapHelpDataOnHome.AddMouseEntry("ESCAPE", string.Empty, "BACK");

		mapHelpDataOnOccupiedTile = new InputHelpData();
		mapHelpDataOnOccupiedTile.AddGamepadEntry(GamePadInput.A, "SELECT ADVENTURE");
		mapHelpDataOnOccupiedTile.AddGamepadEntry(GamePadInput.B, "BACK");
		mapHelpDataOnOccupiedTile.AddGamepadEntry(GamePadInput.X, "OPTIONS");
		mapHelpDataOnOccupiedTile.AddGamepadEntry(GamePadInput.LEFTSTICK, "ZOOM IN");
		mapHelpDataOnOccupiedTile.AddGamepadEntry(GamePadInput.RIGHTSTICK, "ZOOM OUT");
		mapHelpDataOnOccupiedTile.AddGamepadEntry(GamePadInput.START, "FILTERING");
		mapHelpDataOnOccupiedTile.AddGamepadEntry(GamePadInput.Y, "GALLERY");
		mapHelpDataOnOccupiedTile.AddMouseEntry(string.Empty, "lmb", "SELECT ADVENTURE");
		mapHelpDataOnOccupiedTile.AddMouseEntry("DRAG", "rmb", "MOVE CAMERA");
		mapHelpDataOnOccupiedTile.AddMouseEntry(string.Empty, "mmb", "ZOOM");
		mapHelpDataOnOccupiedTile.AddMouseEntry(string.Empty, "rmb", "GALLERY");
		mapHelpDataOnOccupiedTile.AddMouseEntry("ESCAPE", string.Empty, "BACK");
		mapHelpDataOnOccupiedTile.AddMouseEntry("CTRL", "lmb", "OPTIONS");

		// The gallery hints are added only if the map already holds adventures when Awake runs.
		// Later changes to the map do not update this table.
		mapHelpDataOnEmptyTile = new InputHelpData();
		mapHelpDataOnEmptyTile.AddGamepadEntry(GamePadInput.A, "ADD RANDOM ADVENTURE");
		mapHelpDataOnEmptyTile.AddGamepadEntry(GamePadInput.B, "BACK");
		mapHelpDataOnEmptyTile.AddGamepadEntry(GamePadInput.LEFTSTICK, "ZOOM IN");
		mapHelpDataOnEmptyTile.AddGamepadEntry(GamePadInput.RIGHTSTICK, "ZOOM OUT");
		if(AdventureManager.inst.adventuresMap.Count > 0)
		{
			mapHelpDataOnEmptyTile.AddGamepadEntry(GamePadInput.Y, "GALLERY");
		}
		mapHelpDataOnEmptyTile.AddGamepadEntry(GamePadInput.START, "FILTERING");
		mapHelpDataOnEmptyTile.AddMouseEntry(string.Empty, "lmb", "ADD RANDOM ADVENTURE");
		mapHelpDataOnEmptyTile.AddMouseEntry("DRAG", "rmb", "MOVE CAMERA");
		mapHelpDataOnEmptyTile.AddMouseEntry(string.Empty, "mmb", "ZOOM");
		if(AdventureManager.inst.adventuresMap.Count > 0)
		{
			mapHelpDataOnEmptyTile.AddMouseEntry(string.Empty, "rmb", "GALLERY");
		}
		mapHelpDataOnEmptyTile.AddMouseEntry("ESCAPE", string.Empty, "BACK");

		mapHelpDataNoTile = new InputHelpData();
		mapHelpDataNoTile.AddGamepadEntry(GamePadInput.B, "BACK");
		mapHelpDataNoTile.AddGamepadEntry(GamePadInput.LEFTSTICK, "ZOOM IN");
		mapHelpDataNoTile.AddGamepadEntry(GamePadInput.RIGHTSTICK, "ZOOM OUT");
		mapHelpDataNoTile.AddGamepadEntry(GamePadInput.START, "FILTERING");
		mapHelpDataNoTile.AddMouseEntry(string.Empty, "rmb", "MOVE CAMERA");
		mapHelpDataNoTile.AddMouseEntry(string.Empty, "mmb", "ZOOM");
		mapHelpDataNoTile.AddMouseEntry("ESCAPE", string.Empty, "BACK");

		// Starts with the desktop settings panel active and the PlayStation one hidden.
		playstationSettings.gameObject.SetActive(false);
		desktopSettings.gameObject.SetActive(true);
	}

	/// <summary>
	/// Loads customisation items and clears any pending adventure. PlayLevel then starts StartGame,
	/// which runs to its first yield before the time of day is set here.
	/// </summary>
	void Start()
	{
		CustomisationManager.inst.LoadItems_WS();

		GM.inst.adventureToLoad = string.Empty;

		PlayLevel();

		// The first menu visit always starts at hour 0. Later visits pick from 0 to 24 when the
		// map has more than 5 adventures, and from 4.5 to 19.5 otherwise.
		if(GM.inst.firstMenuSpawn)
		{
			DayNightManager.inst.SetHour(0);
		}
		else
		{
			if(AdventureManager.inst.adventuresMap.Count > 5)
			{
				randomTime = UnityEngine.Random.Range(0f, 24f);
			}
			else
			{
				randomTime = UnityEngine.Random.Range(4.5f, 19.5f);
			}
			DayNightManager.inst.ChangeInstant(randomTime);
		}

		UIAdvancedSearch.inst.ShowButton(false);
		UISettingsDisplay.inst.ShowButton(false);
		// Forces ProcessOnlinePlayerInfo to run on the first ready Update in an online game.
		NM.inst.onlineStatusChanged = true;
	}

	/// <summary>
	/// Runs as a small state machine across frames. With no master, it polls for one and shows or
	/// flashes the prompt. On the frame after one is chosen, it fades to black, closes the prompt,
	/// raises onSelectedMaster and sets startMenu. On the next frame it fades back in. Later, once
	/// spawnPlayerNow is set and a character exists, it starts SpawnPlayer once. Only one branch
	/// runs per frame.
	/// </summary>
	void ProcessPlayerStart()
	{
		// Pauses the whole selection while the controller switcher is shown.
		if(IC.inst.masterID < 0 && !GM.inst.controllerSwitcher.activeSelf)
		{
			// Releasing Space or the Start button makes slot 0 the master and puts the character
			// in mouse mode.
			if(Input.GetKeyUp(KeyCode.Space) || Input.GetButtonUp("Start"))
			{
				IC.inst.masterID = 0;

				GM.theCharacter.inputMode = InputMode.Mouse;
				GM.theCharacter.controllerID = 0;

				// Uses the custom cursor texture when the user setting asks for it. Otherwise it
				// passes null, which gives Unity's default cursor.
				Cursor.SetCursor((UserManager.master.s.customMouseCursor ? GM.inst._cursor : null), Vector2.zero, CursorMode.Auto);
				Cursor.visible = true;
				Cursor.SetCursor((UserManager.master.s.customMouseCursor ? GM.inst._cursor : null), Vector2.zero, CursorMode.Auto);
			}
			else
			{
				// Otherwise it asks IC for a controller. A masterID above -1 means a pad claimed
				// the master role, so the cursor is hidden.
				IC.inst.GetMasterControllerNumber();

				if(IC.inst.masterID > -1)
				{
					GM.theCharacter.inputMode = InputMode.Controller;
					GM.theCharacter.controllerID = IC.inst.masterID;
					Cursor.visible = false;
				}
			}
			// The prompt is built only once. Later frames only flash it.
			if(!showControllerMessage)
			{
				showControllerMessage = true;
				UIControllerInfo.inst.ShowMessage("[999999]PRESS [ffffff]START [999999]TO SELECT MASTER CONTROLLER\nOR PRESS [FFFFFF]SPACE [999999]TO SELECT MOUSE & KEYBOARD");
				GM.inst.ShowLoadingIcon(false);
				SoundManager.inst.PlayMenuSFX(MenuSFX.StartAhhhShort);
			}
			else
			{
				UIControllerInfo.inst.FlashMessage();
			}
		}
		else
		{
			if(showControllerMessage)
			{
				GM.inst.backFader.color = new Color(0, 0, 0, 0);
				NGUITools.SetActive(GM.inst.backFader.cachedGameObject, true);
				GM.inst.FadeToBlack(true, 0);
				UIControllerInfo.inst.CloseMessage();
				StartCoroutine(GM.inst.FadeLogo_FTD(false));
				onSelectedMaster();

				startMenu = true;
				showControllerMessage = false;

				// The master UI camera takes mouse events unless the master uses a controller.
				if(GM.inst.masterUICamera != null)
				{
					GM.inst.masterUICamera.useMouse = (GM.theCharacter.inputMode == InputMode.Controller) ? false : true;
				}
			}
			else if(startMenu)
			{
				GM.inst.backFader.color = new Color(0, 0, 0, 1);
				NGUITools.SetActive(GM.inst.backFader.cachedGameObject, true);
				GM.inst.FadeToBlack(false, 1);

				startMenu = false;
			}
			else if(spawnPlayerNow && GM.theCharacter != null)
			{
				// System details are logged only on the first menu spawn of the session.
				if(GM.inst.firstMenuSpawn)
				{
					Debug.Log(string.Format("Controller id: {0} Input Method: {1}", GM.theCharacter.controllerID, GM.theCharacter.inputMode));

					Debug.Log(string.Format("Platform: {0}", SystemInfo.operatingSystem));
					Debug.Log(string.Format("Graphics Device: {0} - {1} - {2}", SystemInfo.graphicsDeviceName, SystemInfo.graphicsDeviceVendor, SystemInfo.graphicsMemorySize));
					Debug.Log(string.Format("Processor: {0} - {1}", SystemInfo.processorType, SystemInfo.processorCount));
				}
				spawnPlayerNow = false;
				StartCoroutine(SpawnPlayer());
			}
		}
	}

	/// <summary>
	/// Platform path with no master prompt. When the master user has no current character, it only
	/// logs what is missing and spawns nothing.
	/// </summary>
	void ProcessPlayerStart_PS4()
	{
		if(GM.theCharacter != null)
		{
			PS4PlayerSetup = true;
			StartCoroutine(ShowPS4Menu());
		}
		else
		{
			Debug.LogError("Master User ? " + (UserManager.master != null));
			if(UserManager.master != null)
			{
				Debug.LogError("Characters ? " + UserManager.master.characters.Count);
			}
		}
	}

	/// <summary>
	/// Does in one coroutine the three phases that ProcessPlayerStart spreads over frames. It fades
	/// out, sets controller input, raises onSelectedMaster, fades back in and spawns the player.
	/// The two fades and their one-second waits run only until PS4Manager.menuLoaded has been set
	/// once.
	/// </summary>
	IEnumerator ShowPS4Menu()
	{
		if(!PS4Manager.inst.menuLoaded)
		{
			GM.inst.backFader.color = new Color(0, 0, 0, 0);
			NGUITools.SetActive(GM.inst.backFader.cachedGameObject, true);
			GM.inst.FadeToBlack(true, 0);

			yield return new WaitForSeconds(1.0f);
		}

		GM.theCharacter.inputMode = InputMode.Controller;
		GM.theCharacter.controllerID = IC.inst.masterID;
		onSelectedMaster();
		GM.inst.ShowLoadingIcon(false);
		StartCoroutine(GM.inst.FadeLogo_FTD(false));

		startMenu = true;
		showControllerMessage = false;

		if(GM.inst.masterUICamera != null)
		{
			GM.inst.masterUICamera.useMouse = (GM.theCharacter.inputMode == InputMode.Controller) ? false : true;
		}

		if(GM.inst.firstMenuSpawn)
		{
			Debug.Log(string.Format("Controller id: {0} Input Method: {1}", GM.theCharacter.controllerID, GM.theCharacter.inputMode));
			Debug.Log(string.Format("Platform: {0}", SystemInfo.operatingSystem));
			Debug.Log(string.Format("Graphics Device: {0} - {1} - {2}", SystemInfo.graphicsDeviceName, SystemInfo.graphicsDeviceVendor, SystemInfo.graphicsMemorySize));
			Debug.Log(string.Format("Processor: {0} - {1}", SystemInfo.processorType, SystemInfo.processorCount));
		}
		spawnPlayerNow = false;
		PS4PlayerSetup = true;

		if(!PS4Manager.inst.menuLoaded)
		{
			GM.inst.backFader.color = new Color(0, 0, 0, 1);
			NGUITools.SetActive(GM.inst.backFader.cachedGameObject, true);
			GM.inst.FadeToBlack(false, 1);
	
			PS4Manager.inst.menuLoaded = true;

			yield return new WaitForSeconds(1.0f);
		}

		// Runs after the fade-in wait, so the player appears on a visible scene.
		StartCoroutine(SpawnPlayer());
	}

	/// <summary>
	/// Each check in this chain has to pass before any menu input is processed. Quitting, fewer
	/// than three logos, an unloaded menu, a camera tween, an online setup still running or a
	/// pending adventure grab list each skip the whole frame.
	/// </summary>
	void Update()
	{
		if(GM.isQuitting)
		{
			return;
		}

		if(GM.inst.logoCounter >= 3 && menuLoaded && !CameraManager.inst.IsTweening)
		{
			if(NM.inst != null && NM.inst.isSetup == OnlineSetup.Setup)
			{
				if(AdventureManager.inst != null && (AdventureManager.inst.adventureListToGrab == null || AdventureManager.inst.adventureListToGrab.Count <= 0))
				{
					// While input is blocked, the timer only counts down. ProcessPlayerStart is
					// skipped too.
					if(InputBlocked)
					{
						blockedInput -= Time.deltaTime;
					}
					else
					{
						// Runs before menuReady, so the master choice and the player spawn happen
						// before the signs open.
						ProcessPlayerStart();

						if(menuReady)
						{
							ProcessSplitscreenPlayerEntry();

							if(GM.theCharacter != null)
							{
								if(GM.theCharacter.inputMode == InputMode.Controller)
								{
									ControllerMenuInput();
								}
								else if(GM.theCharacter.inputMode == InputMode.Mouse)
								{
									MouseMenuInput();
								}
							}
							// Only the master client sends the heartbeat, at most once every 10 s.
							if(NM.inst.isOnlineGame && nextOnlineHeartBeat < Time.time && PhotonNetwork.isMasterClient)
							{
								nextOnlineHeartBeat = Time.time + 10.0f;

								NM.inst.UpdateSQLServer(false);
							}

							if(CameraManager.inst.overHeadMode)
							{
								if(MapManager.inst != null)
								{
									MapManager.inst.SetLightPosition();
								}
								if(mapSpinners.Count > 0)
								{
									for(int i = 0; i < mapSpinners.Count; i++)
									{
										if(mapSpinners[i] != null)
										{
											mapSpinners[i].Rotate(Vector3.up * Time.deltaTime * spinnerSpeed);
										}
										else
										{
											mapSpinners.RemoveAt(i);
										}
									}
								}
								if(UISettingsDisplay.inst != null && UISettingsDisplay.inst.isButtonVisible)
								{
									UISettingsDisplay.inst.ShowButton(false);
								}
								// The info panel shows only when no move is running, moveTimer has
								// gone negative, and neither search, gallery nor hideInfoUI hides
								// it.
								if(!isMovingAdventure && moveTimer < 0)
								{
									if(UIAdvancedSearch.inst.open || UIGalleryAdventure.inst.open || MapManager.inst.hideInfoUI)
									{
										if(MapManager.inst.mapInfoGO.activeSelf)
										{
											MapManager.inst.mapInfoGO.SetActive(false);
										}
									}
									else
									{
										if(!MapManager.inst.mapInfoGO.activeSelf)
										{
											MapManager.inst.mapInfoGO.SetActive(true);
										}
									}
								}
								else
								{
									if(MapManager.inst.mapInfoGO.activeSelf)
									{
										MapManager.inst.mapInfoGO.SetActive(false);
									}
									if(moveTimer >= 0)
									{
										moveTimer -= RealTime.deltaTime;
									}
								}

								// ShowMapCounter parks the notification at x = -300 and slides it
								// in to x = 0, so an x above -100 means it is on screen or nearly
								// there. PingPong(Time.time * 2, 1) sweeps 0 to 1 and back once a
								// second, so the heading pulses between the two colours.
								if(mapDailyNotification.localPosition.x > -100)
								{
									float lerp = Mathf.PingPong(Time.time * 2, 1);
									mapDailyNotificationHeading.color = Color.Lerp(dailyFlashHigh, dailyFlashLow, lerp);
								}
							}
							else
							{
								if(UIAdvancedSearch.inst.isButtonVisible)
								{
									UIAdvancedSearch.inst.ShowButton(false);
								}
							}
							// Online, the player slots refresh only when NM flags a change.
							// Offline, any leftover location entries are cleared and the slots
							// refreshed. Because of the clear, this runs once.
							if(NM.inst.isOnlineGame && NM.inst.onlineStatusChanged)
							{
								NM.inst.onlineStatusChanged = false;
								ProcessOnlinePlayerInfo();
							}
							else if(PhotonNetwork.offlineMode && NM.inst.characterStateLocations != null && NM.inst.characterStateLocations.Count > 0)
							{
								NM.inst.characterStateLocations.Clear();
								ProcessOnlinePlayerInfo();
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Looks for a local second player only offline, on the ground, with one character, no switcher
	/// shown, the character not in a menu, and the throttle expired. A remembered pairing is
	/// respawned at once. Otherwise it looks for a second controller when more joysticks than
	/// characters are found or the only player uses the mouse.
	/// </summary>
	void ProcessSplitscreenPlayerEntry()
	{
		if(PhotonNetwork.offlineMode && !CameraManager.inst.overHeadMode && GM.theCharacter != null && GM.theCharacter.controller != null && nextCheckForNewPlayer < Time.time && GM.theCharacters.Count == 1 && !GM.inst.controllerSwitcher.activeInHierarchy && !GM.theCharacter.controller.inMenu)
		{
			if(GM.splitScreenChar.Count > 0)
			{
				ReloadSameSPlitscreenCharacter();
			}
			else
			{
				if(IC.inst.GetNumberOfJoysticks() > GM.theCharacters.Count || (GM.theCharacters.Count == 1 && GM.theCharacters[0].inputMode == InputMode.Mouse))
				{
					GetNextControllerNumber();
				}
			}
		}
	}

	/// <summary>
	/// Scans controller ids 1 to 3 and takes the first whose CheckController is true. It consumes
	/// that press, starts the drop-in and delays the next check by 0.5 s. Setting i to 100 ends the
	/// loop, so at most one player is started per call.
	/// </summary>
	void GetNextControllerNumber()
	{
		for(int i = 1; i < 4; i++)
		{
			if(IC.inst.CheckController(i))
			{
				IC.inst.ConsumeClick(i);

				StartCoroutine(SpawnCoOpPlayer(i, true));
				nextCheckForNewPlayer = Time.time + 0.5f;
				i = 100;
			}
		}
	}

	/// <summary>
	/// Clears the spawning flag first so InstaSpawnCoOpPlayer is not stopped by its guard. The
	/// dictionary maps controller id to character index. Only a single entry is used, and the
	/// foreach simply reads it out.
	/// </summary>
	void ReloadSameSPlitscreenCharacter()
	{
		GM.inst.spawningLocalCoOpPlayer = false;
		if(GM.splitScreenChar.Count == 1)
		{
			int newCharFile = -1;
			int newControllerID = -1;
			foreach(KeyValuePair<int, int> entry in GM.splitScreenChar)
			{
				newCharFile = entry.Value;
				newControllerID = entry.Key;
			}
			UserManager.master.characters[newCharFile].controllerID = newControllerID;
			StartCoroutine(InstaSpawnCoOpPlayer(newControllerID));
		}
	}

	/// <summary>
	/// Skips class selection and spawns straight away. The shared spawning flag keeps a second
	/// spawn from starting while one is running.
	/// </summary>
	IEnumerator InstaSpawnCoOpPlayer(int controllerID = -1)
	{
		if(GM.inst.spawningLocalCoOpPlayer)
		{
			yield break;
		}
		GM.inst.spawningLocalCoOpPlayer = true;

		// Base spot is (-0.9, 1.1, 2.5), moved by how many characters exist. With 1 it becomes
		// (0.1, 1.1, 2.5), with 2 (-0.9, 1.1, 3.5), with 3 (-1.9, 1.1, 2.5), and with 4 or more
		// (-0.9, 1.1, 1.5).
		Vector3 startPos = new Vector3(-0.9f, 1.1f, 2.5f);

		int index = GM.theCharacters.Count;
		if(index == 0)
		{
		}
		else if(index == 1)
		{
			startPos.x += 1;
		}
		else if(index == 2)
		{
			startPos.z += 1;
		}
		else if(index == 3)
		{
			startPos.x -= 1;
		}
		else
		{
			startPos.z -= 1;
		}

		UIControllerDisplay.inst(0).HideDisplayImmediate();

		Character c = GM.inst.GetNextPlayer(controllerID);
		// Spawned facing -Z.
		NM.inst.InstantiateCharacter(c.prefabName, startPos, Quaternion.LookRotation(-Vector3.forward), controllerID, c.charID);

		// Waits one frame so the new character exists before the camera is switched to the
		// two-player layout.
		yield return null;

		CameraManager.inst.SetGameCamera(1);
	}

	/// <summary>
	/// Opens class selection for slot 1 and waits until the spawning flag is cleared elsewhere. A
	/// spawningLocalCoOpID still above -1 then means the choice was confirmed, and -1 means it was
	/// cancelled.
	/// </summary>
	IEnumerator SpawnCoOpPlayer(int controllerID = -1, bool randomise = false)
	{
		if(GM.inst.spawningLocalCoOpPlayer)
		{
			yield break;
		}
		GM.inst.spawningLocalCoOpPlayer = true;
		GM.inst.spawningLocalCoOpID = controllerID;

		CharacterClassSelect.inst.ShowUser(true, 1, UserManager.master);
		UIDropInMessage.inst.TurnOff();
		while(GM.inst.spawningLocalCoOpPlayer)
		{
			yield return null;
		}

		if(GM.inst.spawningLocalCoOpID > -1)
		{
			if(controllerID > -1)
			{
				// Same placement offsets as InstaSpawnCoOpPlayer.
				Vector3 startPos = new Vector3(-0.9f, 1.1f, 2.5f);

				int index = GM.theCharacters.Count;
				if(index == 0)
				{
				}
				else if(index == 1)
				{
					startPos.x += 1;
				}
				else if(index == 2)
				{
					startPos.z += 1;
				}
				else if(index == 3)
				{
					startPos.x -= 1;
				}
				else
				{
					startPos.z -= 1;
				}

				UIControllerDisplay.inst(0).HideDisplayImmediate();

				Character c = GM.inst.GetNextPlayer(controllerID);
				// The pairing is recorded only when none exists, so ProcessSplitscreenPlayerEntry
				// can later bring back the same character for the same pad.
				if(GM.splitScreenChar.Count == 0)
				{
					GM.splitScreenChar.Add(controllerID, UserManager.master.characters.IndexOf(c));
				}
				NM.inst.InstantiateCharacter(c.prefabName, startPos, Quaternion.LookRotation(-Vector3.forward), controllerID, c.charID);

				yield return null;

				CameraManager.inst.SetGameCamera(1);
			}
			else
			{
				Debug.LogError(" -1 used for controllerID!!!!");
			}
		}
		else
		{
			Debug.LogError("Drop In Character Cancelled");
		}
	}

	/// <summary>
	/// Works on the character at index 1 and assumes there are at least two. The controller id is
	/// freed in IC.availableIDs before it is overwritten with -1. The character is removed from the
	/// list after that.
	/// </summary>
	public void DropOutSecondPlayer(bool forceDestroy = false)
	{
		GM.splitScreenChar.Clear();
		if(forceDestroy)
		{
			// With forceDestroy, the character's controller also removes it from the game.
			GM.theCharacters[1].controller.RemoveFromGame();
		}
		IC.inst.availableIDs[GM.theCharacters[1].controllerID] = true;
		GM.theCharacters[1].controllerID = -1;

		GM.theCharacters.Remove(GM.theCharacters[1]);


		CameraManager.inst.SetSingleScreen();
		UIControllerDisplay.displays[1].HideDisplay();
		GM.inst.spawningLocalCoOpPlayer = false;
		GM.inst.spawningLocalCoOpID = -1;
		if(GM.inst.state == GameState.Menu)
		{
			UICharacterPanelMenu.characterPanelsMenu[1].TogglePanel(false);
		}
		Debug.LogError("Number of chars: " + GM.theCharacters.Count);
	}

	/// <summary>
	/// Fills the three labels and slides the panel to local (1, 1, 1) over 1 s. It holds for 8 s,
	/// slides up to y = 200, then waits 2 s before deactivating, about 11 s in total.
	/// </summary>
	private IEnumerator ShowNewAdventureNotifications()
	{
		notificationFriends.text = string.Format("[ffc900]{0} [999999]NEW ADVENTURES FROM YOUR FRIENDS", AdventureManager.inst.newAdventuresFriends);
		notificationFollowers.text = string.Format("[ffc900]{0} [999999]NEW ADVENTURES FROM YOUR CREATORS YOU FOLLOW", AdventureManager.inst.newAdventuresCreators);

		notificationMain.text = string.Format("[999999]YOUR FRIENDS AND CREATORS YOU FOLLOW HAVE [ffc900]{0} [999999]NEW ADVENTURES FOR YOU TO PLAY", AdventureManager.inst.newNotifications.Count);

		notificationPanel.cachedGameObject.SetActive(true);
		Go.to(notificationPanel.cachedTransform, 1, new GoTweenConfig().localPosition(Vector3.one, false).setEaseType(GoEaseType.QuadOut));

		yield return new WaitForSeconds(8.0f);

		Go.to(notificationPanel.cachedTransform, 1, new GoTweenConfig().localPosition(new Vector3(0, 200, 0), false).setEaseType(GoEaseType.QuadOut));

		yield return new WaitForSeconds(2.0f);

		notificationPanel.cachedGameObject.SetActive(false);
	}

	/// <summary>
	/// Online only. Fills the network player slots in dictionary order, then closes any open slot
	/// from count up to index 2. For example, one remote entry fills slot 0 and closes slots 1 and
	/// 2 if they were open.
	/// </summary>
	public void ProcessOnlinePlayerInfo()
	{
		if(!PhotonNetwork.offlineMode)
		{
			int count = 0;
			foreach (KeyValuePair<PhotonPlayer, int> entry in NM.inst.characterStateLocations)
			{
				UINetworkPlayerMenu.inst[count].UpdateData(entry.Key, entry.Value);
				count++;
			}
			if(count < 3)
			{
				for(int i = count; i < 3; i++)
				{
					if(UINetworkPlayerMenu.inst[i].state)
					{
						UINetworkPlayerMenu.inst[i].Close();
					}
				}
			}
		}
	}

	/// <summary>
	/// On the ground, START (while A is not released that frame) toggles settings. It does nothing
	/// while the character is in a menu whose container is not the settings one. In overhead mode
	/// with no menu, context menu or campaign loader open, the stick moves between markers. A
	/// selects, Y opens the gallery, and otherwise X opens options or B goes back. START toggles
	/// search and LB opens difficulty. Inside a menu, input goes to gamepad UI navigation and
	/// gallery paging.
	/// </summary>
	void ControllerMenuInput()
	{
		if(!CameraManager.inst.overHeadMode)
		{
			if(GM.theCharacter != null && GM.theCharacter.controller != null && GM.theCharacter.controller.isReady)
			{
				if(!IC.inst.GetInputUp(GamePadInput.A) && IC.inst.GetInputUp(GamePadInput.START))
				{
					if(GM.theCharacter != null && GM.theCharacter.controller != null && GM.theCharacter.controller.inMenu && (GamepadManager.inst.GetUIContainer(GM.theCharacter.controllerID) != UISettingsDisplay.inst.container))
					{
						return;
					}
					UISettingsDisplay.inst.Toggle();
					UISettingsDisplay.inst.ShowButton(!UISettingsDisplay.inst.open);
					SoundManager.inst.PlayMenuSFX(MenuSFX.Click);
				}
			}
		}
		else
		{
			// A visible input blocker stops all map controller input.
			if(GM.inst.inputBlocker.activeSelf)
			{
				return;
			}
			if(GM.theCharacter.controller != null && !GM.theCharacter.controller.inMenu && !showingContextMenu && !UICampaignLoader.inst.open)
			{
				Navigation nav = IC.inst.GetNavigation(false);
				if(nav != Navigation.None)
				{
					int direction = GetDirection(nav);

					// Moves only when the current marker has a neighbour in that direction and
					// that neighbour's marker is active.
					if(MapManager.inst.currentMarker != null && MapManager.inst.currentMarker.entry.neighbours[direction] != null && MapManager.inst.currentMarker.entry.neighbours[direction].marker != null && MapManager.inst.currentMarker.entry.neighbours[direction].marker.gameObject.activeSelf)
					{
						MapManager.inst.SetCurrentMarker(MapManager.inst.currentMarker.entry.neighbours[direction].marker);
						SoundManager.inst.PlayMenuSFX(MenuSFX.Move);
						UpdateControllerHelp();
					}
				}

				if(IC.inst.GetInputUp(GamePadInput.A))
				{
					MapMarker m = MapManager.inst.currentMarker;
					OnSelectedMapTile(m);
					SoundManager.inst.PlayMenuSFX(MenuSFX.Click);
				}
				if(IC.inst.GetInputUp(GamePadInput.Y))
				{
					MapMarker m = MapManager.inst.currentMarker;
					OnGalleryMapTile(m, MapManager.inst.currentMarker.isEmpty);
					SoundManager.inst.PlayMenuSFX(MenuSFX.Click);
				}
				else if(IC.inst.GetInputUp(GamePadInput.X))
				{
					// Options are offered only for occupied tiles that are not the home tile (type
					// 0).
					if(!MapManager.inst.currentMarker.isEmpty && MapManager.inst.currentMarker.entry.t != 0)
					{
						MapMarker m = MapManager.inst.currentMarker;
						OnShowContextMenu(m);
						SoundManager.inst.PlayMenuSFX(MenuSFX.Back);
					}
				}
				else if(IC.inst.GetInputUp(GamePadInput.B))
				{					
					if(!isMovingAdventure)
					{
						ToggleMap(false);
					}
					else
					{
						CancelMidMove();
					}
					
					SoundManager.inst.PlayMenuSFX(MenuSFX.Back);
				}

				if(IC.inst.GetInputUp(GamePadInput.START))
				{
					// Search opens only while the gallery is closed. Otherwise only the back sound
					// plays.
					if(UIGalleryAdventure.inst && !UIGalleryAdventure.inst.open)
					{
						UIAdvancedSearch.inst.Toggle();
						UIAdvancedSearch.inst.ShowButton(!UIAdvancedSearch.inst.open);
						SoundManager.inst.PlayMenuSFX(MenuSFX.Click);
					}
					else
					{
						SoundManager.inst.PlayMenuSFX(MenuSFX.Back);
					}
				}
				else if(UserManager.master.s.playedTutorials > 1 && IC.inst.GetInputUp(GamePadInput.LB))
				{
					if(UIDifficultySettings.inst != null)
					{
						UIDifficultySettings.inst.Toggle(true);
					}
				}
			}
			else
			{
				GamepadManager.inst.UpdateControllerNavigation(GM.theCharacter.controllerID, GM.theCharacter.inputMode);
				if(UIGalleryAdventure.inst.open)
				{
					if(IC.inst.GetInputUp(GamePadInput.LB))
					{
						UIGalleryAdventure.inst.OnPageDown();
					}
					else if(IC.inst.GetInputUp(GamePadInput.RB))
					{
						UIGalleryAdventure.inst.OnPageUp();
					}
				}
			}
		}
	}

	/// <summary>
	/// Built in Awake. UpdateControllerHelp chooses between them.
	/// </summary>
	InputHelpData mapHelpDataOnHome;
	InputHelpData mapHelpDataOnOccupiedTile;
	InputHelpData mapHelpDataOnEmptyTile;
	InputHelpData mapHelpDataNoTile;

	/// <summary>
	/// Last table sent to the help display, so unchanged tables are not pushed again.
	/// </summary>
	private InputHelpData lastData = null;

	/// <summary>
	/// Picks the table from the current marker. Type 0 gives home, type 1 gives empty or occupied
	/// depending on whether entry.a is empty, and no marker gives no-tile. The display is updated
	/// only when the choice changes, lastData is null or force is set. hideInfoUI is turned on for
	/// home and no-tile, which makes Update hide the info panel.
	/// </summary>
	public void UpdateControllerHelp(bool force = false)
	{
		MapMarker currentMarker = MapManager.inst.currentMarker;
		InputHelpData current = null;
		if(currentMarker != null)
		{
			if(currentMarker.entry.t == 0)
			{
				current = mapHelpDataOnHome;
			}
			else if(currentMarker.entry.t == 1)
			{
				if(string.IsNullOrEmpty(currentMarker.entry.a))
				{
					current = mapHelpDataOnEmptyTile;
				}
				else
				{
					current = mapHelpDataOnOccupiedTile;
				}
			}
		}
		else
		{
			current = mapHelpDataNoTile;
		}

		if(lastData == null || current != lastData || force)
		{
			lastData = current;
			if(lastData != null)
			{
				lastData.inputType = GM.theCharacter.inputMode;
			}
			UIControllerDisplay.inst(0).UpdateDisplayImmediate(lastData);
			MapManager.inst.hideInfoUI = (current == mapHelpDataNoTile || current == mapHelpDataOnHome);
		}
	}

	/// <summary>
	/// Opens the overhead map when state is true and closes it when false. The overhead switch
	/// happens at once, while the map tween finishes later. OnCompleteMapZoom reads overHeadMode to
	/// tell which way it went.
	/// </summary>
	public void ToggleMap(bool state)
	{
		UIItemPickupPanel.inst[GM.theCharacter.cameraID].gameObject.SetActive(!state);
		CameraManager.inst.SwitchToOverhead(state);
		ProcessOnlinePlayerInfo();
		ScaleDownHome(state);

		if(state)
		{
			UIDropInMessage.inst.TurnOff();
		}
		// A move still in progress is cancelled either way.
		if(isMovingAdventure)
		{
			CancelMidMove();
		}

		if(GM.theCharacter.controller != null)
		{
			GM.theCharacter.controller.enabled = !state;
		}

		// Falls back to the home marker so the cursor always starts on a tile.
		if(MapManager.inst.currentMarker == null)
		{
			MapManager.inst.SetCurrentMarker(MapManager.inst.homeMarker);
		}
		if(MapManager.inst.currentMarker != null)
		{
			MapManager.inst.currentMarker.OnHover(state);
		}
		if(state)
		{
			MapManager.inst.gameObject.SetActive(state);
			UISettingsDisplay.inst.ShowButton(false);
			UIAdvancedSearch.inst.ShowButton(true);
			UISettingsDisplay.inst.Toggle(false, true);
			UICharacterPanelMenu.characterPanelsMenu[GM.theCharacter.cameraID].TogglePanel(false);
			UICharacterPanelMenu.characterPanelsMenu[1].TogglePanel(false);

			// The map intro hint shows only when the map is empty and the player is offline.
			if(AdventureManager.inst.adventuresMap.Count == 0 && !NM.inst.isOnline)
			{
				UIHintManager.inst.ShowHint(HintType.MapIntro, 8.0f);
			}
		}
		else
		{
			UISettingsDisplay.inst.ShowButton(true);
			UIAdvancedSearch.inst.ShowButton(false);
			NM.inst.SetOnlineState(OnlineStateLocations.Ready);
			
			UICharacterPanelMenu.characterPanelsMenu[GM.theCharacter.cameraID].TogglePanel(true);
			if(GM.splitScreenChar.Count == 1)
			{
				UICharacterPanelMenu.characterPanelsMenu[1].TogglePanel(true);
			}

			ShowMapCounter(false);
		}

		// Over 0.5 s the map rises to y = 7 when opening or sinks to y = -1 when closing, and its
		// light goes to 1.5 or 0.
		Vector3 mapPos = MapManager.inst.transform.position;
		if(state)
		{
			mapPos.y = 7;
		}
		else
		{
			mapPos.y = -1;
		}
		if(state)
		{
			UpdateMapStats();
		}
		// Shifting 1 by the layer index gives a mask, so the map camera only takes events from the
		// MapOnly layer.
		mapCamera.eventReceiverMask = 1 << LayerMask.NameToLayer("MapOnly");
		Go.to(MapManager.inst.mapLight, 0.5f, new GoTweenConfig().floatProp("intensity", (state ? 1.5f : 0.0f), false));
		Go.to(MapManager.inst.transform, 0.5f, new GoTweenConfig().position(mapPos, false).setEaseType(GoEaseType.QuadOut).onComplete(OnCompleteMapZoom));

		if(PhotonNetwork.room != null && state)
		{
			NM.inst.SendChatMessage("OPENED THEIR MAP");
		}

		// Overhead uses near 10 and far 170. Ground view uses near 1 and far 60.
		CameraManager.inst.theCameras[0].farClipPlane = ((state) ? 170 : 60);
		CameraManager.inst.theCameras[0].nearClipPlane = (state) ? 10 : 1;

		if(!state)
		{
			UIControllerDisplay.inst(0).HideDisplay();
		}
	}


	/// <summary>
	/// UI camera of the map. ToggleMap limits it to the MapOnly layer.
	/// </summary>
	public UICamera mapCamera;

	public UILabel mapAdventuresCount;

	public Transform mapAdventuresCountTransform;
	public GameObject mapAdventuresCountGameObject;

	public Color dailyFlashHigh;
	public Color dailyFlashLow;

	public UILabel mapDailyNotificationHeading;
	public UILabel mapDailyNotificationDetails;
	public Transform mapDailyNotification;

	/// <summary>
	/// Showing is refused outside overhead mode. Hiding stops running tweens and slides the
	/// notification to (-300, -250) and the counter to (10, 270), then deactivates the counter when
	/// done. Showing slides the counter to (10, -10). The daily notification follows 0.6 s later,
	/// only when rewards are waiting and the map has more than one adventure.
	/// </summary>
	public void ShowMapCounter(bool state)
	{
		if(!CameraManager.inst.overHeadMode && state)
		{
			return;
		}

		if(!state)
		{
			Go.killAllTweensWithTarget(mapDailyNotification);
			Go.killAllTweensWithTarget(mapAdventuresCountTransform);

			Go.to(mapDailyNotification, 0.5f, new GoTweenConfig().localPosition(new Vector3(-300, -250, 0), false).setEaseType(GoEaseType.QuadOut));

			Go.to(mapAdventuresCountTransform, 0.5f, new GoTweenConfig().localPosition(new Vector3(10, 270, 0), false).setEaseType(GoEaseType.QuadOut).onComplete(CloseMapDetails));
		}
		else
		{
			mapAdventuresCountGameObject.SetActive(true);

			Go.killAllTweensWithTarget(mapAdventuresCountTransform);
			Go.to(mapAdventuresCountTransform, 0.5f, new GoTweenConfig().localPosition(new Vector3(10, -10, 0), false).setEaseType(GoEaseType.QuadOut));

			int count = AdventureManager.inst.HasDailyRewards();
			if(count > 0 && AdventureManager.inst.adventuresMap.Count > 1)
			{
				Go.killAllTweensWithTarget(mapDailyNotification);
				Go.to(mapDailyNotification, 0.5f, new GoTweenConfig().localPosition(new Vector3(0, -250, 0), false).setEaseType(GoEaseType.QuadOut).setDelay(0.6f));
				mapDailyNotificationDetails.text = string.Format("[999999]YOU HAVE [ffffff]{0} [999999]REWARD ADVENTURES TO PLAY!", count);
			}
		}
	}

	/// <summary>
	/// Tween completion callback for hiding the counter.
	/// </summary>
	public void CloseMapDetails(AbstractGoTween tween)
	{
		mapAdventuresCountGameObject.SetActive(false);
	}

	/// <summary>
	/// Counts map adventures with complete above 0 and online campaigns whose progress is complete.
	/// For example, 12 map adventures with 5 completed show PLAYED 12 and COMPLETED 5. The campaign
	/// PLAYED figure is the number of online campaigns held.
	/// </summary>
	public void UpdateMapStats()
	{
		int total = AdventureManager.inst.adventuresMap.Count;
		int complete = 0;
		for(int i = 0; i < total; i++)
		{
			if(AdventureManager.inst.adventuresMap[i].complete > 0)
			{
				complete++;
			}
		}

		int completeCampaign = 0;
		for(int i = 0; i < CampaignManager.inst.onlineCampaigns.Count; i++)
		{
			if(CampaignManager.inst.onlineCampaigns[i].progress.complete)
			{
				completeCampaign++;
			}
		}

		mapAdventuresCount.color = new Color(1, 1, 1, 0.75f);
		mapAdventuresCount.text = string.Format("ADVENTURES\n[aaaaaa]PLAYED [ffffff]{0}\n[63b893]COMPLETED [ffffff]{1}\n[aaaaaa]LOCALLY [ffffff]{2}\n[aaaaaa]AVAILABLE ONLINE [ffffff]{3}\n\n[ffffff]CAMPAIGNS\n[aaaaaa]PLAYED [ffffff]{4}\n[7691df]COMPLETED [ffffff]{5}\n[aaaaaa]AVAILABLE ONLINE [ffffff]{6}", total, complete, AdventureManager.inst.adventuresShipping.Count, AdventureManager.numberOnlineAdventures, CampaignManager.inst.onlineCampaigns.Count, completeCampaign, AdventureManager.numberOnlineCampaigns);
	}

	/// <summary>
	/// Runs when the map tween ends. After closing, it deactivates the map and its info panel.
	/// After opening, it forces the help display and shows the counter.
	/// </summary>
	public void OnCompleteMapZoom(AbstractGoTween tween)
	{
		if(!CameraManager.inst.overHeadMode)
		{
			MapManager.inst.gameObject.SetActive(false);
			MapManager.inst.mapInfoGO.SetActive(false);
		}
		else
		{
			UpdateControllerHelp(true);
			ShowMapCounter(true);
		}
	}

	/// <summary>
	/// True when the adventure's or campaign's creator id equals the master's identifier or a fixed
	/// id, compared in upper case. The adventure is checked before the campaign.
	/// </summary>
	private bool IsNotUGC(MapMarker c)
	{
		string CID = string.Empty;

		if(c._adventure != null)
		{
			CID = c._adventure.creatorid.ToUpper();
		}
		else if(c._campaign != null)
		{
			CID = c._campaign.creatorid.ToUpper();
		}

		return (CID == UserManager.master.identifier.ToUpper() || CID == "SOLLERIO");
	}

	/// <summary>
	/// In move mode, any non-home tile becomes the destination. Otherwise a tile that is not
	/// blocked is loaded through OnSelectedMapTileNow. Placement stays locked until that coroutine
	/// ends. A tile that is not playable only gets a 3 s message.
	/// </summary>
	public void OnSelectedMapTile(MapMarker c)
	{
		if(isMovingAdventure)
		{
			if(c.entry.t != 0)
			{
				MoveSwapAdventureTile(c);
			}
		}
		else
		{
			if(!blockMapPlacement && !c.blocked)
			{
				if(c.playable)
				{
					blockMapPlacement = true;
					StartCoroutine(OnSelectedMapTileNow(c));
				}
				else
				{
					GM.inst.ShowMessage("THIS ADVENTURE HAS BEEN UPDATED, BUT THE UPDATE HAS NOT BEEN PUBLISHED.\n\nIT CANNOT BE PLAYED UNTIL IT IS RE-PUBLISHED", 0, 3.0f, false);
				}
			}
		}
	}

	/// <summary>
	/// In move mode it acts like OnSelectedMapTile. Otherwise the gallery opens only with more than
	/// one map adventure, after clearing the master's gamepad UI stack. Menu input is then blocked
	/// for 0.5 s.
	/// </summary>
	public void OnGalleryMapTile(MapMarker c, bool isEmpty)
	{
		if(isMovingAdventure)
		{
			if(c.entry.t != 0)
			{
				MoveSwapAdventureTile(c);
			}
		}
		else if(!blockMapPlacement && !c.blocked && AdventureManager.inst.adventuresMap.Count > 1)
		{
			GamepadManager.inst.ClearStack(IC.inst.masterID);
			UIGalleryAdventure.inst.Toggle(true, c, isEmpty);
			blockedInput = 0.5f;
		}
	}

	/// <summary>
	/// Remembers the marker for the context-menu actions. It is ignored during a move.
	/// </summary>
	public void OnShowContextMenu(MapMarker c)
	{
		if(!isMovingAdventure)
		{
			showingContextMenu = true;

			cachedmarker = c;
			MapManager.inst.mapInfo.Contextmenu();
		}
	}

	/// <summary>
	/// Adds the adventure id to the master's favourites or removes it, and shows or hides the
	/// marker's icon to match. The info panel's favourite state is refreshed either way.
	/// </summary>
	public void SetAsFavourite()
	{
		if(cachedmarker)
		{
			if(!UserManager.master.s.favouriteAdventures.Contains(cachedmarker._adventure.id))
			{
				UserManager.master.s.favouriteAdventures.Add(cachedmarker._adventure.id);
				NGUITools.SetActive(cachedmarker.iconFav, true);
			}
			else
			{
				UserManager.master.s.favouriteAdventures.Remove(cachedmarker._adventure.id);
				NGUITools.SetActive(cachedmarker.iconFav, false);
			}
		}
		MapManager.inst.mapInfo.SetFavouriteState();
	}

	/// <summary>
	/// Lifts the source marker to y = 5 with a bounce and fades in the move UI. The next tile
	/// selected in move mode goes to MoveSwapAdventureTile.
	/// </summary>
	public void MoveAdventure()
	{
		if(!isMovingAdventure && cachedmarker != null)
		{
			markerFromMove = cachedmarker;

			isMovingAdventure = true;
			showingContextMenu = false;
			
			Vector3 newPos = markerFromMove._transform.localPosition;
			newPos.y = 5;
			Go.to(markerFromMove._transform, 0.5f, new GoTweenConfig().localPosition(newPos, false).setEaseType(GoEaseType.BounceInOut));

			TweenAlpha.Begin(moveUI, 0.5f, 1);
		}
	}

	/// <summary>
	/// Selecting the source again does nothing. The target is lifted too and the player is put in a
	/// menu. A filled target asks to swap and an empty one asks to move. Either way the answer goes
	/// to MoveSwapAdventureTile_Go.
	/// </summary>
	public void MoveSwapAdventureTile(MapMarker m)
	{
		if(markerFromMove != null && markerFromMove != m)
		{
			bool hasTile = true;
			string fromString = string.Empty;
			if(markerFromMove._adventure != null)
			{
				fromString = string.Format("[99FF99]ADVENTURE [FFFFFF]{0}", markerFromMove._adventure.name);
			}
			else if(markerFromMove._campaign != null)
			{
				fromString = string.Format("[9999FF]CAMPAIGN [FFFFFF]{0}", markerFromMove._campaign.name);
			}

			string toString = string.Empty;
			if(m._adventure != null)
			{
				toString = string.Format("[99FF99]ADVENTURE [FFFFFF]{0}", m._adventure.name);
			}
			else if(m._campaign != null)
			{
				toString = string.Format("[9999FF]CAMPAIGN [FFFFFF]{0}", m._campaign.name);
			}
			else
			{
				toString = "[FF9999]EMPTY TILE";
				hasTile = false;
			}

			markerToMove = m;
			Vector3 newPos = markerToMove._transform.localPosition;
			newPos.y = 5;
			Go.to(markerToMove._transform, 0.5f, new GoTweenConfig().localPosition(newPos, false).setEaseType(GoEaseType.BounceInOut));
			if(GM.theCharacter.controller != null)
			{
				GM.theCharacter.controller.inMenu = true;
			}
			if(hasTile)
			{
				UIAlertBox.inst.Populate(string.Format("[999999]ARE YOU SURE YOU WISH TO SWAP POSITIONS BETWEEN {0} [999999]AND {1}?", fromString, toString), "CANCEL", "SWAP", MoveSwapAdventureTile_Go);
			}
			else
			{
				UIAlertBox.inst.Populate(string.Format("[999999]ARE YOU SURE YOU WISH TO MOVE {0} TO THE {1}?", fromString, toString), "CANCEL", "MOVE", MoveSwapAdventureTile_Go);
			}
		}
	}

	/// <summary>
	/// The answer from the swap or move prompt. Every path ends by clearing the move state, letting
	/// the player out of the menu and fading out the move UI.
	/// </summary>
	public void MoveSwapAdventureTile_Go(bool confirm)
	{
		if(confirm)
		{
			Debug.LogError("Moving Now!");
			markerFromMove.OnHoverNow(false);
			markerToMove.OnHoverNow(false);
			// Hides the info panel for about 0.7 s, long enough for the 0.5 s swap tween.
			moveTimer = 0.7f;

			MapManager.inst.currentMarker = markerFromMove;
			MapManager.inst.currentMarker.OnHoverNow(true);

			// Each marker tweens to the other's position at y = 0, lowering both as they swap.
			Vector3 fPos = markerFromMove._transform.localPosition;
			Vector3 tPos = markerToMove._transform.localPosition;
			fPos.y = 0;
			tPos.y = 0;
			Go.to(markerFromMove._transform, 0.5f, new GoTweenConfig().localPosition(tPos, false).setEaseType(GoEaseType.QuadOut));
			Go.to(markerToMove._transform, 0.5f, new GoTweenConfig().localPosition(fPos, false).setEaseType(GoEaseType.QuadOut));

			// Swaps grid coordinates. Neighbours are then recomputed for both markers and for
			// every new neighbour of each. The new neighbours of one are the old neighbours of the
			// other, so the links around both spots are rebuilt.
			int oldX = markerFromMove.entry.px;
			int oldY = markerFromMove.entry.py;
			int newX = markerToMove.entry.px;
			int newY = markerToMove.entry.py;

			markerFromMove.entry.px = newX;
			markerFromMove.entry.py = newY;

			markerToMove.entry.px = oldX;
			markerToMove.entry.py = oldY;

			MapManager.inst.GetNeighbours(markerFromMove.entry);
			MapManager.inst.GetNeighbours(markerToMove.entry);
			for(int i = 0; i < markerFromMove.entry.neighbours.Length; i ++)
			{
				if(markerFromMove.entry.neighbours[i] != null)
				{
					MapManager.inst.GetNeighbours(markerFromMove.entry.neighbours[i]);
				}
			}
			for(int i = 0; i < markerToMove.entry.neighbours.Length; i ++)
			{
				if(markerToMove.entry.neighbours[i] != null)
				{
					MapManager.inst.GetNeighbours(markerToMove.entry.neighbours[i]);
				}
			}
			// Saves the map with the new layout.
			MapManager.inst.Save();
		}
		else
		{
			// Declined: both markers drop back to y = 0 in place over 0.33 s.
			Debug.LogError("Cancelled Moving!!!");
			moveTimer = 0;
			Vector3 fromPos2 = markerFromMove._transform.localPosition;
			Vector3 toPos2 = markerToMove._transform.localPosition;
			fromPos2.y = 0f;
			toPos2.y = 0f;
			Go.to(markerFromMove._transform, 0.33f, new GoTweenConfig().localPosition(fromPos2, false).setEaseType(GoEaseType.BounceInOut));
			Go.to(markerToMove._transform, 0.33f, new GoTweenConfig().localPosition(toPos2, false).setEaseType(GoEaseType.BounceInOut).onComplete(CompletedTileMove));

			markerFromMove.OnHoverNow(false);
			markerToMove.OnHoverNow(false);
		}
		isMovingAdventure = false;
		markerToMove = null;
		markerFromMove = null;
		if(GM.theCharacter.controller != null)
		{
			GM.theCharacter.controller.inMenu = false;
		}
		TweenAlpha.Begin(moveUI, 0.5f, 0);
	}

	public void CompletedTileMove(AbstractGoTween tween)
	{
		
	}

	/// <summary>
	/// Abandons a move from Escape, B or closing the map. Each marker is lowered only if it is set,
	/// so this also works before a destination is picked.
	/// </summary>
	public void CancelMidMove()
	{
		Debug.LogError("ESC Moving!!!");
		TweenAlpha.Begin(moveUI, 0.5f, 0);
		moveTimer = 0;
		if(markerFromMove != null)
		{
			Vector3 fromPos2 = markerFromMove._transform.localPosition;
			fromPos2.y = 0f;
			Go.to(markerFromMove._transform, 0.33f, new GoTweenConfig().localPosition(fromPos2, false).setEaseType(GoEaseType.BounceInOut));
			markerFromMove.OnHoverNow(false);
		}
		if(markerToMove != null)
		{
			Vector3 toPos2 = markerToMove._transform.localPosition;
			toPos2.y = 0f;
			Go.to(markerToMove._transform, 0.33f, new GoTweenConfig().localPosition(toPos2, false).setEaseType(GoEaseType.BounceInOut));
			markerToMove.OnHoverNow(false);
		}
		isMovingAdventure = false;
		markerToMove = null;
		markerFromMove = null;
	}

	/// <summary>
	/// Adds the creator of the cached adventure (or else campaign) to the master's favourite
	/// creators, or removes it. The info panel is refreshed either way.
	/// </summary>
	public void SetCreatorAsFavourite()
	{
		if(cachedmarker)
		{
			if(cachedmarker._adventure != null)
			{
				if(!UserManager.master.s.favouriteCreators.Contains(cachedmarker._adventure.creatorid))
				{
					UserManager.master.s.favouriteCreators.Add(cachedmarker._adventure.creatorid);
				}
				else
				{
					UserManager.master.s.favouriteCreators.Remove(cachedmarker._adventure.creatorid);
				}
			}
			else if(cachedmarker._campaign != null)
			{
				if(!UserManager.master.s.favouriteCreators.Contains(cachedmarker._campaign.creatorid))
				{
					UserManager.master.s.favouriteCreators.Add(cachedmarker._campaign.creatorid);
				}
				else
				{
					UserManager.master.s.favouriteCreators.Remove(cachedmarker._campaign.creatorid);
				}
			}
		}
		MapManager.inst.mapInfo.SetFavouriteCreatorState();
	}

	/// <summary>
	/// Context-menu delete: closes the menu and passes the cached marker to OnDeleteTile.
	/// </summary>
	public void OnDeleteThisAdventure()
	{
		if(!isMovingAdventure && cachedmarker != null)
		{
			MapManager.inst.mapInfo.ContextmenuClose();
			OnDeleteTile(cachedmarker);
		}
	}

	/// <summary>
	/// Acts only outside a move and on a tile holding an id. Tiles made by the fixed creator id or
	/// by the master get an OK-only box whose callback just releases the menu. Any other tile gets
	/// a confirm prompt.
	/// </summary>
	public void OnDeleteTile(MapMarker c)
	{
		if(!isMovingAdventure && c.entry.a.Length > 0)
		{
			if(GM.theCharacter.controller != null)
			{
				GM.theCharacter.controller.inMenu = true;
			}
			cachedmarker = c;

			// A campaign tile whose campaign object is null gets no prompt at all, and inMenu is
			// cleared again below.
			if(cachedmarker.entry.camp)
			{
				if(cachedmarker._campaign != null)
				{
					if(cachedmarker._campaign.creatorid == "SOLLERIO")
						UIAlertBox.inst.Populate("SORRY, YOU CANNOT DELETE BRASAVIA CAMPAIGNS!", string.Empty, "OK", OnDeleteTileCancel);
					else if(cachedmarker._campaign.creatorid == UserManager.master.identifier)
						UIAlertBox.inst.Populate("SORRY, YOU CANNOT DELETE YOUR OWN CAMPAIGNS!", string.Empty, "OK", OnDeleteTileCancel);
					else
						UIAlertBox.inst.Populate("ARE YOU SURE YOU WISH TO DELETE THIS CAMPAIGN? YOU MAY NEVER BE ABLE TO PLAY IT AGAIN!", "CANCEL", "DELETE", OnDeleteTileCampaignConfirmation);
				}
				else
				{
					OnDeleteTileCancel(false);
				}
			}
			else
			{
				// The adventure is looked up by the tile's id in the map list. If it is not there,
				// the menu is released with no prompt.
				Adventure adv = AdventureManager.inst.adventuresMap.Find(delegate(Adventure p) {
					return p.id == cachedmarker.entry.a;	
				});

				if(adv != null)
				{
					if(adv.creatorid == "SOLLERIO")
						UIAlertBox.inst.Populate("SORRY, YOU CANNOT DELETE BRASAVIA ADVENTURES!", string.Empty, "OK", OnDeleteTileCancel);
					else if(adv.creatorid == UserManager.master.identifier)
						UIAlertBox.inst.Populate("SORRY, YOU CANNOT DELETE YOUR OWN ADVENTURES!", string.Empty, "OK", OnDeleteTileCancel);
					else
						UIAlertBox.inst.Populate("ARE YOU SURE YOU WISH TO DELETE THIS ADVENTURE? YOU MAY NEVER BE ABLE TO PLAY IT AGAIN!", "CANCEL", "DELETE", OnDeleteTileConfirmation);
				}
				else
				{
					OnDeleteTileCancel(false);
				}
			}
		}
	}

	/// <summary>
	/// Every answer refreshes the help display and releases the menu. Confirming moves the
	/// adventure from the map list to the deleted list and saves both lists. The marker becomes an
	/// empty tile, the info panel hides and the map is saved. The tile is emptied even if the
	/// adventure was not in the list.
	/// </summary>
	public void OnDeleteTileConfirmation(bool confirm)
	{
		UpdateControllerHelp(true);
		if(GM.theCharacter.controller != null)
		{
			GM.theCharacter.controller.inMenu = false;
		}
		if(confirm && cachedmarker != null)
		{
			Adventure adv = AdventureManager.inst.adventuresMap.Find(delegate(Adventure p) {
				return p.id == cachedmarker.entry.a;	
			});
			if(adv != null)
			{
				AdventureManager.inst.adventuresDeleted.Add(adv);
				AdventureManager.inst.adventuresMap.Remove(adv);
				
				AdventureManager.inst.Save_InternalAdventures(AdventureType.Map);
				AdventureManager.inst.Save_InternalAdventures(AdventureType.Deleted);
			}

			cachedmarker.entry.a = string.Empty;
			cachedmarker.entry.c = false;
			cachedmarker.entry.camp = false;
			cachedmarker.PopulateImage(null);

			MapManager.inst.SwapToEmpty(cachedmarker.transform.localPosition, cachedmarker.entry, cachedmarker.gameObject);

			cachedmarker = null;

			MapManager.inst.mapInfoGO.SetActive(false);
			MapManager.inst.Save();
		}
	}

	/// <summary>
	/// Confirming removes every campaign adventure with this campaign id, its progress records and
	/// the campaign itself, and saves each store. The marker then becomes an empty tile. Nothing
	/// changes if the marker no longer has a campaign.
	/// </summary>
	public void OnDeleteTileCampaignConfirmation(bool confirm)
	{
		UpdateControllerHelp(true);
		if(GM.theCharacter.controller != null)
		{
			GM.theCharacter.controller.inMenu = false;
		}
		if(confirm && cachedmarker != null)
		{
			if(cachedmarker._campaign != null)
			{
				AdventureManager.inst.adventuresCampaign.RemoveAll(delegate(Adventure p) {
					return p.campaignID == cachedmarker._campaign.id;
				});
				AdventureManager.inst.Save_InternalAdventures(AdventureType.Campaign);

				CampaignManager.inst.progress.RemoveAll(delegate(CampaignProgress p) {
					return p.id == cachedmarker._campaign.id;
				});

				CampaignManager.inst.onlineCampaigns.Remove(cachedmarker._campaign);

				CampaignManager.inst.SaveCampaigns_Online();
				CampaignManager.inst.SaveCampaigns_Progress();

				cachedmarker.entry.a = string.Empty;
				cachedmarker.entry.c = false;
				cachedmarker.entry.camp = false;

				cachedmarker._campaign = null;
				cachedmarker.PopulateImage(null);

				MapManager.inst.SwapToEmpty(cachedmarker.transform.localPosition, cachedmarker.entry, cachedmarker.gameObject);

				cachedmarker = null;

				MapManager.inst.mapInfoGO.SetActive(false);
				MapManager.inst.Save();
			}
		}
	}

	/// <summary>
	/// Callback for OK-only boxes and failed lookups: it only releases the menu.
	/// </summary>
	public void OnDeleteTileCancel(bool confirm)
	{
		if(GM.theCharacter.controller != null)
		{
			GM.theCharacter.controller.inMenu = false;
		}
	}

	/// <summary>
	/// Hides the menu UI, disables the players' controllers and goes full-screen in split-screen.
	/// Half a second later it aims the camera at target, then shows the hint after another second.
	/// The camera turns at 2 degrees a second (-2 reversed). The prompt appears after 3 s, and only
	/// then can A or Space end the loop. Afterwards the camera tweens back to (20, 0, 0), returns
	/// to the player, and the UI and controllers are restored a second later.
	/// </summary>
	private IEnumerator ShowIntroSequence(string text, Transform target, bool reverseDirection = false)
	{
		UISettingsDisplay.inst.ShowButton(false);
		UICharacterPanelMenu.characterPanelsMenu[0].TogglePanel(false);
		UICharacterPanelMenu.characterPanelsMenu[1].TogglePanel(false);

		GM.theCharacter.controller.enabled = false;

		if(GM.theCharacters.Count > 1 && CameraManager.inst.isSplitscreen)
		{
			GM.theCharacters[1].controller.enabled = false;
			CameraManager.inst.SetCameraFull(true);
		}

		yield return new WaitForSeconds(0.5f);

		CameraManager.inst.targetTransform[0] = target;

		bool inputPassed = false;

		yield return new WaitForSeconds(1.0f);

		UIMenuHintManager.inst.ShowHint(text, 0);

		float inputTimer = 0;
		bool showedInput = false;

		while(!inputPassed)
		{
			if(showedInput)
			{
				if(GM.theCharacter.inputMode == InputMode.Controller)
				{
					inputPassed = IC.inst.GetInputUp(GM.theCharacter.controllerID, GamePadInput.A);
				}
				else
				{
					inputPassed = Input.GetKeyUp(KeyCode.Space);
				}
			}

			CameraManager.inst.cameraRotate[0].Rotate(Vector3.up * ((reverseDirection) ? -2 : 2) * Time.deltaTime);

			if(!showedInput)
			{
				inputTimer += Time.deltaTime;
				if(inputTimer > 3.0f)
				{
					showedInput = true;
					UIMenuHintManager.inst.ShowInputPrompt(true);
				}
			}

			yield return null;
		}

		Go.to(CameraManager.inst.cameraRotate[0], 1.0f, new GoTweenConfig().localEulerAngles(new Vector3(20, 0, 0), false).setEaseType(GoEaseType.QuadOut));

		UIMenuHintManager.inst.CloseHint();

		CameraManager.inst.targetTransform[0] = GM.theCharacter.controller._transform;

		yield return new WaitForSeconds(1.0f);

		GM.theCharacter.controller.enabled = true;

		if(GM.theCharacters.Count > 1 && CameraManager.inst.isSplitscreen)
		{
			GM.theCharacters[1].controller.enabled = true;
			CameraManager.inst.SetCameraFull(false);
		}

		UISettingsDisplay.inst.ShowButton(true);
		UICharacterPanelMenu.characterPanelsMenu[0].TogglePanel(true);
		if(GM.splitScreenChar.Count == 1)
		{
			UICharacterPanelMenu.characterPanelsMenu[1].TogglePanel(true);
		}
	}

	/// <summary>
	/// Checks that the adventure's data is on disk for the master user. The result arrives later in
	/// LoadAdventure_Complete.
	/// </summary>
	public void LoadAdventureFromGallery(string id)
	{
		FileIO.CheckAdventureDataExists_User(UserManager.master, id, LoadAdventure_Complete);
	}

	/// <summary>
	/// Records the adventure as last played and starts the load only if its data was found.
	/// </summary>
	public void LoadAdventure_Complete(string id, bool found)
	{
		if(found)
		{
			UserManager.master.AddLastplayedAdventure(id);
			StartCoroutine(LoadAdventure_Now(id));
		}
		else
		{
			GM.inst.ShowMessage("THIS ADVENTURE IS MISSING IT'S DATA, SORRY!", 0, 3.0f, false);
		}
	}

	/// <summary>
	/// Fades out and records the adventure to load as a non-campaign. In a room it copies the
	/// master's difficulty settings for the network and tells the clients to get ready. It then
	/// clears level data and restores home scale with the map hidden. Offline it loads "_Adventure"
	/// itself. Placement unlocks a frame plus 0.2 s later.
	/// </summary>
	IEnumerator LoadAdventure_Now(string id)
	{
		if(!string.IsNullOrEmpty(id))
		{
			if(id.Length > 0)
			{
				GM.inst.FadeToBlack(true, 0);
				GM.inst.adventureToLoad = id;

				GM.inst.adventureIsCampaign = false;

				if(PhotonNetwork.room != null)
				{
					AdventureManager.inst.networkDifficultySettings.CopyFrom(UserManager.master.s.difficultySettings);

					NM.inst.TellClientsPrepareForTransition();
				}

				GM.inst.SetLoadingAdventure(id);

				MeshBuilder.inst.ClearLevelData(true);

				ScaleDownHome_Instant(false);

				if(PhotonNetwork.offlineMode)
				{
					GM.inst.LoadLevel("_Adventure", 1.0f);
				}
			}
			else
			{
				GamepadManager.inst.blockBack = true;
				UIAlertBox.inst.Populate("THIS ADVENTURE IS MISSING IT'S DATA, SORRY!", string.Empty, "OK", OnClickedOk);
			}
		}
		yield return null;

		yield return new WaitForSeconds(0.2f);

		blockMapPlacement = false;
	}

	public void OnClickedOk(bool state)
	{
		GamepadManager.inst.blockBack = false;
	}

	/// <summary>
	/// The home tile (type 0) closes the map or cancels a move. A type 1 tile needs the whole party
	/// to be free, checked with OnlineStateCheck. Placement always unlocks a frame plus 0.2 s after
	/// the coroutine ends.
	/// </summary>
	IEnumerator OnSelectedMapTileNow(MapMarker c)
	{
		if(c != null)
		{
			if(c.entry.t == 0)
			{
				if(!isMovingAdventure)
				{
					ToggleMap(false);
				}
				else
				{
					CancelMidMove();
				}
			}
			else if(c.entry.t == 1)
			{
				if(NM.inst.OnlineStateCheck(OnlineStateLocations.Worldmap))
				{
					string toLoad = string.Empty;
					// An empty tile with shipped adventures available asks for a random one for
					// this marker after a 0.5 s fade. An empty tile with none left asks for 5
					// online adventures instead.
					if(c.entry.a.Length == 0 && AdventureManager.inst.adventuresShipping.Count > 0)
					{
						GM.inst.FadeToBlack(true, 0);
						loadIntoMapMarker = c;

						if(PhotonNetwork.room != null)
						{
							NM.inst.TellClientsPrepareForTransition();
						}
						yield return new WaitForSeconds(0.5f);
						
						GM.inst.adventureIsCampaign = false;
						
						AdventureManager.inst.adventureTools.RetrieveNewAdventure(true);
						
						ScaleDownHome_Instant(false);
					}
					else if(c.entry.a.Length > 0)
					{
						toLoad = c.entry.a;
						if(c.entry.camp)
						{
							// Campaign tiles are looked up among the online campaigns. If none is
							// found, the tile is reset to empty in memory after the alert.
							Campaign camp = CampaignManager.inst.onlineCampaigns.Find(delegate (Campaign p) {
								return p.id == c.entry.a;
							});

							if(camp != null)
							{
								UICampaignLoader.inst.Populate(camp, true);
								UserManager.master.AddLastplayedCampaign(c.entry.a);
							}
							else
							{
								UIAlertBox.inst.Populate("THIS CAMPAIGN SEEMS TO BE MISSING, SORRY!", string.Empty, "OK");
								c.entry.camp = false;
								c.entry.a = string.Empty;
							}
						}
						else if(toLoad.Length > 0)
						{
							Debug.Log(toLoad);
							FileIO.CheckAdventureDataExists_User(UserManager.master, toLoad, LoadAdventure_Complete);
						}
						else
						{
							GM.inst.ShowMessage("THIS ADVENTURE IS MISSING IT'S DATA, SORRY!", 0, 3.0f, false);
						}
					}
					else
					{
						AdventureManager.inst.adventureTools.RetrieveOnlineAdventures(5, true);
						GM.inst.ShowMessage("THERE ARE CURRENTLY NO NEW ADVENTURES TO PLAY\nLOOKING ONLINE FOR MORE...", 0, 4.0f, true);
					}
				}
				else
				{
					UIEditorErrorPanel.inst.AddError("ONE OR MORE OF YOUR PARTY ARE MODIFYING");
					UIEditorErrorPanel.inst.AddError("THEIR CHARACTERS OR ARE IN UI, PLEASE WAIT...");
				}
			}
		}

		yield return null;

		yield return new WaitForSeconds(0.2f);

		blockMapPlacement = false;
	}

	/// <summary>
	/// On the ground, Escape toggles settings unless the loot shrine, customisation or key binding
	/// is open, or the character is in a menu other than settings. Overhead, Escape closes the
	/// first open item of search, gallery (then blocks input for 0.5 s), difficulty, context menu.
	/// With none open, it closes the map or cancels a move unless an alert is showing. Space opens
	/// difficulty after the tutorials unless search, gallery or the context menu is open.
	/// </summary>
	void MouseMenuInput()
	{
		if(!CameraManager.inst.overHeadMode)
		{
			if(Input.GetKeyUp(KeyCode.Escape))
			{
				if(GM.theCharacter != null && GM.theCharacter.controller != null && !UILootShrine.inst.open && !UICustomiseCharacter.inst.isOpen && !UIBindKeysMaker.IsOpen)
				{
					if(GM.theCharacter.controller.inMenu && (GamepadManager.inst.GetUIContainer(GM.theCharacter.controllerID) != UISettingsDisplay.inst.container))
					{
						return;
					}
					if(UISettingsDisplay.inst != null)
					{
						UISettingsDisplay.inst.Toggle();
						UISettingsDisplay.inst.ShowButton(!UISettingsDisplay.inst.open);
					}
				}
			}
		}
		else if(CameraManager.inst.overHeadMode)
		{
			if(Input.GetKeyUp(KeyCode.Escape))
			{
				if(UIAdvancedSearch.inst.open)
				{
					UIAdvancedSearch.inst.Toggle();
				}
				else if(UIGalleryAdventure.inst.open)
				{
					UIGalleryAdventure.inst.Toggle(false, null, true);
					blockedInput = 0.5f;
				}
				else if(UIDifficultySettings.inst != null && UIDifficultySettings.inst._root.activeInHierarchy)
				{
					UIDifficultySettings.inst.MouseClose();
				}
				else if(inst.showingContextMenu)
				{
					MapManager.inst.mapInfo.ContextmenuClose();
				}
				else
				{
					if(!isMovingAdventure)
					{
						ToggleMap(false);
					}
					else
					{
						if(!UIAlertBox.inst.open)
						{
							CancelMidMove();
						}
					}
					SoundManager.inst.PlayMenuSFX(MenuSFX.Back);
				}
			}

			if(UserManager.master.s.playedTutorials > 1)
			{
				if(Input.GetKeyUp(KeyCode.Space))
				{
					if(UIAdvancedSearch.inst.open || UIGalleryAdventure.inst.open || showingContextMenu)
					{
						return;
					}
					if(UIDifficultySettings.inst != null)
					{
						UIDifficultySettings.inst.Toggle(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Maps stick directions to indices in a marker's neighbours array: up 0, right 2, down 4, left
	/// 6. Controller navigation never uses odd indices, and any other value falls back to up.
	/// </summary>
	int GetDirection(Navigation n)
	{
		switch(n)
		{
			case Navigation.Up:
				return 0;
			case Navigation.Right:
				return 2;
			case Navigation.Down:
				return 4;
			case Navigation.Left:
				return 6;
			default:
				return 0;
		}
	}

	/// <summary>
	/// Opening the map shrinks the home mesh and props to zero over 0.5 s. Closing grows them back,
	/// shrinks the map over 0.3 s, and sets the map back to full scale after 0.6 s. By then
	/// ToggleMap's 0.5 s tween has hidden it, so the next opening starts at full size.
	/// </summary>
	public void ScaleDownHome(bool state)
	{
		if(state)
		{
			MeshBuilder.inst.transform.scaleTo(0.5f, Vector3.zero);
			PropManager.inst.transform.scaleTo(0.5f, Vector3.zero);
		}
		else
		{
			MeshBuilder.inst.transform.scaleTo(0.5f, Vector3.one);
			PropManager.inst.transform.scaleTo(0.5f, Vector3.one);
			MapManager.inst.transform.scaleTo(0.3f, Vector3.zero);
			StartCoroutine(ResetMapScale());
		}
	}

	/// <summary>
	/// Same as ScaleDownHome with no animation. True shows only the map and false shows only the
	/// home.
	/// </summary>
	public void ScaleDownHome_Instant(bool state)
	{
		if(state)
		{
			MeshBuilder.inst.transform.localScale = Vector3.zero;
			PropManager.inst.transform.localScale = Vector3.zero;
			MapManager.inst.transform.localScale = Vector3.one;
		}
		else
		{
			MeshBuilder.inst.transform.localScale = Vector3.one;
			PropManager.inst.transform.localScale = Vector3.one;
			MapManager.inst.transform.localScale = Vector3.zero;
		}
	}

	IEnumerator ResetMapScale()
	{
		yield return new WaitForSeconds(0.6f);
		MapManager.inst.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Locks camera zoom and rotation for the menu, then starts StartGame.
	/// </summary>
	public void PlayLevel()
	{
		CameraManager.inst.canZoom = false;
		CameraManager.inst.canRotate = false;

		StartCoroutine(StartGame(false));
	}

	/// <summary>
	/// Closes network messages and waits 0.25 s. On the first menu visit it starts the day cycle at
	/// 7, clears the logo and waits for class selection. The wait lasts until a class is set, the
	/// selector closes and, offline, its thumbnails are ready. The character then spawns at (-0.9,
	/// 1.1, 2.5) under the master's controller id.
	/// </summary>
	IEnumerator SpawnPlayer()
	{
		Debug.Log(string.Format("Spawning player... {0}", GM.theCharacter.name));

		GM.inst.CloseNetworkMessage();

		yield return new WaitForSeconds(0.25f);

		if(GM.inst.firstMenuSpawn)
		{
			DayNightManager.inst.Begin(7);
		}

		if(GM.inst.firstMenuSpawn)
		{
			yield return new WaitForSeconds(1.0f);
			GM.inst.ClearLogoItemsNow();

			CharacterClassSelect.inst.ShowUser(true, -1, UserManager.master);

			// wait until they choose a character, then instantiate the selected one
			while(GM.theCharacter.charClass == Classes.None || CharacterClassSelect.inst._root.activeSelf || (!CharacterClassSelect.inst.thumbnailsReady && PhotonNetwork.offlineMode))
			{
				yield return null;
			}
		}

		Vector3 spawnPos = new Vector3(-0.9f, 1.1f, 2.5f);

		uTools.Log("CREATING PLAYER", Color.green);
		// Turns Photon message processing back on before the character is created over the
		// network.
		PhotonNetwork.isMessageQueueRunning = true;

		// The first-visit flag is read before InstantiateCharacter. That value decides whether
		// intros may play.
		bool spawnType = GM.inst.firstMenuSpawn;

		NM.inst.InstantiateCharacter(GM.theCharacter.prefabName, spawnPos, Quaternion.identity, IC.inst.masterID, GM.theCharacter.charID);

		// Later visits play at most one intro per spawn. A home-level unlock comes first.
		// Otherwise the special attack loadout intro plays once for a level 5+ character and is
		// marked as seen.
		if(!spawnType)
		{
			bool sequenceStarted = false;

			if(newHomeLevel != -1)
			{
				if(newHomeLevel == 1)// Loot Shrine unlocked
				{
					sequenceStarted = true;
					StartCoroutine(ShowIntroSequence("YOU'VE UNLOCKED THE LOOT SHRINE!\n\nYOU CAN DONATE ANY UNWANTED LOOT AND YOUR HARD EARNED GOLD TO UNLOCK AMAZING REWARDS!\n\nYOU WILL ALSO FIND YOUR LOOT STASH HERE, A PLACE WHERE YOU CAN STORE LOOT FOR FUTURE USE!", spawnedLootShrine));
				}
				else if(newHomeLevel == 2)
				{
					sequenceStarted = true;
					StartCoroutine(ShowIntroSequence("YOU'VE UNLOCKED THE DRAGON ARENA!\n\nEACH DRAGON SCROLL WILL GIVE YOU 3 LIVES TO HEROICALLY BATTLE THE DRAGON!\n\nEARN SPECIAL LOOT ONLY AVAILABLE IN THE DRAGON ARENA AS REWARDS! DO YOU HAVE WHAT IT TAKES TO DEFEAT THE DRAGON?", spawnedDragonTeleporter));
				}
			}

			if(!UserManager.master.s.seenSpecialAttackInfo && GM.theCharacter.level >= 5 && !sequenceStarted)
			{
				Debug.Log("Show special attack info!");
				StartCoroutine(ShowIntroSequence("YOU NOW HAVE ACCESS TO YOUR SPECIAL ATTACKS LOADOUT!\n\nYOU CAN TAKE UP TO 4 SPECIAL ATTACKS INTO AN ADVENTURE AND YOU CAN CUSTOMISE YOUR LOADOUT FROM THIS BOOK BESIDE YOUR HOUSE!", playerHutLoadoutBook.transform, true));
				UserManager.master.s.seenSpecialAttackInfo = true;
			}
		}
	}

	/// <summary>
	/// Opens settings and hides its open button.
	/// </summary>
	public void ToggleOptions()
	{
		UISettingsDisplay.inst.Toggle(true, true);
		UISettingsDisplay.inst.ShowButton(false);
		Debug.Log("Settings Toggled");
	}

	/// <summary>
	/// Closes the map context menu before opening search, so both are never shown together.
	/// </summary>
	public void ToggleAdventureSearch()
	{
		MapManager.inst.mapInfo.ContextmenuClose();
		UIAdvancedSearch.inst.Toggle(true);
		UIAdvancedSearch.inst.ShowButton(false);
		Debug.Log("Advanced Search Toggled");
	}

	public void ShowPosts()
	{
		StartCoroutine(ShowPostsNow());
	}

	/// <summary>
	/// Sets menuReady at once, so Update begins handling menu input while the signs still animate.
	/// The backpack needs home level above 0. The loadout book also needs a character above level
	/// 5. New-adventure notifications run once and reset the counter. Signs open one by one, 0.1 to
	/// 0.3 s apart, and the last two need home level above -1.
	/// </summary>
	private IEnumerator ShowPostsNow()
	{
		menuReady = true;

		playerHutMenu.SetActive(true);

		if(!signsOpen)
		{
			signsOpen = true;

			if(UserManager.master.s.currentHomeLevel > 0 && playerHutBackpack != null)
			{
				playerHutBackpack.SetActive(true);
			}

			if(UserManager.master.s.currentHomeLevel > 0 && playerHutLoadoutBook != null && GM.inst.HasCharacterAboveLevel(5))
			{
				yield return new WaitForSeconds(0.3f);
				playerHutLoadoutBook.SetActive(true);
			}

			if(AdventureManager.inst.newAdventuresAll > 0)
			{
				AdventureManager.inst.newAdventuresAll = 0;
				StartCoroutine(ShowNewAdventureNotifications());
			}

			yield return new WaitForSeconds(0.3f);
			signAdventureAnimation.Play();

			yield return new WaitForSeconds(0.3f);
			signCreateAnimation.Play();

			yield return new WaitForSeconds(0.1f);
			if(!UISettingsDisplay.inst.open)
			{
				UISettingsDisplay.inst.ShowButton(true);
			}

			if(UserManager.master.s.currentHomeLevel > -1)
			{
				yield return new WaitForSeconds(0.3f);
				signCustomiseAnimation.Play();

				yield return new WaitForSeconds(0.3f);
				signOnlineAnimation.Play();
			}
		}
	}

	public GameObject dialoguePrefab;
	public Transform enemyDisplayAnchor;

	#region NPCs
#pragma warning disable 0414
	[InspectorNoteAttribute("NPC", "")]
	public bool noteNPC = false;
#pragma warning restore 0414
	
	/// <summary>
	/// Adds a dialogue prefab instance under the anchor, links it to the character and NPC marker,
	/// and refreshes it before returning it.
	/// </summary>
	public UIDialogueDisplay DeployDialogueDisplay(CharController character, NPCMarker npc)
	{
		GameObject go = NGUITools.AddChild(enemyDisplayAnchor.gameObject, dialoguePrefab);
		UIDialogueDisplay disp = go.GetComponentInChildren<UIDialogueDisplay>();
		disp.attachedCharacter = character;
		disp.attachedMarker = npc;

		disp.UpdateDisplay();

		return disp;
	}
	#endregion


	/// <summary>
	/// In a room at HOME, a network menu level below 10 loads that home, and a room "TOD" property
	/// sets randomTime. Offline, home levels below 4 load the default home. It then waits for
	/// props, loads the home and records the home-level change.
	/// </summary>
	IEnumerator StartGame(bool goOnline)
	{
		if(PhotonNetwork.room != null && NM.inst.where == "HOME")
		{
			if(AdventureManager.inst.network_MenuLevel < 10)
			{
				NM.inst.networkMenuID = AdventureManager.inst.network_MenuLevel;

				AdventureManager.inst.Load_HomeAdventure_Network(AdventureManager.inst.network_MenuLevel);
			}

			if(((Dictionary<object, object>)PhotonNetwork.room.customProperties).ContainsKey("TOD"))
			{
				randomTime = (float)PhotonNetwork.room.customProperties["TOD"];
			}
		}
		else if(PhotonNetwork.offlineMode)
		{
			if(UserManager.master.s.currentHomeLevel < 4)
			{
				AdventureManager.inst.Load_HomeAdventure(-1);
			}
		}

		while(!PropManager.inst.propsReady)
		{
			yield return null;
		}

		AdventureManager.inst.LoadHome();

		// SETUP HOME BY GRABBING SPECIAL TILES AND SPAWNING SPECIAL MENU ITEMS
		newHomeLevel = AdventureManager.inst.SwitchedHomeLevel();

		Transform spawn = null;

		// Each menu prop uses the first tile with that tag and spawns at its top centre. When no
		// tile is tagged, nothing is spawned and the related field keeps its earlier value.
		Tile t = MeshBuilder.inst._tiles.Find(delegate(Tile p) {
			return p._menuProp == TileMenuProp.Hut;
		});
		if(t != null)
		{
			spawn = Instantiate(playerHut, t._centerTop, Quaternion.identity) as Transform;
			if(spawn != null)
			{
				theDoor = spawn.Find("Door");
				playerHutMenu = spawn.Find("CharacterMenu").gameObject;
				playerHutBackpack = spawn.Find("BackPack").gameObject;
				playerHutLoadoutBook = spawn.Find("Loadout").gameObject;
			}
		}

		t = MeshBuilder.inst._tiles.Find(delegate(Tile p) {
			return p._menuProp == TileMenuProp.PostAdventure;
		});
		if(t != null)
		{
			spawn = Instantiate(signAdventure, t._centerTop, Quaternion.identity) as Transform;
			if(spawn != null)
			{
				signAdventureAnimation = spawn.GetComponent<Animation>();
			}
		}

		t = MeshBuilder.inst._tiles.Find(delegate(Tile p) {
			return p._menuProp == TileMenuProp.PostCustomsie;
		});
		if(t != null)
		{
			spawn = Instantiate(signCustomise, t._centerTop, Quaternion.identity) as Transform;
			if(spawn != null)
			{
				signCustomiseAnimation = spawn.GetComponent<Animation>();
			}
		}

		t = MeshBuilder.inst._tiles.Find(delegate(Tile p) {
			return p._menuProp == TileMenuProp.PostCreate;
		});
		if(t != null)
		{
			spawn = Instantiate(signCreate, t._centerTop, Quaternion.identity) as Transform;
			if(spawn != null)
			{
				signCreateAnimation = spawn.GetComponent<Animation>();
			}
		}

		t = MeshBuilder.inst._tiles.Find(delegate(Tile p) {
			return p._menuProp == TileMenuProp.PostOnline;
		});
		if(t != null)
		{
			spawn = Instantiate(signOnline, t._centerTop, Quaternion.identity) as Transform;
			if(spawn != null)
			{
				signOnlineAnimation = spawn.GetComponent<Animation>();
			}
		}

		t = MeshBuilder.inst._tiles.Find(delegate(Tile p) {
			return p._menuProp == TileMenuProp.DragonTeleporter;
		});
		if(t != null)
		{
			spawn = Instantiate(dragonTelerporter, t._centerTop, Quaternion.identity) as Transform;
			spawnedDragonTeleporter = spawn;
		}

		t = MeshBuilder.inst._tiles.Find(delegate(Tile p) {
			return p._menuProp == TileMenuProp.Shrine;
		});
		if(t != null)
		{
			spawn = Instantiate(lootShrine, t._centerTop, Quaternion.identity) as Transform;
			spawnedLootShrine = spawn;
		}

		// Sparring and shrine signs need home level above 0. The dragon sign needs above 1 and is
		// turned to 325 degrees. The shrine sign is turned to 15 degrees.
		if(UserManager.master.s.currentHomeLevel > 0)
		{
			t = MeshBuilder.inst._tiles.Find(delegate(Tile p) {
				return p._menuProp == TileMenuProp.PostSparring;
			});
			if(t != null)
			{
				spawn = Instantiate(signSparring, t._centerTop, Quaternion.identity) as Transform;
			}
		}

		if(UserManager.master.s.currentHomeLevel > 1)
		{
			t = MeshBuilder.inst._tiles.Find(delegate(Tile p) {
				return p._menuProp == TileMenuProp.PostDragon;
			});
			if(t != null)
			{
				spawn = Instantiate(signDragon, t._centerTop, Quaternion.identity) as Transform;
				if(spawn != null)
				{
					spawn.localEulerAngles = new Vector3(0, 325.0f, 0);
				}
			}
		}
		
		if(UserManager.master.s.currentHomeLevel > 0)
		{
			t = MeshBuilder.inst._tiles.Find(delegate(Tile p) {
				return p._menuProp == TileMenuProp.PostShrine;
			});
			if(t != null)
			{
				spawn = Instantiate(signShrine, t._centerTop, Quaternion.identity) as Transform;
				if(spawn != null)
				{
					spawn.localEulerAngles = new Vector3(0, 15.0f, 0);
				}
			}
		}

		// Water rings and the side mesh are built before menuLoaded, so Update never runs against
		// a half-built home.
		ProcessWaterTiles();

		// Build up sides of small tile set from side quads
		BuildSidesSB();

		menuLoaded = true;

		if(UserManager.master.s.playedTutorials > 1)
		{
			// Over 0.2 gives roughly a one in five chance of rain.
			rainFX.SetActive(UnityEngine.Random.Range(0f, 1f) < 0.2f);
		}

		// One frame passes before the player spawn is allowed.
		yield return null;

		spawnPlayerNow = true;

		ready = true;
	}

	/// <summary>
	/// Swings the door to -90 degrees on Y over 1.5 s and plays its sound when effects are enabled.
	/// When the tween ends, AnimatePlayer shows the settings button. The instant path sets the
	/// angle without that callback.
	/// </summary>
	public void OpenDoor(bool animate = true)
	{
		if(theDoor != null)
		{
			if(animate)
			{
				Go.to(theDoor, 1.5f, new GoTweenConfig().localEulerAngles(new Vector3(0, -90, 0), false).setEaseType(GoEaseType.QuadInOut).onComplete(AnimatePlayer));
				if(GM.CanSFX())
				{
					AudioSource.PlayClipAtPoint(doorClip, theDoor.position, UserManager.master.s.volumeSound);
				}
			}
			else
			{
				theDoor.localEulerAngles = new Vector3(0, -90, 0);
			}
		}
		else
		{
			Debug.LogError("NO DOOR!!!");
		}
	}

	/// <summary>
	/// Returns the door to 0 degrees. It uses the same completion callback as OpenDoor but plays no
	/// sound.
	/// </summary>
	public void CloseDoor(bool animate = true)
	{
		if(theDoor != null)
		{
			if(animate)
			{
				Go.to(theDoor, 1.5f, new GoTweenConfig().localEulerAngles(new Vector3(0, 0, 0), false).setEaseType(GoEaseType.QuadInOut).onComplete(AnimatePlayer));
			}
			else
			{
				theDoor.localEulerAngles = new Vector3(0, 0, 0);
			}
		}
		else
		{
			Debug.LogError("NO DOOR!!!");
		}
	}

	/// <summary>
	/// Tween completion callback. It only enables the settings open button.
	/// </summary>
	public void AnimatePlayer(AbstractGoTween tween)
	{
		UISettingsDisplay.inst.openButton.SetActive(true);
	}

	/// <summary>
	/// Sorts water tiles into rings out from the shore. Pass 0 takes tiles with a land neighbour.
	/// Each later pass takes tiles touching the previous ring, and each found tile leaves the
	/// queue. After 5 passes (rings 0 to 4), any tiles still left go under key 5. Each ring gets an
	/// empty list even when nothing is found, so the keys run without gaps.
	/// </summary>
	void ProcessWaterTiles()
	{
		List<Tile> initiallyQ = new List<Tile>((IEnumerable<Tile>)MeshBuilder.inst._waterTiles);

		Tile pWB = null;

		if(initiallyQ.Count > 0)
		{
			bool wasAdded = false;

			int layer = 0;
			int max = 5;

			while(initiallyQ.Count > 0 && layer < max)
			{
				for(int i = 0; i < initiallyQ.Count; i ++)
				{
					pWB = initiallyQ[i];

					if(layer == 0)
					{
						// Checking only the previous ring means tiles added in this pass cannot
						// pull in more tiles of the same ring.
						wasAdded = WaterHasLandNeighbour(pWB);
					}
					else
					{
						wasAdded = WaterHasLayerNeighbour(layer - 1, pWB);
					}

					if(wasAdded)
					{
						if(!waterLayers.ContainsKey(layer))
						{
							waterLayers.Add(layer, new List<Tile>());
						}

						waterLayers[layer].Add(pWB);
					}
				}
				if(!waterLayers.ContainsKey(layer))
				{
					waterLayers.Add(layer, new List<Tile>());
				}
				for(int i = 0; i < waterLayers[layer].Count; i++)
				{
					initiallyQ.Remove(waterLayers[layer][i]);
				}
				layer ++ ;
			}

			if(initiallyQ.Count > 0)
			{
				uTools.Log("Processing LAST layer " + layer + "/" + max + " - count left " + initiallyQ.Count, Color.red);

				for(int i = 0; i < initiallyQ.Count; i ++)
				{
					if(!waterLayers.ContainsKey(max))
					{
						waterLayers.Add(layer, new List<Tile>());
					}
					
					waterLayers[max].Add(initiallyQ[i]);
				}
				initiallyQ.Clear();
			}

			// Set colliders to match layer
			for(int i = 0; i < waterLayers.Count; i ++)
			{
				for(int l = 0; l < waterLayers[i].Count; l++)
				{
					BoxCollider b = waterLayers[i][l]._collider as BoxCollider;
					if(b != null)
					{
						b.center = new Vector3(0, 0.75f * -i, 0);
					}
					else
					{
						Debug.LogError("Tile " + waterLayers[i][l]._ID + " has no collider ? ");
					}
				}
			}

			MeshBuilder.inst.SetWaterDirtLayer(true);
		}
		else
		{
			MeshBuilder.inst.SetWaterDirtLayer(false);
			uTools.Log("NO WATER", Color.red);
		}
	}

	/// <summary>
	/// True when any neighbour is a non-water tile. Null neighbours at the map edge are skipped.
	/// </summary>
	bool WaterHasLandNeighbour(Tile t)
	{
		for(int a = 0; a < t._neighbours.Length; a ++)
		{
			if(t._neighbours[a] != null && !t._neighbours[a].IsWater())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when any neighbour is in the given ring. Null neighbours match only if that ring list
	/// holds a null.
	/// </summary>
	bool WaterHasLayerNeighbour(int layer, Tile t)
	{
		bool match = false;
		for(int a = 0; a < t._neighbours.Length; a ++)
		{
			if(waterLayers[layer].Contains(t._neighbours[a]))
			{
				match = true;
				break;
			}
		}
		return match;
	}

	/// <summary>
	/// Turns each side quad into 4 vertices and two triangles, (p1, p2, p3) and (p3, p4, p1). The
	/// vertex indices are written back into the quad. Quad 0 uses vertices 0 to 3 with triangles
	/// 0,1,2 and 2,3,0, and quad 1 uses 4 to 7. The build fills the shared scratch arrays that
	/// calculateMeshTangents reads, so tangents are computed right after.
	/// </summary>
	public void BuildSides()
	{
		Quad q = null;

		int vert = 0;
		
		int vertexCount = sideQuads.Count * 4;
		
		vertsNew = new Vector3[vertexCount];
		uvNew = new Vector2[vertexCount];
		normalsNew = new Vector3 [vertexCount];
		Color32[] colorsNew = new Color32[vertexCount];
		
		tri = new List<int>();
		
		for(int i = 0; i < sideQuads.Count; i++)
		{
			q = sideQuads[i];
			
			//0
			vertsNew[vert] = q.p1;
			tri.Add(vert);
			int v1 = q.v1 = vert;
			uvNew[vert] = q.uv1;
			normalsNew [vert] = q.normal;
			colorsNew [vert] = q.col1;
			vert ++;
			
			//1
			vertsNew[vert] = q.p2;
			tri.Add(vert);
			q.v2 = vert;
			uvNew[vert] = q.uv2;
			normalsNew [vert] = q.normal;
			colorsNew [vert] = q.col2;
			vert ++;
			
			//2
			vertsNew[vert] = q.p3;
			tri.Add(vert);
			int v3 = q.v3 = vert;
			uvNew[vert] = q.uv3;
			normalsNew [vert] = q.normal;
			colorsNew [vert] = q.col3;
			vert ++;
			
			//2
			tri.Add(v3);
			
			//3
			vertsNew[vert] = q.p4;
			tri.Add(vert);
			q.v4 = vert;
			uvNew[vert] = q.uv4;
			normalsNew [vert] = q.normal;
			colorsNew [vert] = q.col4;
			vert ++;
			
			//0
			tri.Add(v1);
		}
		
		menuSides.mesh.Clear();
		menuSides.mesh.vertices = vertsNew;
		menuSides.mesh.triangles = tri.ToArray();
		menuSides.mesh.uv = uvNew;
		menuSides.mesh.normals = normalsNew;
		menuSides.mesh.colors32 = colorsNew;

		calculateMeshTangents(menuSides.mesh);
		meshReady = true;
	}

	

	/// <summary>
	/// Same build as BuildSides, from sideQuadsSB into menuSidesSB. It overwrites the same scratch
	/// arrays.
	/// </summary>
	public void BuildSidesSB()
	{
		Quad q = null;
		
		int vert = 0;
		
		int vertexCount = sideQuadsSB.Count * 4;
		
		vertsNew = new Vector3[vertexCount];
		uvNew = new Vector2[vertexCount];
		normalsNew = new Vector3 [vertexCount];
		Color32[] colorsNew = new Color32[vertexCount];
		
		tri = new List<int>();
		
		for(int i = 0; i < sideQuadsSB.Count; i ++)
		{
			q = sideQuadsSB[i];
			
			//0
			vertsNew[vert] = q.p1;
			tri.Add(vert);
			int v1 = q.v1 = vert;
			uvNew[vert] = q.uv1;
			normalsNew[vert] = q.normal;
			colorsNew[vert] = q.col1;
			vert ++;
			
			//1
			vertsNew[vert] = q.p2;
			tri.Add(vert);
			q.v2 = vert;
			uvNew[vert] = q.uv2;
			normalsNew [vert] = q.normal;
			colorsNew [vert] = q.col2;
			vert ++;
			
			//2
			vertsNew[vert] = q.p3;
			tri.Add(vert);
			int v3 = q.v3 = vert;
			uvNew[vert] = q.uv3;
			normalsNew [vert] = q.normal;
			colorsNew [vert] = q.col3;
			vert ++;
			
			//2
			tri.Add(v3);
			
			//3
			vertsNew[vert] = q.p4;
			tri.Add(vert);
			q.v4 = vert;
			uvNew[vert] = q.uv4;
			normalsNew [vert] = q.normal;
			colorsNew [vert] = q.col4;
			vert ++;
			
			//0
			tri.Add(v1);
		}
		
		menuSidesSB.mesh.Clear();
		menuSidesSB.mesh.vertices = vertsNew;
		menuSidesSB.mesh.triangles = tri.ToArray();
		menuSidesSB.mesh.uv = uvNew;
		menuSidesSB.mesh.normals = normalsNew;
		menuSidesSB.mesh.colors32 = colorsNew;

		calculateMeshTangents(menuSidesSB.mesh);
		meshReady = true;
	}

	/// <summary>
	/// Scratch buffers shared by both side builds and calculateMeshTangents. They hold only the
	/// latest build.
	/// </summary>
	private Vector3[] vertsNew;
	private Vector3[] normalsNew;
	private Vector2[] uvNew;
	private List<int> tri = new List<int>();

	/// <summary>
	/// Computes tangents from the last build's triangle and vertex buffers, not from the mesh, and
	/// only writes the result to the mesh. For each triangle it uses the edges and UV differences
	/// to find the directions of increasing U (sdir) and V (tdir). These are added to all three
	/// corners. Each vertex's summed U direction is then made orthogonal to its normal. The w
	/// component is -1 when cross(normal, tangent) points away from the summed V direction, and 1
	/// otherwise.
	/// </summary>
	private void calculateMeshTangents (Mesh mesh) {
		//speed up math by copying the mesh arrays
		int[] triangles = tri.ToArray();

		//variable definitions
		int triangleCount = triangles.Length;
		int vertexCount = vertsNew.Length;
		
		Vector3[] tan1 = new Vector3[vertexCount];
		Vector3[] tan2 = new Vector3[vertexCount];
		
		Vector4[] tangents = new Vector4[vertexCount];

		for (long a = 0; a < triangleCount; a += 3) {
			long i1 = triangles[a+0];
			long i2 = triangles[a+1];
			long i3 = triangles[a+2];
			
			Vector3 v1 = vertsNew[i1];
			Vector3 v2 = vertsNew[i2];
			Vector3 v3 = vertsNew[i3];
			
			Vector2 w1 = uvNew[i1];
			Vector2 w2 = uvNew[i2];
			Vector2 w3 = uvNew[i3];
			
			float x1 = v2.x - v1.x;
			float x2 = v3.x - v1.x;
			float y1 = v2.y - v1.y;
			float y2 = v3.y - v1.y;
			float z1 = v2.z - v1.z;
			float z2 = v3.z - v1.z;
			
			float s1 = w2.x - w1.x;
			float s2 = w3.x - w1.x;
			float t1 = w2.y - w1.y;
			float t2 = w3.y - w1.y;
			
			// One over the determinant of the triangle's 2x2 UV edge matrix. It scales both
			// directions from UV space into model space.
			float r = 1.0f / (s1 * t2 - s2 * t1);
			
			Vector3 sdir = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
			Vector3 tdir = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);
			
			tan1[i1] += sdir;
			tan1[i2] += sdir;
			tan1[i3] += sdir;
			
			tan2[i1] += tdir;
			tan2[i2] += tdir;
			tan2[i3] += tdir;
		}
		
		for (long a = 0; a < vertexCount; a++) {
			Vector3 n = normalsNew[a];
			Vector3 t = tan1[a];
			Vector3.OrthoNormalize(ref n, ref t);
			
			tangents[a].x = t.x;
			tangents[a].y = t.y;
			tangents[a].z = t.z;
			
			tangents[a].w = (Vector3.Dot(Vector3.Cross(n, t), tan2[a]) < 0.0f) ? -1.0f : 1.0f;
		}
		
		mesh.tangents = tangents;
	}

	/// <summary>
	/// Uses the integer value of the item type as an index. A missing or null entry falls back to
	/// the default controller. For example, with three overrides, type 3 gets the default.
	/// </summary>
	public RuntimeAnimatorController GetControllerForItemType(ItemType it)
	{
		int typeIndex = (int)it;

		if(overrideControllers.Length > typeIndex && overrideControllers[typeIndex] != null)
			return overrideControllers[typeIndex];

		return defaultController;
	}
}
