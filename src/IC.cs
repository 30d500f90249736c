/*
 * Wraps XInput gamepads and Unity keyboard input in one singleton that other code queries by
 * action, button, stick or navigation direction. Each frame, Update polls pads 1 to 4 into states,
 * and LateUpdate copies them into lastFrameStates, so the press and release queries compare this
 * frame with the previous one. A pad becomes the master when GetMasterControllerNumber sees it
 * press A or Start, and the parameterless queries then forward to masterID. Most gamepad queries
 * return false, zero or None while the slot has no profile or BlockInput is true. Menu and tile
 * navigation add per-slot repeat timers whose delay shrinks while a direction is held.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;

public class IC : MonoBehaviour
{
	/// <summary>
	/// Singleton reference, set in Awake and OnEnable and cleared in OnDisable, so it can be null
	/// while the component is disabled.
	/// </summary>
	public static IC inst;

	private bool isMac;

	private bool isMacSony;

	public bool debug;

	/// <summary>
	/// Template profiles keyed by pad type, filled once by LoadControllerProfiles; several keys map
	/// to null. SetPlatformForController builds slot profiles from the XBox360_WIN or DS4_WIN
	/// entry.
	/// </summary>
	private Dictionary<GamePadTypes, ControllerProfile> controllerProfiles = new Dictionary<GamePadTypes, ControllerProfile>();

	/// <summary>
	/// Start and A button indices for the pad name last given to one of the mapping methods; each
	/// of those methods rebuilds or replaces this dictionary.
	/// </summary>
	public Dictionary<GamePadInput, int> InputTags = new Dictionary<GamePadInput, int>();

	/// <summary>
	/// Maps each action to a Unity KeyCode value; a negative value counts as unbound in GetKey,
	/// GetKeyDown, GetKeyUp and GetKeyCodeString.
	/// </summary>
	public Dictionary<KBAction, int> KB_Input = new Dictionary<KBAction, int>();

	/// <summary>
	/// Upper-case labels for the same actions, refilled alongside KB_Input by LoadKBDefaultActions.
	/// </summary>
	public Dictionary<KBAction, string> KB_InputDescriptions = new Dictionary<KBAction, string>();

	/// <summary>
	/// Slot, 1 to 4, of the pad that drives the parameterless queries. -1 means none has been
	/// chosen, and those queries then return false, zero, None or an empty string.
	/// </summary>
	public int masterID = -1;

	/// <summary>
	/// Slots that CheckController may still claim. Index 0 starts false, so slot 0 is never
	/// claimed, and GetMasterControllerNumber clears the winner's entry.
	/// </summary>
	public bool[] availableIDs = new bool[] { false, true, true, true, true };

	/// <summary>
	/// Active profile per slot, indexed like states; a null entry makes the gamepad queries for
	/// that slot return their empty value.
	/// </summary>
	public ControllerProfile[] controllers = new ControllerProfile[5];

	/// <summary>
	/// Filled in Awake with one value per slot, each 20 above the one before.
	/// </summary>
	public int[] joystickKeyCodeStart = new int[5];

	/// <summary>
	/// Per-slot RealTime.time before which GetNavigation and CheckDPADInput report nothing; both
	/// methods read and write it, so a hit in one also delays the other.
	/// </summary>
	private float[] nextNavigation = new float[5];

	/// <summary>
	/// Per-slot RealTime.time before which GetTileNavigation reports nothing.
	/// </summary>
	private float[] nextTileNavigation = new float[5];

	/// <summary>
	/// Current tile-navigation repeat delay, shared by all slots; it shrinks while a direction is
	/// held, returns to 0.2 on release, and GetTileNavigationTurbo reads it.
	/// </summary>
	private float nextTileNavigationInc = 0.2f;

	private bool[] firstRightTrigger = new bool[] { true, true, true, true, true };

	private int nextFrameNavigation;

	private bool[] firstLeftTrigger = new bool[] { true, true, true, true, true };

	private float analogueSteering;

	private float analogueAcceleration;

	public float analogueLerpSpeed = 1f;

	/// <summary>
	/// While true, GetKey, GetKeyDown and GetKeyUp return false for every action.
	/// </summary>
	public bool currentlyRebinding;

	/// <summary>
	/// Set by Awake to whether the first XInput poll succeeded.
	/// </summary>
	public bool loaded;

	private bool blockInput;

	/// <summary>
	/// Scratch values reused by Update's polling loop.
	/// </summary>
	private PlayerIndex cachedIndex;

	private bool updateLast;

	/// <summary>
	/// True while a VibrateNow coroutine runs, or after SetVibration with a non-zero force;
	/// VibrateController starts nothing while it is set.
	/// </summary>
	private bool vibrating;

	/// <summary>
	/// Per-slot time up to and including which GetInputDown and GetInputUp return false;
	/// ConsumeClick sets it.
	/// </summary>
	private float[] nextConsumeTime = new float[5];

	/// <summary>
	/// Current poll per slot, written by Update for slots 1 to 4; slot 0 is never written and keeps
	/// its default value.
	/// </summary>
	private GamePadState[] states = new GamePadState[5];

	/// <summary>
	/// Previous frame's poll, copied from states in LateUpdate and compared against by the down and
	/// up queries.
	/// </summary>
	private GamePadState[] lastFrameStates = new GamePadState[5];

	private GamePadState cachedState = default(GamePadState);

	/// <summary>
	/// Per-name copies of the mappings built by MacButtonMappings, so each pad name is mapped only
	/// once.
	/// </summary>
	private Dictionary<string, Dictionary<GamePadInput, int>> cachedStartInput = new Dictionary<string, Dictionary<GamePadInput, int>>();

	private Dictionary<int, string> cachedControllers = new Dictionary<int, string>();

	/// <summary>
	/// Reset to empty by GetInputStart before it calls WinButtonMappings.
	/// </summary>
	private string joystickName = string.Empty;

	/// <summary>
	/// Repeat delay for GetNavigation, shared by all slots. It starts at 0.2, shrinks toward 0.05
	/// while a direction repeats, and returns to 0.2 once no direction is held.
	/// </summary>
	private float nextNavTick = 0.2f;

	/// <summary>
	/// Reads true while the Steam overlay is active or the flag is set, so setting it to false does
	/// not unblock input while the overlay is open.
	/// </summary>
	public bool BlockInput
	{
		get
		{
			return SteamManager.overlayActive || blockInput;
		}
		set
		{
			blockInput = value;
		}
	}

	private void Awake()
	{
		// Assigned before the Steam check, so inst exists even if the component then disables
		// itself.
		inst = this;
		UnityEngine.Object.DontDestroyOnLoad(this);
		joystickKeyCodeStart = new int[5];
		joystickKeyCodeStart[0] = 330;
		joystickKeyCodeStart[1] = 350;
		joystickKeyCodeStart[2] = 370;
		joystickKeyCodeStart[3] = 390;
		joystickKeyCodeStart[4] = 410;
		// Without Steam the component disables itself before loading profiles or key bindings, and
		// loaded stays false.
		if (!SteamManager.Initialized)
		{
			base.enabled = false;
			return;
		}
		LoadControllerProfiles();
		LoadKBDefaultActions();
		// The first GamePad.GetState call probes for the XInput native library. If it throws, the
		// game shows a message, hides the loading icon and sets GM.isQuitting, which also stops
		// Update from polling.
		try
		{
			GamePadState state = GamePad.GetState(PlayerIndex.One);
			loaded = true;
			UnityEngine.Debug.Log("XInput dll found");
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.LogError(string.Format("XInput initialisation failed! Error: {0}", ex.Message));
			GM.inst.ShowMessage("MISSING SOME DIRECTX FILES, PLEASE FORCE REINSTALL DIRECTX!", 0, 0f, false);
			GM.inst.ShowLoadingIcon(false);
			loaded = false;
			GM.isQuitting = true;
		}
		// Clears Unity's input axes so nothing pressed during startup reads as held afterwards.
		Input.ResetInputAxes();
	}

	public void OnEnable()
	{
		inst = this;
	}

	public void OnDisable()
	{
		inst = null;
	}

	public void OnApplicationPause(bool paused)
	{
		// On resume, Unity's axes are reset so keys held across the pause do not read as still
		// held.
		if (!paused)
		{
			Input.ResetInputAxes();
		}
	}

	private void Update()
	{
		// Once quitting, polling stops and states keep their last values.
		if (GM.isQuitting)
		{
			return;
		}
		// Slot i reads XInput player i-1, so slots 1 to 4 match players One to Four.
		for (int i = 1; i < 5; i++)
		{
			cachedIndex = (PlayerIndex)(i - 1);
			cachedState = GamePad.GetState(cachedIndex);
			states[i] = cachedState;
		}
	}

	private void LateUpdate()
	{
		// LateUpdate runs after every Update of the frame, so during the next frame
		// lastFrameStates still holds this frame's poll and a change can be seen. Copying earlier
		// in the frame would make both arrays equal and hide every press and release.
		for (int i = 0; i < lastFrameStates.Length; i++)
		{
			lastFrameStates[i] = states[i];
		}
	}

	public void LoadKBDefaultActions()
	{
		// Clearing first lets this run again to restore defaults, because Dictionary.Add throws
		// when a key is already present.
		KB_Input.Clear();
		KB_InputDescriptions.Clear();
		KB_Input.Add(KBAction.Interact, 102);
		KB_InputDescriptions.Add(KBAction.Interact, "INTERACT");
		// Sprint's 304 displays as "L SHFT" through GetKeyCodeString, and Dodge's 306 displays as
		// "L CTRL".
		KB_Input.Add(KBAction.Sprint, 304);
		KB_InputDescriptions.Add(KBAction.Sprint, "SPRINT");
		KB_Input.Add(KBAction.AttackLight, 13);
		KB_InputDescriptions.Add(KBAction.AttackLight, "PRIMARY ATTACK");
		KB_Input.Add(KBAction.AttackHeavy, 303);
		KB_InputDescriptions.Add(KBAction.AttackHeavy, "SECONDARY ATTACK");
		KB_Input.Add(KBAction.AttackMagic, 120);
		KB_InputDescriptions.Add(KBAction.AttackMagic, "MAGIC ATTACK");
		KB_Input.Add(KBAction.MoveLeft, 97);
		KB_InputDescriptions.Add(KBAction.MoveLeft, "MOVE LEFT");
		KB_Input.Add(KBAction.MoveRight, 100);
		KB_InputDescriptions.Add(KBAction.MoveRight, "MOVE RIGHT");
		KB_Input.Add(KBAction.MoveUp, 119);
		KB_InputDescriptions.Add(KBAction.MoveUp, "MOVE FORWARD");
		KB_Input.Add(KBAction.MoveDown, 115);
		KB_InputDescriptions.Add(KBAction.MoveDown, "MOVE BACKWARDS");
		KB_Input.Add(KBAction.TurnLeft, 113);
		KB_InputDescriptions.Add(KBAction.TurnLeft, "ROTATE CAMERA LEFT");
		KB_Input.Add(KBAction.TurnRight, 101);
		KB_InputDescriptions.Add(KBAction.TurnRight, "ROTATE CAMERA RIGHT");
		KB_Input.Add(KBAction.DrinkHealth, 39);
		KB_InputDescriptions.Add(KBAction.DrinkHealth, "DRINK HEALTH VIAL");
		KB_Input.Add(KBAction.DrinkMana, 47);
		KB_InputDescriptions.Add(KBAction.DrinkMana, "DRINK POTION VIAL");
		KB_Input.Add(KBAction.NavLeft, 91);
		KB_InputDescriptions.Add(KBAction.NavLeft, "ITEM SELECT LEFT");
		KB_Input.Add(KBAction.NavRight, 93);
		KB_InputDescriptions.Add(KBAction.NavRight, "ITEM SELECT RIGHT");
		KB_Input.Add(KBAction.Inventory, 9);
		KB_InputDescriptions.Add(KBAction.Inventory, "TOGGLE INVENTORY");
		KB_Input.Add(KBAction.Block, 32);
		KB_InputDescriptions.Add(KBAction.Block, "BLOCK");
		KB_Input.Add(KBAction.Pause, 27);
		KB_InputDescriptions.Add(KBAction.Pause, "PAUSE GAME");
		KB_Input.Add(KBAction.OpenChat, 116);
		KB_InputDescriptions.Add(KBAction.OpenChat, "OPEN CHAT");
		KB_Input.Add(KBAction.Dodge, 306);
		KB_InputDescriptions.Add(KBAction.Dodge, "DODGE");
		KB_Input.Add(KBAction.SnapCamera, 99);
		KB_InputDescriptions.Add(KBAction.SnapCamera, "SNAP CAMERA");
		KB_Input.Add(KBAction.SpecialAttack1, 49);
		KB_InputDescriptions.Add(KBAction.SpecialAttack1, "SPECIAL ATTACK 1");
		KB_Input.Add(KBAction.SpecialAttack2, 50);
		KB_InputDescriptions.Add(KBAction.SpecialAttack2, "SPECIAL ATTACK 2");
		KB_Input.Add(KBAction.SpecialAttack3, 51);
		KB_InputDescriptions.Add(KBAction.SpecialAttack3, "SPECIAL ATTACK 3");
		KB_Input.Add(KBAction.SpecialAttack4, 52);
		KB_InputDescriptions.Add(KBAction.SpecialAttack4, "SPECIAL ATTACK 4");
		KB_Input.Add(KBAction.AutoEquipPrimary, 103);
		KB_InputDescriptions.Add(KBAction.AutoEquipPrimary, "AUTO-EQUIP PRI");
		KB_Input.Add(KBAction.HotSwapWeapon, 96);
		KB_InputDescriptions.Add(KBAction.HotSwapWeapon, "SWAP PRI/ALT");
		KB_Input.Add(KBAction.OnlineOptions, 111);
		KB_InputDescriptions.Add(KBAction.OnlineOptions, "ONLINE MENU");
	}

	public string GetKeyCodeString(KBAction action)
	{
		// The action must have an entry in KB_Input, or the indexer throws.
		return GetKeyCodeString(KB_Input[action]);
	}

	public string GetKeyCodeString(int k)
	{
		// Negative codes mean unbound and display as ERROR.
		if (k < 0)
		{
			return "ERROR";
		}
		// Modifier, punctuation and digit keys get short fixed labels, and every other value falls
		// back to the KeyCode name in upper case. For example, 304 gives "L SHFT" and 49 gives
		// "1".
		switch (k)
		{
		case 306:
			return "L CTRL";
		case 305:
			return "R CTRL";
		case 304:
			return "L SHFT";
		case 303:
			return "R SHFT";
		case 308:
			return "L ALT";
		case 307:
			return "R ALT";
		case 310:
			return "L CMD";
		case 309:
			return "R CMD";
		case 27:
			return "ESC";
		case 91:
			return "[";
		case 93:
			return "]";
		case 47:
			return "/";
		case 39:
			return "'";
		case 96:
			return "TILDE";
		case 48:
			return "0";
		case 49:
			return "1";
		case 50:
			return "2";
		case 51:
			return "3";
		case 52:
			return "4";
		case 53:
			return "5";
		case 54:
			return "6";
		case 55:
			return "7";
		case 56:
			return "8";
		case 57:
			return "9";
		default:
			// A value with no KeyCode name prints as its number, because Enum.ToString does that
			// for undefined values.
			return ((KeyCode)k).ToString().ToUpper();
		}
	}

	/// <summary>
	/// Returns false while rebinding, when the action has no entry, or when its code is negative;
	/// otherwise it is Unity's pressed-this-frame test for that KeyCode. BlockInput is not
	/// consulted.
	/// </summary>
	public bool GetKeyDown(KBAction action)
	{
		if (currentlyRebinding)
		{
			return false;
		}
		if (!KB_Input.ContainsKey(action))
		{
			return false;
		}
		int keyCode = KB_Input[action];
		if (keyCode < 0)
		{
			return false;
		}
		return Input.GetKeyDown((KeyCode)keyCode);
	}

	/// <summary>
	/// Same guards as GetKeyDown, then Unity's released-this-frame test.
	/// </summary>
	public bool GetKeyUp(KBAction action)
	{
		if (currentlyRebinding)
		{
			return false;
		}
		if (!KB_Input.ContainsKey(action))
		{
			return false;
		}
		int keyCode = KB_Input[action];
		if (keyCode < 0)
		{
			return false;
		}
		return Input.GetKeyUp((KeyCode)keyCode);
	}

	/// <summary>
	/// Same guards as GetKeyDown, then Unity's held test, which is true on every frame the key is
	/// down.
	/// </summary>
	public bool GetKey(KBAction action)
	{
		if (currentlyRebinding)
		{
			return false;
		}
		if (!KB_Input.ContainsKey(action))
		{
			return false;
		}
		int keyCode = KB_Input[action];
		if (keyCode < 0)
		{
			return false;
		}
		return Input.GetKey((KeyCode)keyCode);
	}

	/// <summary>
	/// The first time a name is seen, InputTags is filled by whether the name contains SONY in any
	/// case and, if so, a "3", and a copy is stored under that name. Later calls point InputTags at
	/// the stored dictionary. For example, a name with "Sony" and "3" gets Start 3 and A 14.
	/// </summary>
	private void MacButtonMappings(int j, string name)
	{
		if (!cachedStartInput.ContainsKey(name))
		{
			InputTags.Clear();
			if (name.ToUpper().Contains("SONY"))
			{
				if (name.Contains("3"))
				{
					InputTags.Add(GamePadInput.START, 3);
					InputTags.Add(GamePadInput.A, 14);
				}
				else
				{
					InputTags.Add(GamePadInput.START, 9);
					InputTags.Add(GamePadInput.A, 1);
				}
			}
			else
			{
				InputTags.Add(GamePadInput.START, 9);
				InputTags.Add(GamePadInput.A, 16);
			}
			cachedStartInput.Add(name, new Dictionary<GamePadInput, int>(InputTags));
		}
		else
		{
			InputTags = cachedStartInput[name];
		}
	}

	/// <summary>
	/// Rebuilds InputTags from a pad name, ignoring case. Names containing SONY leave it empty,
	/// names containing WIRELESS get Start 9 and A 1, and all others get Start 7 and A 0.
	/// </summary>
	private void WinButtonMappings(int j, string name)
	{
		InputTags.Clear();
		if (name.ToUpper().Contains("SONY"))
		{
			return;
		}
		if (name.ToUpper().Contains("WIRELESS"))
		{
			InputTags.Add(GamePadInput.START, 9);
			InputTags.Add(GamePadInput.A, 1);
			return;
		}
		InputTags.Add(GamePadInput.START, 7);
		InputTags.Add(GamePadInput.A, 0);
	}

	/// <summary>
	/// Fixed Start and A indices, whatever the name.
	/// </summary>
	private void PS4ButtonMappings(int j, string name)
	{
		InputTags.Clear();
		InputTags.Add(GamePadInput.START, 7);
		InputTags.Add(GamePadInput.A, 0);
	}

	/// <summary>
	/// Fixed Start and A indices, whatever the name.
	/// </summary>
	private void LinuxButtonMappings(int j, string name)
	{
		InputTags.Clear();
		InputTags.Add(GamePadInput.START, 7);
		InputTags.Add(GamePadInput.A, 0);
	}

	/// <summary>
	/// Checks slots 1 to 4 in order, and the first still-available slot whose pad presses A or
	/// Start becomes masterID and is marked taken. If pad 2 presses A while pad 1 is idle, masterID
	/// becomes 2. Nothing changes when no pad presses.
	/// </summary>
	public void GetMasterControllerNumber()
	{
		if (BlockInput)
		{
			return;
		}
		// Setting i to 100 ends the loop after the first claim, so at most one slot is claimed per
		// call.
		for (int i = 1; i < 5; i++)
		{
			if (CheckController(i))
			{
				masterID = i;
				availableIDs[i] = false;
				i = 100;
			}
		}
	}

	public int GetControllerBrand(int joystick)
	{
		// Only slots 1 to 4 that have a profile report a brand; any other slot gives -1.
		if (joystick > 0 && joystick < 5 && controllers[joystick] != null)
		{
			int brand = controllers[joystick].brand;
			return brand;
		}
		return -1;
	}

	/// <summary>
	/// Reads the raw poll without needing a profile or tags, which lets CheckController detect a
	/// press before SetPlatformForController creates one. Any tag other than START tests the A
	/// button, and ConsumeClick has no effect here. joystick must be 0 to 4.
	/// </summary>
	public bool GetInputStart(int joystick, GamePadInput tag)
	{
		if (BlockInput)
		{
			return false;
		}
		bool result = false;
		joystickName = string.Empty;
		WinButtonMappings(joystick - 1, joystickName);
		if (tag == GamePadInput.START)
		{
			result = states[joystick].Buttons.Start == ButtonState.Pressed;
		}
		else
		{
			result = states[joystick].Buttons.A == ButtonState.Pressed;
		}
		return result;
	}

	/// <summary>
	/// Applies ConsumeClick to the master slot, only when one is chosen and has a profile.
	/// </summary>
	public void ConsumeClick()
	{
		if (masterID < 0)
		{
			return;
		}
		if (controllers[masterID] == null)
		{
			return;
		}
		ConsumeClick(masterID);
	}

	public void ConsumeClick(int joystick)
	{
		if (joystick < 0)
		{
			return;
		}
		if (controllers[joystick] == null)
		{
			return;
		}
		// If this is called at RealTime.time 5.00, GetInputDown and GetInputUp for this slot
		// return false until time passes 5.02. GetInput and the axis queries are not affected.
		nextConsumeTime[joystick] = RealTime.time + 0.02f;
	}

	/// <summary>
	/// Forwards to the master slot, and returns false while there is none.
	/// </summary>
	public bool GetInput(GamePadInput tag)
	{
		if (masterID < 0)
		{
			return false;
		}
		if (controllers[masterID] == null)
		{
			return false;
		}
		return GetInput(masterID, tag);
	}

	/// <summary>
	/// Held test: true on every frame the button is down. The slot needs a profile with non-null
	/// tags, and any tag without a case below yields false.
	/// </summary>
	public bool GetInput(int joystick, GamePadInput tag)
	{
		if (BlockInput)
		{
			return false;
		}
		if (joystick < 0)
		{
			return false;
		}
		if (controllers[joystick] == null)
		{
			return false;
		}
		if (controllers[joystick].tags == null)
		{
			return false;
		}
		bool result = false;
		switch (tag)
		{
		case GamePadInput.A:
			result = states[joystick].Buttons.A == ButtonState.Pressed;
			break;
		case GamePadInput.B:
			result = states[joystick].Buttons.B == ButtonState.Pressed;
			break;
		case GamePadInput.X:
			result = states[joystick].Buttons.X == ButtonState.Pressed;
			break;
		case GamePadInput.Y:
			result = states[joystick].Buttons.Y == ButtonState.Pressed;
			break;
		case GamePadInput.LB:
			result = states[joystick].Buttons.LeftShoulder == ButtonState.Pressed;
			break;
		case GamePadInput.RB:
			result = states[joystick].Buttons.RightShoulder == ButtonState.Pressed;
			break;
		case GamePadInput.DPAD_U:
			result = states[joystick].DPad.Up == ButtonState.Pressed;
			break;
		case GamePadInput.DPAD_D:
			result = states[joystick].DPad.Down == ButtonState.Pressed;
			break;
		case GamePadInput.DPAD_L:
			result = states[joystick].DPad.Left == ButtonState.Pressed;
			break;
		case GamePadInput.DPAD_R:
			result = states[joystick].DPad.Right == ButtonState.Pressed;
			break;
		case GamePadInput.START:
			result = states[joystick].Buttons.Start == ButtonState.Pressed;
			break;
		case GamePadInput.BACK:
			result = states[joystick].Buttons.Back == ButtonState.Pressed;
			break;
		case GamePadInput.LEFTSTICK:
			result = states[joystick].Buttons.LeftStick == ButtonState.Pressed;
			break;
		case GamePadInput.RIGHTSTICK:
			result = states[joystick].Buttons.RightStick == ButtonState.Pressed;
			break;
		}
		return result;
	}

	/// <summary>
	/// Forwards to the master slot, and also returns false while ConsumeClick's window is open.
	/// </summary>
	public bool GetInputDown(GamePadInput tag)
	{
		if (masterID < 0)
		{
			return false;
		}
		if (controllers[masterID] == null)
		{
			return false;
		}
		if (nextConsumeTime[masterID] >= RealTime.time)
		{
			return false;
		}
		return GetInputDown(masterID, tag);
	}

	/// <summary>
	/// True only on the frame a button goes from released to pressed. If A was released in
	/// lastFrameStates and is pressed in states, the result is true; if it is held in both, the
	/// result is false.
	/// </summary>
	public bool GetInputDown(int joystick, GamePadInput tag)
	{
		if (BlockInput)
		{
			return false;
		}
		if (joystick < 0)
		{
			return false;
		}
		if (controllers[joystick] == null)
		{
			return false;
		}
		if (controllers[joystick].tags == null)
		{
			return false;
		}
		if (nextConsumeTime[joystick] >= RealTime.time)
		{
			return false;
		}
		bool result = false;
		switch (tag)
		{
		case GamePadInput.A:
			result = lastFrameStates[joystick].Buttons.A == ButtonState.Released && states[joystick].Buttons.A == ButtonState.Pressed;
			break;
		case GamePadInput.B:
			result = lastFrameStates[joystick].Buttons.B == ButtonState.Released && states[joystick].Buttons.B == ButtonState.Pressed;
			break;
		case GamePadInput.X:
			result = lastFrameStates[joystick].Buttons.X == ButtonState.Released && states[joystick].Buttons.X == ButtonState.Pressed;
			break;
		case GamePadInput.Y:
			result = lastFrameStates[joystick].Buttons.Y == ButtonState.Released && states[joystick].Buttons.Y == ButtonState.Pressed;
			break;
		case GamePadInput.LB:
			result = lastFrameStates[joystick].Buttons.LeftShoulder == ButtonState.Released && states[joystick].Buttons.LeftShoulder == ButtonState.Pressed;
			break;
		case GamePadInput.RB:
			result = lastFrameStates[joystick].Buttons.RightShoulder == ButtonState.Released && states[joystick].Buttons.RightShoulder == ButtonState.Pressed;
			break;
		case GamePadInput.DPAD_U:
			result = lastFrameStates[joystick].DPad.Up == ButtonState.Released && states[joystick].DPad.Up == ButtonState.Pressed;
			break;
		case GamePadInput.DPAD_D:
			result = lastFrameStates[joystick].DPad.Down == ButtonState.Released && states[joystick].DPad.Down == ButtonState.Pressed;
			break;
		case GamePadInput.DPAD_L:
			result = lastFrameStates[joystick].DPad.Left == ButtonState.Released && states[joystick].DPad.Left == ButtonState.Pressed;
			break;
		case GamePadInput.DPAD_R:
			result = lastFrameStates[joystick].DPad.Right == ButtonState.Released && states[joystick].DPad.Right == ButtonState.Pressed;
			break;
		case GamePadInput.START:
			result = lastFrameStates[joystick].Buttons.Start == ButtonState.Released && states[joystick].Buttons.Start == ButtonState.Pressed;
			break;
		case GamePadInput.BACK:
			result = lastFrameStates[joystick].Buttons.Back == ButtonState.Released && states[joystick].Buttons.Back == ButtonState.Pressed;
			break;
		case GamePadInput.LEFTSTICK:
			result = lastFrameStates[joystick].Buttons.LeftStick == ButtonState.Released && states[joystick].Buttons.LeftStick == ButtonState.Pressed;
			break;
		case GamePadInput.RIGHTSTICK:
			result = lastFrameStates[joystick].Buttons.RightStick == ButtonState.Released && states[joystick].Buttons.RightStick == ButtonState.Pressed;
			break;
		}
		return result;
	}

	/// <summary>
	/// Forwards to the master slot, and also returns false while ConsumeClick's window is open.
	/// </summary>
	public bool GetInputUp(GamePadInput tag)
	{
		if (masterID < 0)
		{
			return false;
		}
		if (controllers[masterID] == null)
		{
			return false;
		}
		if (nextConsumeTime[masterID] >= RealTime.time)
		{
			return false;
		}
		return GetInputUp(masterID, tag);
	}

	/// <summary>
	/// Mirror of GetInputDown: true only on the frame a button goes from pressed to released.
	/// </summary>
	public bool GetInputUp(int joystick, GamePadInput tag)
	{
		if (BlockInput)
		{
			return false;
		}
		if (joystick < 0)
		{
			return false;
		}
		if (controllers[joystick] == null)
		{
			return false;
		}
		if (controllers[joystick].tags == null)
		{
			return false;
		}
		if (nextConsumeTime[joystick] >= RealTime.time)
		{
			return false;
		}
		bool result = false;
		switch (tag)
		{
		case GamePadInput.A:
			result = lastFrameStates[joystick].Buttons.A == ButtonState.Pressed && states[joystick].Buttons.A == ButtonState.Released;
			break;
		case GamePadInput.B:
			result = lastFrameStates[joystick].Buttons.B == ButtonState.Pressed && states[joystick].Buttons.B == ButtonState.Released;
			break;
		case GamePadInput.X:
			result = lastFrameStates[joystick].Buttons.X == ButtonState.Pressed && states[joystick].Buttons.X == ButtonState.Released;
			break;
		case GamePadInput.Y:
			result = lastFrameStates[joystick].Buttons.Y == ButtonState.Pressed && states[joystick].Buttons.Y == ButtonState.Released;
			break;
		case GamePadInput.LB:
			result = lastFrameStates[joystick].Buttons.LeftShoulder == ButtonState.Pressed && states[joystick].Buttons.LeftShoulder == ButtonState.Released;
			break;
		case GamePadInput.RB:
			result = lastFrameStates[joystick].Buttons.RightShoulder == ButtonState.Pressed && states[joystick].Buttons.RightShoulder == ButtonState.Released;
			break;
		case GamePadInput.DPAD_U:
			result = lastFrameStates[joystick].DPad.Up == ButtonState.Pressed && states[joystick].DPad.Up == ButtonState.Released;
			break;
		case GamePadInput.DPAD_D:
			result = lastFrameStates[joystick].DPad.Down == ButtonState.Pressed && states[joystick].DPad.Down == ButtonState.Released;
			break;
		case GamePadInput.DPAD_L:
			result = lastFrameStates[joystick].DPad.Left == ButtonState.Pressed && states[joystick].DPad.Left == ButtonState.Released;
			break;
		case GamePadInput.DPAD_R:
			result = lastFrameStates[joystick].DPad.Right == ButtonState.Pressed && states[joystick].DPad.Right == ButtonState.Released;
			break;
		case GamePadInput.START:
			result = lastFrameStates[joystick].Buttons.Start == ButtonState.Pressed && states[joystick].Buttons.Start == ButtonState.Released;
			break;
		case GamePadInput.BACK:
			result = lastFrameStates[joystick].Buttons.Back == ButtonState.Pressed && states[joystick].Buttons.Back == ButtonState.Released;
			break;
		case GamePadInput.LEFTSTICK:
			result = lastFrameStates[joystick].Buttons.LeftStick == ButtonState.Pressed && states[joystick].Buttons.LeftStick == ButtonState.Released;
			break;
		case GamePadInput.RIGHTSTICK:
			result = lastFrameStates[joystick].Buttons.RightStick == ButtonState.Pressed && states[joystick].Buttons.RightStick == ButtonState.Released;
			break;
		}
		return result;
	}

	/// <summary>
	/// A null user means the master user. Nothing happens when that user has vibration turned off
	/// or a vibration is already running, so overlapping requests are dropped, not queued.
	/// </summary>
	public void VibrateController(int index, float force, float duration, User u)
	{
		if (u == null)
		{
			u = UserManager.master;
		}
		if (!u.s.useVibration)
		{
			return;
		}
		if (!vibrating)
		{
			vibrating = true;
			StartCoroutine(VibrateNow(index, force, duration, u));
		}
	}

	private IEnumerator VibrateNow(int index, float force, float duration, User u)
	{
		float timer = duration;
		// Slots count from 1 and XInput players from 0, so slot 1 drives PlayerIndex.One.
		PlayerIndex testPlayerIndex = (PlayerIndex)(index - 1);
		// Force is applied again every frame while the pad is connected, and the timer runs down
		// by real frame time even while it is disconnected. A duration of 0.5 at 0.016 s per frame
		// runs 32 frames.
		while (timer > 0f)
		{
			if (GamePad.GetState(testPlayerIndex).IsConnected)
			{
				GamePad.SetVibration(testPlayerIndex, force, force);
			}
			timer -= RealTime.deltaTime;
			yield return null;
		}
		// The motors are stopped at the end; a zero or negative duration skips the loop and comes
		// straight here.
		if (GamePad.GetState(testPlayerIndex).IsConnected)
		{
			GamePad.SetVibration(testPlayerIndex, 0f, 0f);
		}
		vibrating = false;
	}

	/// <summary>
	/// Sets both motors at once, without the user setting or a duration. vibrating follows whether
	/// the force is non-zero, which blocks or frees VibrateController.
	/// </summary>
	private void SetVibration(int index, float force)
	{
		PlayerIndex playerIndex = (PlayerIndex)(index - 1);
		UnityEngine.Debug.Log("VIbrating");
		GamePad.SetVibration(playerIndex, force, force);
		vibrating = force != 0f;
	}

	/// <summary>
	/// D-pad press test with a 0.2 s gate per slot, shared with GetNavigation through
	/// nextNavigation. Tags other than the four d-pad directions give false.
	/// </summary>
	private bool CheckDPADInput(int joystick, GamePadInput tag)
	{
		if (joystick < 0)
		{
			return false;
		}
		bool dpadPressed = false;
		if (nextNavigation[joystick] < RealTime.time)
		{
			switch (tag)
			{
			case GamePadInput.DPAD_L:
				dpadPressed = GetAxisButton(joystick, Sticks.DPadLeft);
				break;
			case GamePadInput.DPAD_R:
				dpadPressed = GetAxisButton(joystick, Sticks.DPadRight);
				break;
			case GamePadInput.DPAD_U:
				dpadPressed = GetAxisButton(joystick, Sticks.DPadUp);
				break;
			case GamePadInput.DPAD_D:
				dpadPressed = GetAxisButton(joystick, Sticks.DPadDown);
				break;
			default:
				dpadPressed = false;
				break;
			}
		}
		// The gate is pushed forward only on a hit, so an unpressed d-pad can be tested again on
		// the next call.
		if (dpadPressed)
		{
			nextNavigation[joystick] = RealTime.time + 0.2f;
		}
		return dpadPressed;
	}

	/// <summary>
	/// Forwards to the master slot, and returns false while there is none.
	/// </summary>
	public bool GetAxisButton(Sticks stick)
	{
		if (masterID < 0)
		{
			return false;
		}
		if (controllers[masterID] == null)
		{
			return false;
		}
		return GetAxisButton(masterID, stick);
	}

	/// <summary>
	/// Only the four d-pad entries of Sticks are answered; any other value gives false.
	/// </summary>
	public bool GetAxisButton(int joystick, Sticks stick)
	{
		if (BlockInput)
		{
			return false;
		}
		if (joystick < 0 || controllers[joystick] == null)
		{
			return false;
		}
		bool result = false;
		switch (stick)
		{
		case Sticks.DPadLeft:
			result = states[joystick].DPad.Left == ButtonState.Pressed;
			break;
		case Sticks.DPadRight:
			result = states[joystick].DPad.Right == ButtonState.Pressed;
			break;
		case Sticks.DPadUp:
			result = states[joystick].DPad.Up == ButtonState.Pressed;
			break;
		case Sticks.DPadDown:
			result = states[joystick].DPad.Down == ButtonState.Pressed;
			break;
		}
		return result;
	}

	/// <summary>
	/// Forwards to the master slot, and returns 0 while there is none.
	/// </summary>
	public float GetAxisX(Sticks stick)
	{
		if (masterID < 0)
		{
			return 0f;
		}
		if (controllers[masterID] == null)
		{
			return 0f;
		}
		return GetAxisX(masterID, stick);
	}

	/// <summary>
	/// The right stick's X is negated and the left stick's is not, so pushing the right stick right
	/// gives a negative value. Other Sticks values give 0.
	/// </summary>
	public float GetAxisX(int joystick, Sticks stick)
	{
		if (BlockInput)
		{
			return 0f;
		}
		if (joystick < 0 || controllers[joystick] == null)
		{
			return 0f;
		}
		float result = 0f;
		switch (stick)
		{
		case Sticks.Left:
			result = states[joystick].ThumbSticks.Left.X;
			break;
		case Sticks.Right:
			result = 0f - states[joystick].ThumbSticks.Right.X;
			break;
		default:
			result = 0f;
			break;
		}
		return result;
	}

	/// <summary>
	/// Forwards to the master slot, and returns 0 while there is none.
	/// </summary>
	public float GetAxisY(Sticks stick)
	{
		if (masterID < 0)
		{
			return 0f;
		}
		if (controllers[masterID] == null)
		{
			return 0f;
		}
		return GetAxisY(masterID, stick);
	}

	/// <summary>
	/// Neither stick's Y is negated here, unlike the right stick in GetAxisX.
	/// </summary>
	public float GetAxisY(int joystick, Sticks stick)
	{
		if (BlockInput)
		{
			return 0f;
		}
		if (joystick < 0 || controllers[joystick] == null)
		{
			return 0f;
		}
		float result = 0f;
		switch (stick)
		{
		case Sticks.Left:
			result = states[joystick].ThumbSticks.Left.Y;
			break;
		case Sticks.Right:
			result = states[joystick].ThumbSticks.Right.Y;
			break;
		default:
			result = 0f;
			break;
		}
		return result;
	}

	/// <summary>
	/// Forwards to the master slot, and returns 0 while there is none.
	/// </summary>
	public float GetLeftTrigger()
	{
		if (masterID < 0)
		{
			return 0f;
		}
		if (controllers[masterID] == null)
		{
			return 0f;
		}
		return GetLeftTrigger(masterID);
	}

	/// <summary>
	/// Returns the left trigger's analogue value from the current poll, or 0 when blocked or the
	/// slot has no profile.
	/// </summary>
	public float GetLeftTrigger(int joystick)
	{
		if (BlockInput)
		{
			return 0f;
		}
		if (joystick < 0)
		{
			return 0f;
		}
		if (controllers[joystick] == null)
		{
			return 0f;
		}
		return states[joystick].Triggers.Left;
	}

	/// <summary>
	/// Forwards to the master slot, and returns 0 while there is none.
	/// </summary>
	public float GetRightTrigger()
	{
		if (masterID < 0)
		{
			return 0f;
		}
		if (controllers[masterID] == null)
		{
			return 0f;
		}
		return GetRightTrigger(masterID);
	}

	/// <summary>
	/// Returns the right trigger's analogue value from the current poll, or 0 when blocked or the
	/// slot has no profile.
	/// </summary>
	public float GetRightTrigger(int joystick)
	{
		if (BlockInput)
		{
			return 0f;
		}
		if (joystick < 0)
		{
			return 0f;
		}
		if (controllers[joystick] == null)
		{
			return 0f;
		}
		return states[joystick].Triggers.Right;
	}

	/// <summary>
	/// Forwards to the master slot, and returns None while there is none.
	/// </summary>
	public Navigation GetNavigation(bool dpadOnly = false)
	{
		if (masterID < 0)
		{
			return Navigation.None;
		}
		if (controllers[masterID] == null)
		{
			return Navigation.None;
		}
		return GetNavigation(masterID, dpadOnly);
	}

	/// <summary>
	/// Menu navigation with key-repeat behaviour. A direction is reported at most once per gate,
	/// and the gate shortens while the direction keeps repeating.
	/// </summary>
	public Navigation GetNavigation(int joystick, bool dpadOnly = false)
	{
		if (BlockInput)
		{
			return Navigation.None;
		}
		if (joystick < 0)
		{
			return Navigation.None;
		}
		if (controllers[joystick] == null)
		{
			return Navigation.None;
		}
		// Nothing is reported before real time has started advancing, or while this slot's gate is
		// still in the future.
		if (RealTime.time > 0f && nextNavigation[joystick] < RealTime.time)
		{
			// Directions are tried in the order left, right, up, down, so a diagonal stick reports
			// left or right. Unless dpadOnly is set, the left stick counts once it passes 0.75 in
			// either direction.
			if (GetInput(joystick, GamePadInput.DPAD_L) || (!dpadOnly && GetAxisX(joystick, Sticks.Left) < -0.75f))
			{
				// With a fixedDeltaTime of 0.02, holding left gives steps 0.2, 0.18, 0.16 and so
				// on apart, reaching the 0.05 floor after eight steps. nextNavTick is shared, so
				// one pad's held direction also speeds up another's.
				nextNavigation[joystick] = RealTime.time + nextNavTick;
				nextNavTick = Mathf.Clamp(nextNavTick - Time.fixedDeltaTime, 0.05f, 0.2f);
				return Navigation.Left;
			}
			if (GetInput(joystick, GamePadInput.DPAD_R) || (!dpadOnly && GetAxisX(joystick, Sticks.Left) > 0.75f))
			{
				nextNavigation[joystick] = RealTime.time + nextNavTick;
				nextNavTick = Mathf.Clamp(nextNavTick - Time.fixedDeltaTime, 0.05f, 0.2f);
				return Navigation.Right;
			}
			if (GetInput(joystick, GamePadInput.DPAD_U) || (!dpadOnly && GetAxisY(joystick, Sticks.Left) > 0.75f))
			{
				nextNavigation[joystick] = RealTime.time + nextNavTick;
				nextNavTick = Mathf.Clamp(nextNavTick - Time.fixedDeltaTime, 0.05f, 0.2f);
				return Navigation.Up;
			}
			if (GetInput(joystick, GamePadInput.DPAD_D) || (!dpadOnly && GetAxisY(joystick, Sticks.Left) < -0.75f))
			{
				nextNavigation[joystick] = RealTime.time + nextNavTick;
				nextNavTick = Mathf.Clamp(nextNavTick - Time.fixedDeltaTime, 0.05f, 0.2f);
				return Navigation.Down;
			}
			// With nothing held, the delay returns to 0.2 and the gate moves 0.1 s into the past,
			// so the next press is reported at once.
			nextNavigation[joystick] = RealTime.time - 0.1f;
			nextNavTick = 0.2f;
			return Navigation.None;
		}
		return Navigation.None;
	}

	/// <summary>
	/// Sets the tile repeat delay directly. The default of 0.2 matches the release value, and
	/// anything above 1 is clamped to 1 after the next step.
	/// </summary>
	public void ResetTileNavigationTime(float delta = 0.2f)
	{
		nextTileNavigationInc = delta;
	}

	public float GetTileNavigationTurbo()
	{
		// Gives 10 once the held delay has dropped below 0.15, and 2 otherwise.
		return (!(nextTileNavigationInc < 0.15f)) ? 2 : 10;
	}

	/// <summary>
	/// Forwards to the master slot, and returns None while there is none.
	/// </summary>
	public TileNavigation GetTileNavigation()
	{
		if (masterID < 0)
		{
			return TileNavigation.None;
		}
		if (controllers[masterID] == null)
		{
			return TileNavigation.None;
		}
		return GetTileNavigation(masterID);
	}

	/// <summary>
	/// Same repeat scheme as GetNavigation, but the stick threshold is 0.5 and d-pad-only mode is
	/// not offered. The delay shrinks by real frame time and is clamped between 0.05 and 1.
	/// </summary>
	public TileNavigation GetTileNavigation(int joystick)
	{
		if (BlockInput)
		{
			return TileNavigation.None;
		}
		if (joystick < 0)
		{
			return TileNavigation.None;
		}
		if (controllers[joystick] == null)
		{
			return TileNavigation.None;
		}
		if (nextTileNavigation[joystick] < RealTime.time)
		{
			if (GetInput(joystick, GamePadInput.DPAD_L) || GetAxisX(joystick, Sticks.Left) < -0.5f)
			{
				// At 0.016 s per frame the delay runs 0.2, 0.184, 0.168, 0.152, then 0.136, so
				// after the fourth step GetTileNavigationTurbo switches from 2 to 10.
				nextTileNavigation[joystick] = RealTime.time + nextTileNavigationInc;
				nextTileNavigationInc = Mathf.Clamp(nextTileNavigationInc - RealTime.deltaTime, 0.05f, 1f);
				return TileNavigation.Left;
			}
			if (GetInput(joystick, GamePadInput.DPAD_R) || GetAxisX(joystick, Sticks.Left) > 0.5f)
			{
				nextTileNavigation[joystick] = RealTime.time + nextTileNavigationInc;
				nextTileNavigationInc = Mathf.Clamp(nextTileNavigationInc - RealTime.deltaTime, 0.05f, 1f);
				return TileNavigation.Right;
			}
			if (GetInput(joystick, GamePadInput.DPAD_U) || GetAxisY(joystick, Sticks.Left) > 0.5f)
			{
				nextTileNavigation[joystick] = RealTime.time + nextTileNavigationInc;
				nextTileNavigationInc = Mathf.Clamp(nextTileNavigationInc - RealTime.deltaTime, 0.05f, 1f);
				return TileNavigation.Up;
			}
			if (GetInput(joystick, GamePadInput.DPAD_D) || GetAxisY(joystick, Sticks.Left) < -0.5f)
			{
				nextTileNavigation[joystick] = RealTime.time + nextTileNavigationInc;
				nextTileNavigationInc = Mathf.Clamp(nextTileNavigationInc - RealTime.deltaTime, 0.05f, 1f);
				return TileNavigation.Down;
			}
			// Releasing every direction restores the 0.2 delay and opens the gate at once.
			nextTileNavigationInc = 0.2f;
			nextTileNavigation[joystick] = RealTime.time - 0.1f;
			return TileNavigation.None;
		}
		return TileNavigation.None;
	}

	public bool CheckController()
	{
		// Slot 0 and an unset master both give false.
		if (masterID < 1)
		{
			return false;
		}
		return CheckController(masterID);
	}

	public bool CheckController(int joystick)
	{
		// joystick must be 0 to 4. A slot already claimed, including the master's own slot once
		// taken, gives false.
		if (!availableIDs[joystick])
		{
			return false;
		}
		if (BlockInput)
		{
			return false;
		}
		// Pressing A or Start confirms the pad and creates its profile for this slot, which makes
		// the slot-based queries start answering.
		bool confirmPressed = GetInputStart(joystick, GamePadInput.A) || GetInputStart(joystick, GamePadInput.START);
		if (confirmPressed)
		{
			SetPlatformForController(joystick);
		}
		return confirmPressed;
	}

	/// <summary>
	/// Logs an error on every call, then builds this slot's profile from the DS4_WIN template when
	/// the name contains "Wireless Controller", and from XBox360_WIN otherwise.
	/// </summary>
	private void SetPlatformForController(int joystick)
	{
		string padName = string.Empty;
		UnityEngine.Debug.LogError("IC: Bypassing Joystick Name");
		if (padName.Contains("Wireless Controller"))
		{
			controllers[joystick] = new ControllerProfile(joystick, controllerProfiles[GamePadTypes.DS4_WIN]);
		}
		else
		{
			controllers[joystick] = new ControllerProfile(joystick, controllerProfiles[GamePadTypes.XBox360_WIN]);
		}
	}

	/// <summary>
	/// Counts connected pads in slots 1 to 4 from the last poll, so the result is between 0 and 4.
	/// </summary>
	public int GetNumberOfJoysticks()
	{
		int connectedCount = 0;
		for (int i = 1; i < states.Length; i++)
		{
			if (states[i].IsConnected)
			{
				connectedCount++;
			}
		}
		return connectedCount;
	}

	public string[] GetJoystickNames()
	{
		// Returns one entry per connected pad, each with the same generic label, not the device's
		// own name.
		string[] names = new string[GetNumberOfJoysticks()];
		for (int i = 0; i < names.Length; i++)
		{
			names[i] = "XInput Device";
		}
		return names;
	}

	/// <summary>
	/// Looks up the button in the master profile's spritesAspect table. When a master exists but
	/// the lookup fails, it logs an error and returns 0; with no master, it returns 0 silently.
	/// </summary>
	public float GetSpriteAspect(GamePadInput button)
	{
		if (masterID > -1 && controllers[masterID] != null && controllers[masterID].spritesAspect != null && controllers[masterID].spritesAspect.ContainsKey(button))
		{
			return controllers[masterID].spritesAspect[button];
		}
		if (masterID > -1)
		{
			UnityEngine.Debug.LogError("Trying to get a button display for an invalid button! Button name: " + button);
		}
		return 0f;
	}

	public float GetSpriteAspect(int joystick, GamePadInput button)
	{
		// Only slots 1 to 4 are looked up. Whether the error is logged depends on masterID, not on
		// the slot asked for.
		if (joystick < 1 || joystick > 4)
		{
			return 0f;
		}
		if (controllers.Length > joystick && controllers[joystick] != null && controllers[joystick].spritesAspect != null && controllers[joystick].spritesAspect.ContainsKey(button))
		{
			return controllers[joystick].spritesAspect[button];
		}
		if (masterID > -1)
		{
			UnityEngine.Debug.LogError("Trying to get a button display for an invalid button! Button name: " + button);
		}
		return 0f;
	}

	/// <summary>
	/// Same lookup as GetSpriteAspect but in the sprites table, returning an empty string on
	/// failure.
	/// </summary>
	public string GetSpriteName(GamePadInput button)
	{
		if (masterID > -1 && controllers[masterID] != null && controllers[masterID].sprites != null && controllers[masterID].sprites.ContainsKey(button))
		{
			return controllers[masterID].sprites[button];
		}
		if (masterID > -1)
		{
			UnityEngine.Debug.LogError("Trying to get a button display for an invalid button! Button name: " + button);
		}
		return string.Empty;
	}

	public string GetSpriteName(int joystick, GamePadInput button)
	{
		// Only slots 1 to 4 are looked up. Whether the error is logged depends on masterID, not on
		// the slot asked for.
		if (joystick < 1 || joystick > 4)
		{
			return string.Empty;
		}
		if (controllers.Length > joystick && controllers[joystick] != null && controllers[joystick].sprites != null && controllers[joystick].sprites.ContainsKey(button))
		{
			return controllers[joystick].sprites[button];
		}
		if (masterID > -1)
		{
			UnityEngine.Debug.LogError("Trying to get a button display for an invalid button! Button name: " + button);
		}
		return string.Empty;
	}

	/// <summary>
	/// Registers one template per pad type. Axis names are format patterns with a {0} slot, and a
	/// button field of -1 marks an input the template gives no index for. Awake calls this once,
	/// and a second call would throw because Add rejects existing keys.
	/// </summary>
	private void LoadControllerProfiles()
	{
		ControllerProfile controllerProfile = new ControllerProfile();
		controllerProfile.platform = 0;
		controllerProfile.brand = 1;
		controllerProfile.name = "XBOX 360";
		controllerProfile.dpadAxis = true;
		controllerProfile.jLH = "J{0}_LEFT_HORIZONTAL";
		controllerProfile.jLV = "J{0}_LEFT_VERTICAL";
		controllerProfile.jRH = "J{0}_RIGHT_HORIZONTAL_W";
		controllerProfile.jRV = "J{0}_RIGHT_VERTICAL_W";
		controllerProfile.jLT = "J{0}_TRIGGERS_W";
		controllerProfile.jRT = "J{0}_TRIGGERS_W";
		controllerProfile.DPAD_H = "J{0}_DPAD_H";
		controllerProfile.DPAD_V = "J{0}_DPAD_V";
		controllerProfile.dpad_L = -1;
		controllerProfile.dpad_R = -1;
		controllerProfile.dpad_U = -1;
		controllerProfile.dpad_D = -1;
		controllerProfile.start = 7;
		controllerProfile.back = 6;
		controllerProfile.stick_L = 8;
		controllerProfile.stick_R = 9;
		controllerProfile.bumper_L = 4;
		controllerProfile.bumper_R = 5;
		controllerProfile.trigger_L = -1;
		controllerProfile.trigger_R = -1;
		controllerProfile.facebutton_A = 0;
		controllerProfile.facebutton_B = 1;
		controllerProfile.facebutton_X = 2;
		controllerProfile.facebutton_Y = 3;
		// The brand field is 1 for every XBOX 360 template, 2 for DUAL SHOCK 4 and 3 for DUAL
		// SHOCK 3, which is what GetControllerBrand returns through slot profiles.
		controllerProfiles.Add(GamePadTypes.XBox360_WIN, controllerProfile);
		controllerProfile = new ControllerProfile();
		controllerProfile.platform = 1;
		controllerProfile.brand = 1;
		controllerProfile.name = "XBOX 360";
		controllerProfile.dpadAxis = false;
		controllerProfile.jLH = "J{0}_LEFT_HORIZONTAL";
		controllerProfile.jLV = "J{0}_LEFT_VERTICAL";
		controllerProfile.jRH = "J{0}_RIGHT_HORIZONTAL";
		controllerProfile.jRV = "J{0}_RIGHT_VERTICAL";
		controllerProfile.jLT = "J{0}_LT";
		controllerProfile.jRT = "J{0}_RT";
		controllerProfile.DPAD_H = "J{0}_DPAD_H";
		controllerProfile.DPAD_V = "J{0}_DPAD_V";
		controllerProfile.dpad_L = 7;
		controllerProfile.dpad_R = 8;
		controllerProfile.dpad_U = 5;
		controllerProfile.dpad_D = 6;
		controllerProfile.start = 9;
		controllerProfile.back = 10;
		controllerProfile.stick_L = 11;
		controllerProfile.stick_R = 12;
		controllerProfile.bumper_L = 13;
		controllerProfile.bumper_R = 14;
		controllerProfile.trigger_L = -1;
		controllerProfile.trigger_R = -1;
		controllerProfile.facebutton_A = 16;
		controllerProfile.facebutton_B = 17;
		controllerProfile.facebutton_X = 18;
		controllerProfile.facebutton_Y = 19;
		controllerProfiles.Add(GamePadTypes.XBox360_OSX, controllerProfile);
		controllerProfile = new ControllerProfile();
		controllerProfile.platform = 2;
		controllerProfile.brand = 1;
		controllerProfile.name = "XBOX 360";
		controllerProfile.dpadAxis = true;
		controllerProfile.jLH = "J{0}_LEFT_HORIZONTAL";
		controllerProfile.jLV = "J{0}_LEFT_VERTICAL";
		controllerProfile.jRH = "J{0}_RIGHT_HORIZONTAL_L";
		controllerProfile.jRV = "J{0}_RIGHT_VERTICAL_W";
		controllerProfile.jLT = "J{0}_TRIGGERS_W";
		controllerProfile.jRT = "J{0}_RT";
		controllerProfile.DPAD_H = "J{0}_SDPAD_H";
		controllerProfile.DPAD_V = "J{0}_SDPAD_V";
		controllerProfile.dpad_L = -1;
		controllerProfile.dpad_R = -1;
		controllerProfile.dpad_U = -1;
		controllerProfile.dpad_D = -1;
		controllerProfile.start = 7;
		controllerProfile.back = 6;
		controllerProfile.stick_L = 9;
		controllerProfile.stick_R = 10;
		controllerProfile.bumper_L = 4;
		controllerProfile.bumper_R = 5;
		controllerProfile.trigger_L = -1;
		controllerProfile.trigger_R = -1;
		controllerProfile.facebutton_A = 0;
		controllerProfile.facebutton_B = 1;
		controllerProfile.facebutton_X = 2;
		controllerProfile.facebutton_Y = 3;
		controllerProfiles.Add(GamePadTypes.XBox360_LIN, controllerProfile);
		controllerProfile = new ControllerProfile();
		controllerProfile.platform = 1;
		controllerProfile.brand = 2;
		controllerProfile.name = "DUAL SHOCK 4";
		controllerProfile.dpadAxis = true;
		controllerProfile.triggerButtons = true;
		controllerProfile.jLH = "J{0}_LEFT_HORIZONTAL";
		controllerProfile.jLV = "J{0}_LEFT_VERTICAL";
		controllerProfile.jRH = "J{0}_RIGHT_HORIZONTAL";
		controllerProfile.jRV = "J{0}_RIGHT_VERTICAL";
		controllerProfile.jLT = "J{0}_LT";
		controllerProfile.jRT = "J{0}_RT";
		controllerProfile.DPAD_H = "J{0}_SDPAD_H";
		controllerProfile.DPAD_V = "J{0}_SDPAD_V";
		controllerProfile.dpad_L = -1;
		controllerProfile.dpad_R = -1;
		controllerProfile.dpad_U = -1;
		controllerProfile.dpad_D = -1;
		controllerProfile.start = 9;
		controllerProfile.back = 13;
		controllerProfile.stick_L = 10;
		controllerProfile.stick_R = 11;
		controllerProfile.bumper_L = 4;
		controllerProfile.bumper_R = 5;
		controllerProfile.trigger_L = 6;
		controllerProfile.trigger_R = 7;
		controllerProfile.facebutton_A = 1;
		controllerProfile.facebutton_B = 2;
		controllerProfile.facebutton_X = 0;
		controllerProfile.facebutton_Y = 3;
		controllerProfiles.Add(GamePadTypes.DS4_OSX, controllerProfile);
		controllerProfile = new ControllerProfile();
		controllerProfile.platform = 0;
		controllerProfile.brand = 2;
		controllerProfile.name = "DUAL SHOCK 4";
		controllerProfile.dpadAxis = true;
		controllerProfile.triggerButtons = true;
		controllerProfile.jLH = "J{0}_LEFT_HORIZONTAL";
		controllerProfile.jLV = "J{0}_LEFT_VERTICAL";
		controllerProfile.jRH = "J{0}_RIGHT_HORIZONTAL";
		controllerProfile.jRV = "J{0}_RIGHT_VERTICAL_W";
		controllerProfile.jLT = "J{0}_LT";
		controllerProfile.jRT = "J{0}_RT";
		controllerProfile.DPAD_H = "J{0}_SDPAD_H";
		controllerProfile.DPAD_V = "J{0}_SDPAD_V";
		controllerProfile.dpad_L = -1;
		controllerProfile.dpad_R = -1;
		controllerProfile.dpad_U = -1;
		controllerProfile.dpad_D = -1;
		controllerProfile.start = 9;
		controllerProfile.back = 13;
		controllerProfile.stick_L = 10;
		controllerProfile.stick_R = 11;
		controllerProfile.bumper_L = 4;
		controllerProfile.bumper_R = 5;
		controllerProfile.trigger_L = 6;
		controllerProfile.trigger_R = 7;
		controllerProfile.facebutton_A = 1;
		controllerProfile.facebutton_B = 2;
		controllerProfile.facebutton_X = 0;
		controllerProfile.facebutton_Y = 3;
		controllerProfiles.Add(GamePadTypes.DS4_WIN, controllerProfile);
		controllerProfile = new ControllerProfile();
		controllerProfile.platform = 1;
		controllerProfile.brand = 2;
		controllerProfile.name = "DUAL SHOCK 4";
		controllerProfile.dpadAxis = true;
		controllerProfile.triggerButtons = false;
		controllerProfile.jLH = "J{0}_LEFT_HORIZONTAL";
		controllerProfile.jLV = "J{0}_LEFT_VERTICAL";
		controllerProfile.jRH = "J{0}_RIGHT_HORIZONTAL_W";
		controllerProfile.jRV = "J{0}_RIGHT_VERTICAL_W";
		controllerProfile.jRT = "J{0}_TRIGGERS_R2";
		controllerProfile.jLT = "J{0}_TRIGGERS_L2";
		controllerProfile.DPAD_H = "J{0}_DPAD_H";
		controllerProfile.DPAD_V = "J{0}_DPAD_V";
		controllerProfile.dpad_L = -1;
		controllerProfile.dpad_R = -1;
		controllerProfile.dpad_U = -1;
		controllerProfile.dpad_D = -1;
		controllerProfile.start = 7;
		controllerProfile.back = 6;
		controllerProfile.stick_L = 8;
		controllerProfile.stick_R = 9;
		controllerProfile.bumper_L = 4;
		controllerProfile.bumper_R = 5;
		controllerProfile.trigger_L = -1;
		controllerProfile.trigger_R = -1;
		controllerProfile.facebutton_A = 0;
		controllerProfile.facebutton_B = 1;
		controllerProfile.facebutton_X = 2;
		controllerProfile.facebutton_Y = 3;
		controllerProfiles.Add(GamePadTypes.DS4_PS4, controllerProfile);
		controllerProfile = new ControllerProfile();
		controllerProfile.platform = 1;
		controllerProfile.brand = 3;
		controllerProfile.name = "DUAL SHOCK 3";
		controllerProfile.dpadAxis = false;
		controllerProfile.triggerButtons = true;
		controllerProfile.jLH = "J{0}_LEFT_HORIZONTAL";
		controllerProfile.jLV = "J{0}_LEFT_VERTICAL";
		controllerProfile.jRH = "J{0}_RIGHT_HORIZONTAL";
		controllerProfile.jRV = "J{0}_RIGHT_VERTICAL";
		controllerProfile.jLT = "J{0}_LT";
		controllerProfile.jRT = "J{0}_RT";
		controllerProfile.DPAD_H = "J{0}_SDPAD_H";
		controllerProfile.DPAD_V = "J{0}_SDPAD_V";
		controllerProfile.dpad_L = 7;
		controllerProfile.dpad_R = 5;
		controllerProfile.dpad_U = 4;
		controllerProfile.dpad_D = 6;
		controllerProfile.start = 3;
		controllerProfile.back = 0;
		controllerProfile.stick_L = 1;
		controllerProfile.stick_R = 2;
		controllerProfile.bumper_L = 10;
		controllerProfile.bumper_R = 11;
		controllerProfile.trigger_L = 8;
		controllerProfile.trigger_R = 9;
		controllerProfile.facebutton_A = 14;
		controllerProfile.facebutton_B = 13;
		controllerProfile.facebutton_X = 15;
		controllerProfile.facebutton_Y = 12;
		controllerProfiles.Add(GamePadTypes.DS3_OSX, controllerProfile);
		// These types are registered with no profile, so any lookup that reads them gets null.
		controllerProfiles.Add(GamePadTypes.DS4_LIN, null);
		controllerProfiles.Add(GamePadTypes.DS3_WIN, null);
		controllerProfiles.Add(GamePadTypes.DS3_LIN, null);
		controllerProfiles.Add(GamePadTypes.GEN_WIN, null);
		controllerProfiles.Add(GamePadTypes.GEN_OSX, null);
		controllerProfiles.Add(GamePadTypes.GEN_LIN, null);
	}
}
