/*
 * Runs a character customisation screen that slides in, shows one of the current user's characters
 * as a rotatable mannequin, and lets the player cycle characters, rename them, pick skin, head and
 * hair items from a palette and tune offset, scale and skin tone. Toggle opens it for a player
 * slot (cachedCharID), records that slot's input mode and controller, and calls Populate, which
 * refreshes the labels and respawns the mannequin for currentCharIndex. Closing saves the user's
 * characters and tweens the panel away, and CloseTimer deactivates it afterwards. Each frame
 * Update turns the mannequin by mouse drag or keys. With a controller it handles bumper cycling,
 * trigger-driven switching between item selection and item detail editing, and heading highlights.
 * PopulatePallete fills a pooled list of palette entries, SetCharacterVisual applies a chosen
 * item, and SetSliders with the Adjust methods map slider values in 0..1 onto offsets and scales
 * centred on zero.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UICustomiseCharacter : MonoBehaviour
{
	/// <summary>
	/// Singleton assigned in Awake, so the last instance to wake is the one every static caller
	/// reaches.
	/// </summary>
	public static UICustomiseCharacter inst;

	public User currentUser;
	public UIContainer container;
	public GameObject root;
	public GameObject mouseBlocker;
	/// <summary>
	/// Starts 600 units to the left (set in Awake), is tweened to the origin on open and back to
	/// -600 on close.
	/// </summary>
	public Transform moveRoot;

	/// <summary>
	/// False hides all equipment on the mannequin (HideAll); true uses HideBasedOnCharacter. It is
	/// reset to false on every open.
	/// </summary>
	public bool showArmour;

	public bool isOpen;
	public UIPanel _panel;
	public Light lightMain;
	public Light lightRim;

	[InspectorNote("Main UI")]
	public bool noteMainUI;
	public UISprite background;
	public GameObject closeButton;
	public UIGamepadIconSwitcherForce[] triggerButtons;
	public UILabel errorText;

	public UIWidget[] headingBackgrounds;
	/// <summary>
	/// Index of the heading that pulses in controller mode: 0 while selecting items, 1 while
	/// editing tone, 2 while editing offset and scale.
	/// </summary>
	public int currentHeadingIndex;
	public Color headingColorHighlight;
	public Color headingColorDefault;

	public UIColorPicker colorPicker;

	[InspectorNote("Character Details UI")]
	public bool noteDetailsUI;
	public UITexture charIcon;
	public UILabel charName;
	public UILabel charLvl;
	public UILabel charClass;
	public GameObject[] charSelectionButtons;
	public UIGamepadIconSwitcherForce[] charSelectionIcons;

	public GameObject buttonBlocker;
	/// <summary>
	/// Set to 0.1 s past the time when a B release ends item editing in Update.
	/// </summary>
	public float nextOnB;

	[InspectorNote("Character Edit")]
	public bool noteEditUI;
	public GameObject rootEdit;
	public UIControllerKeys buttonChange;
	public UIControllerKeys buttonChangeCommit;
	public UIControllerKeys buttonCancel;
	public UIInputData nameChangeInput;
	public UIControllerKeys nameChangeInputKey;
	public UILabel previewName;
	/// <summary>
	/// Name the character had when the rename box opened; the preview label shows it as the current
	/// name.
	/// </summary>
	public string cachedName = string.Empty;

	[InspectorNote("Character Mods UI")]
	public bool noteModsUI;
	public UICurrentCharacterMod[] mods;

	public UILabel editHeading;
	public UISlider offsetValue;
	public UILabel offsetLabel;

	public UISlider scaleValue;
	public UILabel scaleLabel;

	public UIControllerKeys itemEditKey;
	public UIControllerKeys itemRedColorKey;

	public UILabel armourState;

	public GameObject helmetEditRoot;
	public UISlider offsetValueHelmet;
	public UILabel offsetLabelHelmet;

	public UISlider scaleValueHelmet;
	public UILabel scaleLabelHelmet;

	public Transform editRoot;
	public Transform colorRoot;

	/// <summary>
	/// Mod whose text SetInfo last wrote, so the description labels are only rewritten when the
	/// shown mod changes.
	/// </summary>
	private UICharacterMod lastModInfo;

	[InspectorNote("Palette Mods UI")]
	public bool notePaletteUI;
	public UIScrollView paletteScroll;
	public GameObject palette;
	public Transform paletteT;
	public UISprite paletteBack;

	/// <summary>
	/// Pooled palette entries. Entry 0 is the template cloned when a palette has more items than
	/// entries, and surplus entries are closed rather than destroyed.
	/// </summary>
	public List<UICharacterMod> paletteMods;
	
	[InspectorNote("Workshop UI")]
	public bool noteWSUI;
	public GameObject[] workshopButons;
	public UIControllerKeys addItemKey;

	[InspectorNote("Info UI")]
	public bool noteInfoUI;
	public Transform infoT;
	public UILabel infoDesc;
	public UILabel infoBy;
	public GameObject workshop;

	private CharMannequin spawnedMannequin;
	/// <summary>
	/// Position in currentUser.characters of the shown character; cachedCharID is the player slot,
	/// used to index GM.theCharacters and UIControllerDisplay.displays. Both are -1 until the first
	/// open.
	/// </summary>
	public int currentCharIndex = -1;
	public int cachedCharID = -1;
	/// <summary>
	/// Layer 27 only: a mouse press must hit a collider on this layer to start drag rotation.
	/// </summary>
	public LayerMask clickRotateMask = 1 << 27;
	
	/// <summary>
	/// True from a press on the rotate layer until the left button is released; while true,
	/// keyboard turning is ignored.
	/// </summary>
	private bool isLMouseDragging = false;
	private Vector3 lastLMDragPos = Vector3.zero;
	private Character currentCharacter;
	/// <summary>
	/// Degrees per second for keyboard turning, scaled by Time.deltaTime in Update.
	/// </summary>
	private float rotateSpeed = 200;
	private InputMode inputMode = InputMode.Mouse;
	/// <summary>
	/// Trigger states from the previous frame. A release is detected when the stored value is true
	/// and the current reading is false.
	/// </summary>
	private bool lTrigger;
	private bool rTrigger;
	private int controllerID;

	/// <summary>
	/// Controller help prompts: 0 for the main view with bumpers, 1 for a palette without trigger
	/// actions, 2 for a palette with LT/RT, 3 for detail editing with left/right adjust.
	/// </summary>
	private InputHelpData helpData0;
	private InputHelpData helpData1;
	private InputHelpData helpData2;
	private InputHelpData helpData3;

	[InspectorNote("Controller Icons")]
	public bool noteControllerIcons;
	public UIGamepadIconSwitcherForce[] controllerIcons;

	void Awake()
	{
		inst = this;

		// Starts off screen, so the first open slides in from the same place later closes return
		// to.
		moveRoot.localPosition = new Vector3(-600, 0, 0);

		helpData0 = new InputHelpData();
		helpData0.AddGamepadEntry(GamePadInput.DPAD_UD, "NAVIGATE");
		helpData0.AddGamepadEntry(GamePadInput.A, "SELECT");
		helpData0.AddGamepadEntry(GamePadInput.B, "BACK");
		helpData0.AddGamepadEntry(GamePadInput.BUMPERS, "SWITCH CHARACTERS");

		helpData1 = new InputHelpData();
		helpData1.AddGamepadEntry(GamePadInput.DPAD_UD, "NAVIGATE");
		helpData1.AddGamepadEntry(GamePadInput.A, "SELECT");
		helpData1.AddGamepadEntry(GamePadInput.B, "BACK");

		helpData2 = new InputHelpData();
		helpData2.AddGamepadEntry(GamePadInput.DPAD_UD, "NAVIGATE");
		helpData2.AddGamepadEntry(GamePadInput.A, "SELECT");
		helpData2.AddGamepadEntry(GamePadInput.B, "BACK");
		helpData2.AddGamepadEntry(GamePadInput.LT, "ITEM SELECTION");
		helpData2.AddGamepadEntry(GamePadInput.RT, "EDIT ITEM DETAILS");

		helpData3 = new InputHelpData();
		helpData3.AddGamepadEntry(GamePadInput.DPAD_UD, "NAVIGATE");
		helpData3.AddGamepadEntry(GamePadInput.DPAD_LR, "ADJUST");
		helpData3.AddGamepadEntry(GamePadInput.A, "SELECT");
		helpData3.AddGamepadEntry(GamePadInput.LT, "ITEM SELECTION");
		helpData3.AddGamepadEntry(GamePadInput.RT, "EDIT ITEM DETAILS");
	}

	void Update()
	{
		// While the rename box is open, only the commit button's enabled state and the input's
		// down-navigation are kept in step with name validity. The rest of the frame is skipped.
		// An invalid name sends down-navigation to Cancel, so focus cannot land on the disabled
		// commit button.
		if (rootEdit.activeInHierarchy)
		{
			bool validName = nameChangeInput.isValid;
			if (buttonChangeCommit != null)
			{
				buttonChangeCommit.SetDisabled(!validName);
			}

			if (!validName && nameChangeInputKey.selectOnDown != buttonCancel)
			{
				nameChangeInputKey.selectOnDown = buttonCancel;
			}
			else if (validName && nameChangeInputKey.selectOnDown != buttonChangeCommit)
			{
				nameChangeInputKey.selectOnDown = buttonChangeCommit;
			}

			return;
		}

		// Does nothing until a slot has been opened: cachedCharID is -1 before the first Toggle
		// and must index both the display array and GM.theCharacters.
		if (cachedCharID < 0 || cachedCharID >= UIControllerDisplay.displays.Length)
		{
			return;
		}
		if (GM.theCharacters.Count == 0 || cachedCharID >= GM.theCharacters.Count || GM.theCharacters[cachedCharID] == null)
		{
			return;
		}

		if (root.activeSelf)
		{
			if (inputMode == InputMode.Mouse)
			{
				float rotateDir = 0f;
				if (isLMouseDragging)
				{
					if (Input.GetMouseButton(0))
					{
						// The horizontal mouse movement since last frame is scaled by 20 and later
						// by Time.deltaTime. Example: a 3-pixel move left gives 60, and at 60 fps
						// that is a 1 degree turn.
						rotateDir = (lastLMDragPos - Input.mousePosition).x * 20;
						lastLMDragPos = Input.mousePosition;
					}
					else
					{
						isLMouseDragging = false;
						lastLMDragPos = Vector3.zero;
					}
				}
				else if (GM.inst.masterUICamera != null && GM.inst.masterUICamera.cachedCamera != null)
				{
					RaycastHit hit;
					Ray ray = GM.inst.masterUICamera.cachedCamera.ScreenPointToRay(Input.mousePosition);
					// The ray is moved to z = -5 and cast 10 units, so it covers the band around
					// the mannequin whatever the UI camera's own depth.
					ray.origin = new Vector3(ray.origin.x, ray.origin.y, -5f);
					// Only a press that hits the rotate layer starts a drag. Once started, the
					// drag continues while the button is held, even off the collider.
					if (Input.GetMouseButtonDown(0) && Physics.Raycast(ray, out hit, 10f, clickRotateMask))
					{
						isLMouseDragging = true;
						lastLMDragPos = Input.mousePosition;
					}
				}

				if (!isLMouseDragging)
				{
					// Keyboard turning only runs when the add-item window is closed; TurnLeft
					// gives +200 and TurnRight -200 degrees per second.
					if (UIAddCustomItem.inst == null || !UIAddCustomItem.inst.root.activeInHierarchy)
					{
						if (IC.inst.GetKey(KBAction.TurnLeft))
						{
							rotateDir = rotateSpeed;
						}
						else if (IC.inst.GetKey(KBAction.TurnRight))
						{
							rotateDir = -rotateSpeed;
						}
					}
				}

				if (rotateDir != 0f)
				{
					// Rotation needs the UI camera's selected object to carry the CanRotate tag,
					// which Populate gives the mannequin. While the add-item window is open, the
					// same delta turns its item instead.
					if (UICamera.selectedObject != null && UICamera.selectedObject.tag == "CanRotate")
					{
						if (UIAddCustomItem.inst != null && UIAddCustomItem.inst.root.activeInHierarchy)
						{
							UIAddCustomItem.inst.SetItemRotationDelta(rotateDir * Time.deltaTime);
						}
						else if (spawnedMannequin != null && spawnedMannequin._transform != null)
						{
							spawnedMannequin._transform.Rotate(Vector3.up, rotateDir * Time.deltaTime);
						}
					}
				}
			}
			else if (inputMode == InputMode.Controller)
			{
				// Bumper cycling only runs when neither the add-item window nor the workshop menu
				// is open, or when either instance is missing.
				if (UIAddCustomItem.inst == null || UIWorkshopManager.inst == null || (!UIAddCustomItem.inst.root.activeInHierarchy && !UIWorkshopManager.inst.rootMenu.activeInHierarchy))
				{
					// Looking for cycle buttons
					if (IC.inst.GetInputUp(controllerID, GamePadInput.RB))
					{
						// Cycle right
						CycleCharacterRight();
					}
					else if (IC.inst.GetInputUp(controllerID, GamePadInput.LB))
					{
						// Cycle left
						CycleCharacterLeft();
					}
				}

				if (palette.activeInHierarchy)
				{
					bool lTriggerCurrent = IC.inst.GetLeftTrigger(controllerID) > 0;
					bool rTriggerCurrent = IC.inst.GetRightTrigger(controllerID) > 0;

					if (UICharacterMod.current != null && UICharacterMod.current.item != null)
					{
						// Trigger switching applies only to hair, head or tone-adjustable items.
						// LT release leaves editing and RT release enters it. The early return
						// skips storing this frame's trigger state; the called method sets its own
						// flag instead.
						if (UICharacterMod.current.item.type == CustomisationItemType.Hair || UICharacterMod.current.item.type == CustomisationItemType.Head || UICharacterMod.current.item.canAdjustTone)
						{
							// Waiting for press and release
							if (lTrigger && !lTriggerCurrent && editingItem)
							{
								// Trigger RELEASED
								OnPulledLeftTrigger();
								return;
							}
							if (rTrigger && !rTriggerCurrent && !editingItem)
							{
								// Trigger RELEASED
								OnPulledRightTrigger();
								return;
							}
						}
					}
					lTrigger = lTriggerCurrent;
					rTrigger = rTriggerCurrent;

					// The first trigger prompt is shown only while the palette is open and hidden
					// otherwise.
					if (triggerButtons.Length > 0)
					{
						if (triggerButtons[0].Visible == false)
						{
							triggerButtons[0].Show(true);
						}
					}
				}
				else
				{
					if (triggerButtons.Length > 0)
					{
						if (triggerButtons[0].Visible == true)
						{
							triggerButtons[0].Show(false);
						}
					}
				}

				if (spawnedMannequin != null)
				{
					// Right-stick X times 6 is applied per frame, not per second, so full
					// deflection turns 6 degrees each frame.
					float rotateDir = IC.inst.GetAxisX(controllerID, Sticks.Right) * 6;
					if (rotateDir != 0f)
					{
						if (UIAddCustomItem.inst != null && UIAddCustomItem.inst.root.activeInHierarchy)
						{
							UIAddCustomItem.inst.SetItemRotationDelta(rotateDir);
						}
						else
						{
							spawnedMannequin._transform.Rotate(Vector3.up, rotateDir);
						}
					}
				}

				for (int i = 0; i < headingBackgrounds.Length; i++)
				{
					if (headingBackgrounds[i] != null)
					{
						if (currentHeadingIndex == i)
						{
							headingBackgrounds[i].color = headingColorHighlight;
							// PingPong(Time.time * 2, 1) goes 0 to 1 and back once a second;
							// adding 0.33 makes the alpha pulse between 0.33 and 1.33.
							headingBackgrounds[i].alpha = Mathf.PingPong(Time.time * 2, 1f) + 0.33f;
						}
						else
						{
							headingBackgrounds[i].color = headingColorDefault;
							headingBackgrounds[i].alpha = 1f;
						}
					}
				}

				// B while editing details returns to item selection the same way an LT release
				// does.
				if (editingItem && IC.inst.GetInputUp(controllerID, GamePadInput.B))
				{
					nextOnB = Time.time + 0.1f;
					OnPulledLeftTrigger();
					return;
				}
			}

			// The info panel follows the hovered mod when it differs from the selected one,
			// otherwise the selected one, and is hidden when neither exists.
			if (UICharacterMod.currentHover != null && UICharacterMod.currentHover != UICharacterMod.current)
			{
				SetInfo(UICharacterMod.currentHover);
			}
			else if (UICharacterMod.current != null)
			{
				SetInfo(UICharacterMod.current);
			}
			else if (infoT != null)
			{
				infoT.gameObject.SetActive(false);
			}

			// Make sure the button blocker is correct
			if (buttonBlocker.activeInHierarchy != palette.activeInHierarchy)
			{
				// Keeps the button blocker active exactly while the palette is.
				buttonBlocker.SetActive(palette.activeInHierarchy);
			}

			// Make sure the edit buttons are not visible if the window covers them
			if (editRoot != null)
			{
				// editRoot and colorRoot are tweened between x 0 and x 500. Each is hidden once
				// past 450 and shown once below it, and left unchanged at exactly 450.
				if (editRoot.localPosition.x > 450f && editRoot.gameObject.activeInHierarchy)
				{
					editRoot.gameObject.SetActive(false);
				}
				else if (editRoot.localPosition.x < 450f && !editRoot.gameObject.activeInHierarchy)
				{
					editRoot.gameObject.SetActive(true);
				}
			}

			if (colorRoot != null)
			{
				if (colorRoot.localPosition.x > 450f && colorRoot.gameObject.activeInHierarchy)
				{
					colorRoot.gameObject.SetActive(false);
				}
				else if (colorRoot.localPosition.x < 450f && !colorRoot.gameObject.activeInHierarchy)
				{
					colorRoot.gameObject.SetActive(true);
				}
			}
		}
	}

	public bool paletteOpen
	{
		get
		{
			return palette.activeInHierarchy;
		}
	}

	/// <summary>
	/// Enters item detail editing. Tone-adjustable items focus the colour control with heading 1;
	/// others focus the offset and scale control with heading 2. Update only calls it after
	/// checking that UICharacterMod.current and its item exist.
	/// </summary>
	private void OnPulledRightTrigger()
	{
		if (UICharacterMod.current.item.canAdjustTone)
		{
			container.SetCurrentControl(itemRedColorKey);
			currentHeadingIndex = 1;
		}
		else
		{
			container.SetCurrentControl(itemEditKey);
			currentHeadingIndex = 2;
		}
		editingItem = true;

		if (inputMode == InputMode.Controller && UIControllerDisplay.displays.Length > cachedCharID)
		{
			UIControllerDisplay.displays[cachedCharID].UpdateDisplay(helpData3, 0f);
		}
		rTrigger = true;
	}

	

	/// <summary>
	/// Leaves detail editing by focusing the current palette entry's key again and restoring the
	/// palette help prompts and heading 0.
	/// </summary>
	private void OnPulledLeftTrigger()
	{
		container.SetCurrentControl(UICharacterMod.current.key);
		editingItem = false;
		if (inputMode == InputMode.Controller && UIControllerDisplay.displays.Length > cachedCharID)
		{
			UIControllerDisplay.displays[cachedCharID].UpdateDisplay(helpData2, 0f);
		}
		currentHeadingIndex = 0;
		lTrigger = true;
	}

	public void Toggle(bool state, int cID)
	{
		// Any call within 0.25 s after OnB closed the workshop menu is ignored.
		if (Time.time < blockBack)
		{
			return;
		}
		if (state)
		{
			// cID is only used on open; a close always acts on the slot stored here.
			cachedCharID = cID;
			inputMode = GM.theCharacters[cachedCharID].inputMode;
			controllerID = GM.theCharacters[cachedCharID].controllerID;
			currentHeadingIndex = 0;
			// Alpha starts at 0 and is tweened to 1 at the end of the open path.
			_panel.alpha = 0f;

			// Load up icons
			currentUser = UserManager.master;
			if (controllerIcons != null && controllerIcons.Length > 0)
			{
				// The controller brand index picks which icon set every controller icon shows.
				int deviceIndex = IC.inst.GetControllerBrand(controllerID);
				for (int i = 0; i < controllerIcons.Length; i++)
				{
					controllerIcons[i].ShowIcon(deviceIndex);
				}
			}
		}

		// Runs for both open and close, so the player's menu state and the back-button block
		// follow the panel state.
		GM.inst.SetPlayersMenuState(cachedCharID, state);
		GamepadManager.inst.blockBack = state;
		if (state)
		{
			showArmour = false;
			armourState.text = string.Format("[999999]ARMOUR IS [FFFFFF]{0}", (showArmour ? "ON" : "OFF"));

			// Populate indexes currentUser.characters with this value, so the slot's character
			// must be in that list; IndexOf returns -1 otherwise.
			currentCharIndex = currentUser.characters.IndexOf(GM.theCharacters[cachedCharID]);
			
			CustomisationManager.inst.LoadItems_WS();

			// With a single character in the game both workshop buttons are shown; otherwise only
			// the first. At least two entries are expected in workshopButons.
			if (GM.theCharacters.Count == 1)
			{
				foreach (var bit in workshopButons)
				{
					bit.SetActive(true);
				}
			}
			else
			{
				workshopButons[0].SetActive(true);
				workshopButons[1].SetActive(false);
			}

			if (inputMode == InputMode.Controller)
			{	
				UIControllerDisplay.displays[cachedCharID].UpdateDisplay(helpData0, 0f);
			}

			Populate();

			GamepadManager.inst.SetUIContainer(GM.theCharacters[cachedCharID].controllerID, container, false, false, false);

			root.SetActive(true);
			// Slides in over 0.6 s with QuadOut while the panel fades to full alpha.
			Go.to(moveRoot, 0.6f, new GoTweenConfig().localPosition(Vector3.zero, false).setEaseType(GoEaseType.QuadOut));
			TweenAlpha.Begin(_panel.cachedGameObject, 0.6f, 1f);
		}
		else
		{
			// Closing path: hides prompts, closes the palette, clears the selected mod, removes
			// the mannequin, refreshes the slot's controller, then saves.
			UIControllerDisplay.inst(cachedCharID).HideDisplay();

			ClosePalette();
			UICurrentCharacterMod.current = null;
			if (spawnedMannequin != null)
			{
				Destroy(spawnedMannequin.gameObject);
			}

			if (MenuManager.inst.manRoot.gameObject.activeInHierarchy)
			{
				MenuManager.inst.manRoot.gameObject.SetActive(false);
			}

			if (GM.theCharacters[cachedCharID].controller != null)
			{
				GM.theCharacters[cachedCharID].controller.UpdateCustomisation();
				GM.theCharacters[cachedCharID].controller.OnClosedLootShrine();
			}

			// Saving here persists renames and item changes made while the screen was open.
			currentUser.Save_Characters();

			UICharacterPanelMenu.characterPanelsMenu[GM.theCharacter.cameraID].TogglePanel(true);

			// With one split-screen character, panel 1 is reopened as well as the panel for
			// GM.theCharacter's camera.
			if (GM.splitScreenChar.Count == 1)
			{
				UICharacterPanelMenu.characterPanelsMenu[1].TogglePanel(true);
			}

			if (CharacterClassSelect.inst != null)
			{
				CharacterClassSelect.inst.charactersDirty = true;
			}

			UIControllerDisplay.displays[cachedCharID].HideDisplay();

			Go.to(moveRoot, 0.4f, new GoTweenConfig().localPosition(new Vector3(-600, 0, 0), false).setEaseType(GoEaseType.QuadOut));

			TweenAlpha.Begin(_panel.cachedGameObject, 0.3f, 0f);
			// The 0.5 s wait in CloseTimer outlasts the 0.4 s slide and 0.3 s fade before root is
			// deactivated.
			StartCoroutine(CloseTimer());
		}

		isOpen = state;
	}

	/// <summary>
	/// Deactivates root once the close tweens have run, then lets the slot's item display
	/// reposition itself.
	/// </summary>
	IEnumerator CloseTimer()
	{
		yield return new WaitForSeconds(0.5f);
		root.SetActive(false);
		UIItemDisplay.inst(cachedCharID).RePosition();
	}

	/// <summary>
	/// Time until which Toggle ignores calls; set by OnB.
	/// </summary>
	float blockBack;
	/// <summary>
	/// Only acts while the workshop menu is open. It closes the menu, returns focus to the add-item
	/// key, re-registers this container for the slot's controller and shows the mannequin again.
	/// </summary>
	public void OnB()
	{
		if (UIWorkshopManager.inst.rootMenu.activeInHierarchy)
		{
			GamepadManager.inst.blockBack = true;
			UIWorkshopManager.inst.ToggleMenu(false);
			container.SetCurrentControl(addItemKey);
			blockBack = Time.time + 0.25f;
			GamepadManager.inst.SetUIContainer(GM.theCharacters[cachedCharID].controllerID, container, false, false, false);
			ShowMannequin(true);
		}
	}

	public void ToggleOff()
	{
		Toggle(false, cachedCharID);
	}

	/// <summary>
	/// Refreshes the whole view for currentCharIndex. Replacing a mannequin keeps its current
	/// rotation; the first spawn faces yaw -148.
	/// </summary>
	public void Populate()
	{
		NGUITools.SetActive(palette, false);
		NGUITools.SetActive(infoT.gameObject, false);

		// Mouse mode shows the selection and close buttons. Controller mode shows the mouse
		// blocker, selection icons and trigger prompts instead.
		NGUITools.SetActive(mouseBlocker, inputMode == InputMode.Controller);

		NGUITools.SetActive(charSelectionButtons[0], inputMode == InputMode.Mouse);
		NGUITools.SetActive(charSelectionButtons[1], inputMode == InputMode.Mouse);

		charSelectionIcons[0].Show(inputMode == InputMode.Controller);
		charSelectionIcons[1].Show(inputMode == InputMode.Controller);

		NGUITools.SetActive(closeButton, inputMode == InputMode.Mouse);

		triggerButtons[0].Show(inputMode == InputMode.Controller);
		triggerButtons[1].Show(inputMode == InputMode.Controller);

		Quaternion rot = Quaternion.Euler(new Vector3(0f, -148f, 0f));
		if (spawnedMannequin != null)
		{
			rot = spawnedMannequin.transform.rotation;
			Destroy(spawnedMannequin.gameObject);
		}
		currentCharacter = currentUser.characters[currentCharIndex];
		charName.text = currentCharacter.name.ToUpper();
		charClass.text = currentCharacter.charClass.ToString().ToUpper();
		charLvl.text = currentCharacter.level.ToString();
		// Slots 0, 1 and 2 are skin, head and hair, the same order SetCharacterVisual uses.
		mods[0].Populate(CustomisationManager.inst.GetItem(currentCharacter._skinid));
		mods[1].Populate(CustomisationManager.inst.GetItem(currentCharacter._headid));
		mods[2].Populate(CustomisationManager.inst.GetItem(currentCharacter._hairid));

		Vector3 charPos = new Vector3(0.4f, -0.75f, 0f);
		Vector3 iconPos = charPos;
		// The spawn point is (0.4, 1.25, 0), 2 units above charPos; after parenting, the
		// mannequin's local position is tweened to zero with a bounce, so it drops into place.
		iconPos.y += 2f;

		CharMannequin prefab = CharMannequin.GetPrefab(currentCharacter.charClass, currentCharacter.charGender);
		if (prefab != null)
		{
			// Lights start dark and are tweened over 1 s to 1.2 (main) and 0.4 (rim).
			lightMain.intensity = 0f;
			lightRim.intensity = 0f;

			if (!MenuManager.inst.manRoot.gameObject.activeInHierarchy)
			{
				MenuManager.inst.manRoot.gameObject.SetActive(true);
			}

			spawnedMannequin = Instantiate(prefab, iconPos, rot) as CharMannequin;
			// Assigning transform.parent keeps the world position, so the drop tween starts from
			// the spawn point.
			spawnedMannequin.transform.parent = MenuManager.inst.manRoot;
			spawnedMannequin.EquipMannequin(currentCharacter);

			spawnedMannequin.UpdateHiddenItems(showArmour ? CharMannequin.HideType.HideBasedOnCharacter : CharMannequin.HideType.HideAll);
			
			spawnedMannequin.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
			// Update only rotates when the selected object has this tag.
			spawnedMannequin.gameObject.tag = "CanRotate";
			Go.to(spawnedMannequin.transform, 0.6f, new GoTweenConfig().localPosition(Vector3.zero, false).setEaseType(GoEaseType.BounceOut));
			Go.to(lightMain, 1f, new GoTweenConfig().floatProp("intensity", 1.2f, false));
			Go.to(lightRim, 1f, new GoTweenConfig().floatProp("intensity", 0.4f, false));
		}
		else
		{
			Debug.LogWarning("Couldn't find a prefab!");
		}
	}

	public void ShowMannequin(bool state)
	{
		if (spawnedMannequin != null)
		{
			spawnedMannequin.gameObject.SetActive(state);
		}
	}

	public void OnClickAddItem()
	{
		StartCoroutine(OpenWorkshopManager());
	}

	/// <summary>
	/// Hides the mannequin, then yields a frame before showing the wait indicator and two more
	/// before opening the workshop menu, so those frames render in that state first.
	/// </summary>
	IEnumerator OpenWorkshopManager()
	{
		ShowMannequin(false);
		yield return null;
		GM.inst.ShowPleaseWait(true);
		yield return null;
		yield return null;
		UIWorkshopManager.inst.ToggleMenu(true);
	}
	
	public void OnClosedAddItem()
	{
		ShowMannequin(true);
		UIWorkshopManager.inst.ToggleMenu(false);
	}

	public void OnClickWorkshopGallery()
	{
		// Only works when Steam is initialized; it then opens the overlay on the workshop page.
		if (SteamManager.Initialized)
		{
			Steamworks.SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/app/YOUR_APP_ID/workshop/");
		}
	}

	/// <summary>
	/// Fades the message in, waits 2.5 s, then starts a 0.5 s fade out and clears the text.
	/// </summary>
	IEnumerator ShowError(string error)
	{
		errorText.text = error;
		TweenAlpha.Begin(errorText.cachedGameObject, 0.5f, 1f);
		yield return new WaitForSeconds(2.5f);
		TweenAlpha.Begin(errorText.cachedGameObject, 0.5f, 0f);
		errorText.text = string.Empty;
	}

	/// <summary>
	/// Opens the rename box with the current name filled in and focused, and hides the mannequin
	/// while it is open.
	/// </summary>
	public void OnChangeCharacterName()
	{
		NGUITools.SetActive(rootEdit, true);
		cachedName = currentCharacter.name;

		nameChangeInput.uiInput.value = currentCharacter.name;
		previewName.text = string.Format("[999999]CURRENTLY [ffffff]{0}", cachedName);
		container.SetCurrentControl(nameChangeInputKey);
		ShowMannequin(false);
	}

	public void OnChangeNameCancel()
	{
		NGUITools.SetActive(rootEdit, false);
		container.SetCurrentControl(buttonChange);
		ShowMannequin(true);
	}

	public void OnChangeNameCommit()
	{
		// The name is upper-cased and trimmed before the check, so the stored name is the cleaned
		// value.
		nameChangeInput.uiInput.value = nameChangeInput.uiInput.value.ToUpper().Trim();

		// Only OK accepts the name; any other result shows its error for 3 s and leaves the edit
		// box open.
		BadWordResult check = GM.inst.CheckParagraph_New(nameChangeInput.uiInput.value, 3);
		if (check == BadWordResult.OK)
		{
			NGUITools.SetActive(rootEdit, false);
			container.SetCurrentControl(buttonChange);
			// Only the in-memory character changes here; it is written to disk by Save_Characters
			// when the screen closes.
			currentCharacter.name = nameChangeInput.uiInput.value;
			charName.text = currentCharacter.name.ToUpper();

			ShowMannequin(true);
		}
		else
		{
			UIInputErrorMessage.inst.ShowError(check, 3f);
		}
	}

	public void CycleCharacterLeft()
	{
		// Does nothing while the palette is open or with fewer than two characters. Otherwise it
		// wraps, for example from 0 to 2 with three characters.
		if (palette.activeInHierarchy || currentUser.characters.Count < 2)
		{
			return;
		}

		currentCharIndex--;
		if (currentCharIndex < 0)
		{
			currentCharIndex = currentUser.characters.Count - 1;
		}

		Populate();
	}

	public void CycleCharacterRight()
	{
		// Wraps to 0 after the last character; with three characters, index 2 moves to 0.
		if (palette.activeInHierarchy || currentUser.characters.Count < 2)
		{
			return;
		}

		currentCharIndex++;
		if (currentCharIndex == currentUser.characters.Count)
		{
			currentCharIndex = 0;
		}

		Populate();
	}

	/// <summary>
	/// Stores the item's id in the matching character slot and refreshes that slot's entry and
	/// heading. Other item types skip that step. LoadOrCreateCustomDetails then makes
	/// currentCustomItemDetails refer to this item, which SetSliders and the Adjust methods
	/// require.
	/// </summary>
	public void SetCharacterVisual(CustomisationItem item, UIControllerKeys key)
	{
		if (item.type == CustomisationItemType.BodySkin)
		{
			currentCharacter._skinid = item.id;
			mods[0].Populate(CustomisationManager.inst.GetItem(currentCharacter._skinid));
			editHeading.text = "EDIT SKIN";
		}
		else if (item.type == CustomisationItemType.Hair)
		{
			currentCharacter._hairid = item.id;
			mods[2].Populate(CustomisationManager.inst.GetItem(currentCharacter._hairid));
			editHeading.text = "EDIT HAIR";
		}
		else if (item.type == CustomisationItemType.Head)
		{
			currentCharacter._headid = item.id;
			mods[1].Populate(CustomisationManager.inst.GetItem(currentCharacter._headid));
			editHeading.text = "EDIT HEAD";
		}

		currentCharacter.LoadOrCreateCustomDetails(item);
		spawnedMannequin.EquipMannequin(currentCharacter);
		spawnedMannequin.UpdateHiddenItems(showArmour ? CharMannequin.HideType.HideBasedOnCharacter : CharMannequin.HideType.HideAll);
		
		SetSliders();
		container.SetCurrentControl(key);
		// Help prompts: skin with tone adjustment uses helpData2, skin without uses helpData1, and
		// every other type uses helpData2.
		if (item.type == CustomisationItemType.BodySkin)
		{
			if (item.canAdjustTone)
			{
				if (inputMode == InputMode.Controller)
				{
					UIControllerDisplay.displays[cachedCharID].UpdateDisplay(helpData2, 0f);
				}
			}
			else
			{
				if (inputMode == InputMode.Controller)
				{
					UIControllerDisplay.displays[cachedCharID].UpdateDisplay(helpData1, 0f);
				}
			}
		}
		else if (inputMode == InputMode.Controller)
		{
			UIControllerDisplay.displays[cachedCharID].UpdateDisplay(helpData2, 0f);
		}
	}

	/// <summary>
	/// Moves both edit panels to x 500, which Update treats as covered and deactivates once they
	/// pass 450.
	/// </summary>
	public void ClosePalette()
	{
		if (inputMode == InputMode.Controller)
		{
			UIControllerDisplay.displays[cachedCharID].UpdateDisplay(helpData0, 0f);
		}

		NGUITools.SetActive(infoT.gameObject, false);
		NGUITools.SetActive(palette, false);
		Go.to(editRoot, 0.25f, new GoTweenConfig().localPosition(new Vector3(500, 0, 0), false).setEaseType(GoEaseType.QuadOut));
		Go.to(colorRoot, 0.25f, new GoTweenConfig().localPosition(new Vector3(500, 0, 0), false).setEaseType(GoEaseType.QuadOut));
	}

	public bool editingItem;

	/// <summary>
	/// Reuses pooled entries and clones entry 0 for extra items, chaining each clone's up/down
	/// navigation after the last entry. For example, 5 entries and 7 items add two linked clones; 3
	/// items close entries 3 and 4. UICurrentCharacterMod.current must be set and its item must be
	/// among the listed items, since itemToSetUp is used below.
	/// </summary>
	public void PopulatePallete(CustomisationItemType t, Classes c, Gender g, UIControllerKeys k)
	{
		NGUITools.SetActive(palette, false);
		List<CustomisationItem> items = CustomisationManager.inst.GetItemsByType(t, c, g);
		int currentIndex = -1;
		int index = 0;
		CustomisationItem itemToSetUp = null;
		for (int i = 0; i < items.Count; i++)
		{
			if (i < paletteMods.Count)
			{
				paletteMods[i].Populate(items[i], k, index);
			}
			else
			{
				GameObject addedItem = NGUITools.AddChild(paletteT.gameObject, paletteMods[0].gameObject);
				var item = addedItem.GetComponent<UICharacterMod>();
				item.key.selectOnUp = paletteMods[paletteMods.Count - 1].key;
				item.key.selectOnDown = null;
				paletteMods[paletteMods.Count - 1].key.selectOnDown = item.key;
				paletteMods.Add(item);
				item.Populate(items[i], k, index);
				item.Setposition(index);
			}

			if (items[i].id == UICurrentCharacterMod.current.item.id)
			{
				currentIndex = index;
				itemToSetUp = items[i];
			}

			index++;
		}

		if (index < paletteMods.Count)
		{
			for (int i = index; i < paletteMods.Count; i++)
			{
				paletteMods[i].Close();
			}
		}

		NGUITools.SetActive(palette, true);
		paletteT.localPosition = Vector3.zero;
		paletteScroll.verticalScrollBar.value = 0f;
		paletteScroll.UpdateScrollbars();

		// Loads the selected item's stored details before they are read into the sliders.
		currentCharacter.LoadOrCreateCustomDetails(itemToSetUp);
		if (!string.IsNullOrEmpty(itemToSetUp.itemName))
		{
			infoDesc.text = itemToSetUp.itemName.ToUpper();
		}
		else
		{
			infoDesc.text = itemToSetUp.description.ToUpper();
		}
		infoBy.text = string.Format("BY {0}", itemToSetUp.authorname.ToUpper());
		NGUITools.SetActive(workshop, itemToSetUp.isWorkshop);
		NGUITools.SetActive(infoT.gameObject, true);

		// If we are attaching an item...
		if (UICurrentCharacterMod.current.item.type == CustomisationItemType.Hair || UICurrentCharacterMod.current.item.type == CustomisationItemType.Head)
		{
			Go.to(editRoot, 0.25f, new GoTweenConfig().localPosition(Vector3.zero, false).setEaseType(GoEaseType.QuadOut));
			// Setup edit sliders
			offsetLabel.text = string.Format("{0:0.0}", currentCharacter.currentCustomItemDetails.offset);
			// Sliders store value + 0.5; an offset of -0.2 shows as 0.3 on the slider.
			offsetValue.value = currentCharacter.currentCustomItemDetails.offset + 0.5f;

			scaleLabel.text = string.Format("{0:0.0}", currentCharacter.currentCustomItemDetails.scale);
			scaleValue.value = currentCharacter.currentCustomItemDetails.scale + 0.5f;

			if (UICurrentCharacterMod.current.item.type == CustomisationItemType.Head)
			{
				offsetLabelHelmet.text = string.Format("{0:0.0}", currentCharacter.currentCustomItemDetails.offsetH);
				offsetValueHelmet.value = currentCharacter.currentCustomItemDetails.offsetH + 0.5f;

				scaleLabelHelmet.text = string.Format("{0:0.0}", currentCharacter.currentCustomItemDetails.scaleH);
				scaleValueHelmet.value = currentCharacter.currentCustomItemDetails.scaleH + 0.5f;
				NGUITools.SetActive(helmetEditRoot, true);
			}
			else
			{
				NGUITools.SetActive(helmetEditRoot, false);
			}

			triggerButtons[1].Show(GM.theCharacter.inputMode == InputMode.Controller && !UICurrentCharacterMod.current.item.canAdjustTone);
		}
		else
		{
			Go.to(editRoot, 0.25f, new GoTweenConfig().localPosition(new Vector3(500, 0, 0), false).setEaseType(GoEaseType.QuadOut));
		}

		// Tone-adjustable items slide the colour panel in and swap the second trigger prompt for
		// the third.
		if (UICurrentCharacterMod.current.item.canAdjustTone)
		{
			Go.to(colorRoot, 0.25f, new GoTweenConfig().localPosition(Vector3.zero, false).setEaseType(GoEaseType.QuadOut));
			triggerButtons[2].Show(inputMode == InputMode.Controller);
			triggerButtons[1].Show(false);
		}
		else
		{
			Go.to(colorRoot, 0.25f, new GoTweenConfig().localPosition(new Vector3(500, 0, 0), false).setEaseType(GoEaseType.QuadOut));
		}

		if (currentIndex > -1)
		{
			// Focuses the entry of the character's current item and clicks it so it is applied as
			// the selection.
			container.SetCurrentControl(paletteMods[currentIndex].key);
			paletteMods[currentIndex].OnClick();
		}

		// Scroll position is reset again after the click, which may have moved it.
		paletteT.localPosition = Vector3.zero;

		paletteScroll.UpdateScrollbars();
		paletteScroll.verticalScrollBar.value = 0f;

		if (t == CustomisationItemType.BodySkin)
		{
			if (itemToSetUp.canAdjustTone)
			{
				if (inputMode == InputMode.Controller)
				{
					UIControllerDisplay.displays[cachedCharID].UpdateDisplay(helpData2, 0f);
				}
			}
			else
			{
				if (inputMode == InputMode.Controller)
				{
					UIControllerDisplay.displays[cachedCharID].UpdateDisplay(helpData1, 0f);
				}
			}
		}
		else if (inputMode == InputMode.Controller)
		{
			UIControllerDisplay.displays[cachedCharID].UpdateDisplay(helpData2, 0f);
		}
	}

	/// <summary>
	/// Labels are only rewritten when the mod changes, but the panel is repositioned on every call.
	/// y is index times -100 plus the scroll view's y, so index 3 with scroll y 40 gives -260.
	/// </summary>
	public void SetInfo(UICharacterMod mod)
	{
		if (mod != lastModInfo)
		{
			lastModInfo = mod;
			if (!string.IsNullOrEmpty(mod.item.itemName))
			{
				infoDesc.text = mod.item.itemName.ToUpper();
			}
			else
			{
				infoDesc.text = mod.item.description.ToUpper();
			}
			infoBy.text = string.Format("BY {0}", mod.item.authorname.ToUpper());
			NGUITools.SetActive(workshop, mod.item.isWorkshop);
		}
		if (!infoT.gameObject.activeInHierarchy)
		{
			NGUITools.SetActive(infoT.gameObject, true);
		}
		infoT.localPosition = new Vector3(0, (mod.index * -100) + paletteScroll.transform.localPosition.y, 0);
	}

	/// <summary>
	/// Pushes the stored details into all four sliders, then runs each Adjust method to update
	/// labels and reapply them to the mannequin. The helmet methods only apply for head items.
	/// </summary>
	private void SetSliders()
	{
		offsetValue.value = currentCharacter.currentCustomItemDetails.offset + 0.5f;
		offsetValueHelmet.value = currentCharacter.currentCustomItemDetails.offsetH + 0.5f;

		scaleValue.value = currentCharacter.currentCustomItemDetails.scale + 0.5f;
		scaleValueHelmet.value = currentCharacter.currentCustomItemDetails.scaleH + 0.5f;

		AdjustOffset();
		AdjustScale();
		AdjustOffset_Helmet();
		AdjustScale_Helmet();

		if (UICurrentCharacterMod.current.item.canAdjustTone)
		{
			Go.to(colorRoot, 0.25f, new GoTweenConfig().localPosition(Vector3.zero, false).setEaseType(GoEaseType.QuadOut));
			triggerButtons[2].Show(inputMode == InputMode.Controller);
			triggerButtons[1].Show(false);
		}
		else
		{
			Go.to(colorRoot, 0.25f, new GoTweenConfig().localPosition(new Vector3(500, 0, 0), false).setEaseType(GoEaseType.QuadOut));
		}
	}

	public void AdjustOffset()
	{
		// The slider's 0..1 range maps to -0.5..0.5. The value is only applied when the loaded
		// details belong to the current item. Local y is value times 0.15, so 0.4 gives 0.06.
		float value = offsetValue.value - 0.5f;
		offsetLabel.text = string.Format("{0:0.0}", value);
		if (UICurrentCharacterMod.current != null && currentCharacter.currentCustomItemDetails != null && currentCharacter.currentCustomItemDetails.id == UICurrentCharacterMod.current.item.id)
		{
			currentCharacter.currentCustomItemDetails.offset = value;
			if (UICurrentCharacterMod.current.item.type == CustomisationItemType.Hair)
			{
				spawnedMannequin.currentHairM.transform.localPosition = new Vector3(0, value * 0.15f, 0);
			}
			else if (UICurrentCharacterMod.current.item.type == CustomisationItemType.Head)
			{
				spawnedMannequin.currentHeadM.transform.localPosition = new Vector3(0, value * 0.15f, 0);
			}
		}
	}

	public void AdjustScale()
	{
		float value = scaleValue.value - 0.5f;
		scaleLabel.text = string.Format("{0:0.0}", value);
		if (UICurrentCharacterMod.current != null && currentCharacter.currentCustomItemDetails != null && currentCharacter.currentCustomItemDetails.id == UICurrentCharacterMod.current.item.id)
		{
			currentCharacter.currentCustomItemDetails.scale = value;
			// Uniform scale is value plus 2.54: the slider's middle gives 2.54, its ends 2.04 and
			// 3.04.
			float adjusterScale = value + 2.54f;
			if (UICurrentCharacterMod.current.item.type == CustomisationItemType.Hair)
			{
				spawnedMannequin.currentHairM.transform.localScale = new Vector3(adjusterScale, adjusterScale, adjusterScale);
			}
			else if (UICurrentCharacterMod.current.item.type == CustomisationItemType.Head)
			{
				spawnedMannequin.currentHeadM.transform.localScale = new Vector3(adjusterScale, adjusterScale, adjusterScale);
			}
		}
	}

	public void AdjustOffset_Helmet()
	{
		float value = offsetValueHelmet.value - 0.5f;
		offsetLabelHelmet.text = string.Format("{0:0.0}", value);
		// Helmet offsets only apply to head items and only move the helmet when one is visible,
		// using the same 0.15 factor as AdjustOffset.
		if (UICurrentCharacterMod.current != null && currentCharacter.currentCustomItemDetails != null && currentCharacter.currentCustomItemDetails.id == UICurrentCharacterMod.current.item.id && UICurrentCharacterMod.current.item.type == CustomisationItemType.Head)
		{
			currentCharacter.currentCustomItemDetails.offsetH = value;
			if (spawnedMannequin.visibleHelmet != null)
			{
				spawnedMannequin.visibleHelmet.transform.localPosition = new Vector3(0, value * 0.15f, 0);
			}
		}
	}

	public void AdjustScale_Helmet()
	{
		float value = scaleValueHelmet.value - 0.5f;
		scaleLabelHelmet.text = string.Format("{0:0.0}", value);
		if (UICurrentCharacterMod.current != null && currentCharacter.currentCustomItemDetails != null && currentCharacter.currentCustomItemDetails.id == UICurrentCharacterMod.current.item.id && UICurrentCharacterMod.current.item.type == CustomisationItemType.Head)
		{
			currentCharacter.currentCustomItemDetails.scaleH = value;
			if (spawnedMannequin.visibleHelmet != null)
			{
				// Helmet scale is 1 plus value, ranging from 0.5 to 1.5 across the slider.
				spawnedMannequin.visibleHelmet.transform.localScale = new Vector3(1f + value, 1f + value, 1f + value);
			}
		}
	}

	public void ToggleArmour()
	{
		// Flips which HideType the mannequin uses and updates the label to match.
		showArmour = !showArmour;
		armourState.text = string.Format("[999999]ARMOUR IS [FFFFFF]{0}", (showArmour ? "ON" : "OFF"));
		spawnedMannequin.UpdateHiddenItems(showArmour ? CharMannequin.HideType.HideBasedOnCharacter : CharMannequin.HideType.HideAll);
	}

	public void OnClickedClose()
	{
		Toggle(false, cachedCharID);
	}

	public void OnChangedColor()
	{
		// The picked swatch colour becomes the character's skin tone, and the mannequin refreshes
		// its customisation to show it.
		currentCharacter.skinTone = colorPicker.swatch.color;
		spawnedMannequin.UpdateCustomisation();
	}

	void OnApplicationQuit()
	{
		// Removes the spawned mannequin when the application quits.
		if (spawnedMannequin != null)
		{
			Destroy(spawnedMannequin.gameObject);
		}
	}
}
