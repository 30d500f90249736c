/*
 * Runs the loot shrine screen, where a player moves items between a character's equipment or bag
 * and the user's shared stash, donates gold and items toward that character's shrine progress, and
 * claims tier gifts. Toggle opens the screen for a character slot, fills each panel through the
 * Populate methods and slides the panels in; closing slides them out, saves, and OnClosedShrine
 * restores the other UI. Item moves and donations take the item out at once, fly a copy of its
 * icon, and finish in a queued callback when the tween ends. PopulateDonationDetails turns
 * progress into a tier, OnClickedPray spends that tier to offer gifts, and the apply handlers
 * grant the chosen gift.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UILootShrine : MonoBehaviour
{
	/// <summary>
	/// Set to the master user on every open; the stash, character list, settings, saves and
	/// achievements are all reached through it.
	/// </summary>
	public User currentUser;

	public GameObject root;
	public GameObject mkbRoot;
	public GameObject mouseBlocker;

	[Header("Animation Roots")]
	public Transform rootLeft;
	public UIWidget rootLeftPanel;
	public Transform rootRight;
	public UIWidget rootRightPanel;
	public UIPanel rootPanel;

	[Header("General")]
	public UIInventoryCard[] inventoryCards;
	public UIInventoryLineShrine[] inventoryLines;
	public UIContainer inventoryContainer;
	public UIContainer stashContainer;
	public UIContainer giftContainer;
	public GameObject[] giftContainerColliders;
	public UILootShrineInventoryIcon[] inventoryIcons;
	public UILootShrineInventoryIcon[] stashIcons;
	public Item lockedInventoryItem;
	public Item lockedStashItem;
	public GameObject leftTabButton;
	public GameObject rightTabButton;
	public GameObject rStickButton;
	public UILabel tabLabel;
	public UISprite moveSprite;
	public GameObject[] cycleCharacterButtons;

	[InspectorNote("Donation Info", "")]
	public bool noteDonationInfo;
	public UISlider donationSlider;
	public UILabel donationLabel;
	public UILabel currentTierLabel;
	public UILabel tierDescription;
	public string[] rewardStageText;
	public string[] noBagRewardStageText;
	public UILabel[] rewardInfoLabels;
	public GameObject donationConfirmationInfo;

	[InspectorNote("Character Info", "")]
	public bool noteCharInfo;
	public UILabel nameLabel;
	public UILabel classLabel;
	public UILabel lvlLabel;
	public UITexture icon;
	public UILabel goldLabel;
	public UILabel hpLabel;
	public UILabel staminaLabel;
	public UILabel[] attributeLabel;
	public UIControllerKeys donateKey;
	public UILabel inventoryLabel;

	[InspectorNote("Gifts", "")]
	public bool noteGifts;
	public GameObject giftRoot;
	public UILootShrineGiftIcon[] giftIcons;
	public UILabel giftDetails;
	public UIControllerKeys giftStarterKey;

	[InspectorNote("Option root", "")]
	public bool noteOptionRoot;
	public GameObject optionRoot;
	public GameObject[] optionButtonRoots;
	public UILabel[] optionLabels;
	public UIControllerKeys starterKey;

	private Gift selectedGift;

	[InspectorNote("PositionTargets", "")]
	public bool notePositionTargets;
	public Transform donateItemTarget;
	public Transform inventoryItemTarget;
	public Transform stashItemTarget;

	/// <summary>
	/// Character slot the shrine was last opened for. It stays -1 until the first open, and
	/// closing, the help display and the move checks all index by it, so Toggle(false) relies on an
	/// earlier open.
	/// </summary>
	public int cachedCID = -1;

	public bool charactersDirty = true;

	public bool open;
	public AudioSource shrineAudio;

	private bool lTrigger;
	private bool rTrigger;
	public Character selectedCharacter;
	/// <summary>
	/// Copied from the opening slot's character in Toggle; all input handling, and which buttons
	/// and hints show, depend on this and inputMode.
	/// </summary>
	public int controllerID;
	public InputMode inputMode;
	private InputHelpData helpData;
	private InputHelpData helpDataStash;
	private InputHelpData helpDataShrine;
	private List<Gift> availableGifts = new List<Gift>();
	/// <summary>
	/// Time before which AllowMouseContainerChanging reports false; OnPrimaryInput pushes it 0.25 s
	/// ahead on every primary click.
	/// </summary>
	private float containerBlockTime;

	[InspectorNote("Controller Icons", "")]
	public bool noteControllerIcons;
	public UIGamepadIconSwitcherForce[] controllerIcons;
	/// <summary>
	/// Time of the last right-stick page change, used for a one-second cooldown; Update resets it
	/// to 0 whenever the stick reads exactly zero, so a fresh push acts at once.
	/// </summary>
	private float lastStickCycle;

	/// <summary>
	/// Highest tier whose threshold the selected character's progress meets, recomputed by
	/// PopulateDonationDetails; OnClickedPray reads it to decide which threshold to spend.
	/// </summary>
	public RewardStage currentRewardStage;

	/// <summary>
	/// Gold thresholds for the selected character's current reward stage, filled by
	/// PopulateDonationDetails and reused by OnClickedPray as the amount deducted for the spent
	/// tier.
	/// </summary>
	private int bronze, silver, gold, platinum;
	/// <summary>
	/// Slider positions where each tier starts. The bar is split piecewise: 0 to the bronze mark
	/// below bronze, then bronze to silver mark, silver to gold mark, and gold mark to 1.
	/// </summary>
	private float goldSliderMark = 0.7f;
	private float silverSliderMark = 0.4f;
	private float bronzeSliderMark = 0.14f;

	/// <summary>
	/// Zero-based page of the inventory grid; OnCycleTabLeft and OnCycledTabRight change it freely
	/// and PopulateCharacterInventory clamps it to the pages that exist.
	/// </summary>
	private int currentTab;
	private bool canTabRight;
	/// <summary>
	/// Icon being donated while a confirmation box is open; OnSecondaryInput sets it and the Sell
	/// methods read it when the box answers.
	/// </summary>
	private UILootShrineInventoryIcon cachedIcon;

	/// <summary>
	/// Last instance to run Awake, used as the global access point by other code.
	/// </summary>
	public static UILootShrine inst = null;

	public bool AllowMouseContainerChanging
	{
		// Mouse clicks may switch containers only after the click block window has passed and
		// while no gift choice is in progress.
		get { return Time.time > containerBlockTime && !giftContainer.hasFocus; }
	}

	public void Awake ()
	{
		// Registers the singleton and builds the three help sets UIControllerDisplay shows: the
		// inventory set, the stash set (whose A and shift-click move items the other way and whose
		// LT replaces RT), and a short set used while picking gifts.
		UILootShrine.inst = this;

		helpData = new InputHelpData();
		helpData.AddGamepadEntry(GamePadInput.A, "MOVE TO STASH");
		helpData.AddGamepadEntry(GamePadInput.X, "DONATE");
		helpData.AddGamepadEntry(GamePadInput.LEFTSTICK, "LOCK ITEM");
		helpData.AddGamepadEntry(GamePadInput.BUMPERS, "SWITCH CHARACTER");
		helpData.AddGamepadEntry(GamePadInput.RT, "SWITCH STASH");
		helpData.AddGamepadEntry(GamePadInput.B, "BACK");
		helpData.AddMouseEntry(null, "lmb", "LOCK/UNLOCK PREVIEW");
		helpData.AddMouseEntry("SHIFT", "lmb", "MOVE TO STASH");
		helpData.AddMouseEntry("CTRL", "lmb", "DONATE");
		helpData.AddMouseEntry("ALT", "lmb", "LOCK ITEM");
		helpData.AddMouseEntry("TAB", null, "BACK");

		helpDataStash = new InputHelpData();
		helpDataStash.AddGamepadEntry(GamePadInput.A, "MOVE TO INVENTORY");
		helpDataStash.AddGamepadEntry(GamePadInput.X, "DONATE");
		helpDataStash.AddGamepadEntry(GamePadInput.LEFTSTICK, "LOCK ITEM");
		helpDataStash.AddGamepadEntry(GamePadInput.BUMPERS, "SWITCH CHARACTER");
		helpDataStash.AddGamepadEntry(GamePadInput.LT, "SWITCH TO INVENTORY");
		helpDataStash.AddGamepadEntry(GamePadInput.B, "BACK");
		helpDataStash.AddMouseEntry(null, "lmb", "LOCK/UNLOCK PREVIEW");
		helpDataStash.AddMouseEntry("SHIFT", "lmb", "MOVE TO INVENTORY");
		helpDataStash.AddMouseEntry("CTRL", "lmb", "DONATE");
		helpDataStash.AddMouseEntry("ALT", "lmb", "LOCK ITEM");
		helpDataStash.AddMouseEntry("TAB", null, "BACK");

		helpDataShrine = new InputHelpData();
		helpDataShrine.AddGamepadEntry(GamePadInput.DPAD_LR, "NAVIGATE");
		helpDataShrine.AddGamepadEntry(GamePadInput.A, "SELECT");
	}

	private void Start ()
	{
		// Clears the gift text and turns off the gift masking colliders so the inventory stays
		// clickable until a gift choice begins, then hides the panels so the first open can slide
		// them in.
		giftDetails.text = string.Empty;

		for(int i = 0; i < giftContainerColliders.Length; i++)
		{
			giftContainerColliders[i].SetActive(false);
		}

		SetOffScreenPositions();
	}

	private void SetOffScreenPositions ()
	{
		// These positions and alphas equal the end values of the closing tween, so every open
		// starts from the same hidden layout.
		rootLeft.localPosition = new Vector3(-260, -306, 0);
		rootRight.localPosition = new Vector3(860, 0, 0);
		rootPanel.alpha = 0.0f;
		rootLeftPanel.alpha = 0.0f;
		rootRightPanel.alpha = 0.0f;
	}

	private void AnimatePanel (bool state)
	{
		// Input stays blocked until the rootLeft tween finishes and runs OnOpenedShrine or
		// OnClosedShrine; only that tween carries a completion callback, so it alone ends the
		// block.
		IC.inst.BlockInput = true;

		if(state)
		{
			// Opening slides for 0.6 s with ease-out while the fades finish at 0.4 s; closing
			// slides for 0.4 s with ease-in and fades in 0.3 s, so the panels are invisible before
			// they stop moving.
			Go.to(rootLeft, 0.6f, new GoTweenConfig().localPosition(new Vector3(600, -306, 0)).setEaseType(GoEaseType.QuadOut).onComplete(OnOpenedShrine));
			Go.to(rootRight, 0.6f, new GoTweenConfig().localPosition(new Vector3(0, 0, 0)).setEaseType(GoEaseType.QuadOut));
			TweenAlpha.Begin(rootPanel.cachedGameObject, 0.4f, 1.0f);
			TweenAlpha.Begin(rootLeftPanel.cachedGameObject, 0.4f, 1.0f);
			TweenAlpha.Begin(rootRightPanel.cachedGameObject, 0.4f, 1.0f);
		}
		else
		{
			Go.to(rootLeft, 0.4f, new GoTweenConfig().localPosition(new Vector3(-260, -306, 0)).setEaseType(GoEaseType.QuadIn).onComplete(OnClosedShrine));
			Go.to(rootRight, 0.4f, new GoTweenConfig().localPosition(new Vector3(860, 0, 0)).setEaseType(GoEaseType.QuadIn));
			TweenAlpha.Begin(rootPanel.cachedGameObject, 0.3f, 0.0f);
			TweenAlpha.Begin(rootLeftPanel.cachedGameObject, 0.3f, 0.0f);
			TweenAlpha.Begin(rootRightPanel.cachedGameObject, 0.3f, 0.0f);
		}
	}

	private void Update ()
	{
		// Input is read only while the shrine root is active and no alert box is open, so a
		// confirmation dialog takes all input until it closes.
		if(root.activeInHierarchy)
		{
			if(UIAlertBox.inst.open)
				return;

			if(inputMode == InputMode.Mouse)
			{
				// Keyboard shortcuts are ignored while a gift is being chosen, so the selected
				// character cannot change under an open gift choice.
				if(!giftContainer.hasFocus)
				{
					if(Input.GetKeyUp(KeyCode.LeftArrow))
						CycleSelectedCharacterLeft();
					else if(Input.GetKeyUp(KeyCode.RightArrow))
						CycleSelectedCharacterRight();
					else if(IC.inst.GetKeyUp(KBAction.Inventory) || Input.GetKeyUp(KeyCode.Escape))
					{
						Toggle(false, cachedCID);
						MenuManager.inst.blockedInput = 0.1f;
					}
				}
			}
			else if(inputMode == InputMode.Controller)
			{
				// B closes the shrine outside a gift choice. During a gift choice it cancels only
				// when focus is off the gift icons, which is the case on the option buttons shown
				// after OnClickedGift; B on a gift icon itself does nothing.
				if(IC.inst.GetInputUp(controllerID, GamePadInput.B))
				{
					if(!giftContainer.hasFocus)
						Toggle(false, cachedCID);
					else
					{
						bool er = false;

						for(int i = 0; i < giftIcons.Length; i++)
						{
							if(giftContainer.currentControl == giftIcons[i].keys)
							{
								er = true;
							}
						}

						if(!er)
							OnClickedCancel();
					}
				}

				float axisX = IC.inst.GetAxisX(controllerID, Sticks.Right);

				// The right stick pages the inventory grid only while the inventory container has
				// focus. A push beyond 0.5 either way pages once and then waits a second; the
				// negative side calls OnCycledTabRight and the positive side OnCycleTabLeft.
				if(inventoryContainer.hasFocus)
				{
					if(lastStickCycle + 1.0f < Time.time)
					{
						if(Mathf.Abs(axisX) > 0.5f)
						{
							lastStickCycle = Time.time;

							if(axisX < 0)
								OnCycledTabRight();
							else
								OnCycleTabLeft();
						}
					}

					if(axisX == 0)
						lastStickCycle = 0;
				}

				if(!giftContainer.hasFocus)
				{
					if(IC.inst.GetInputUp(controllerID, GamePadInput.RB))
						CycleSelectedCharacterRight();
					else if(IC.inst.GetInputUp(controllerID, GamePadInput.LB))
						CycleSelectedCharacterLeft();
					else if(IC.inst.GetInputUp(controllerID, GamePadInput.Y) && !giftContainer.hasFocus)
						OnClickedPray();

					// Triggers act on release: the previous frame's pressed state is kept in
					// lTrigger and rTrigger, and a pressed-to-released change moves focus, LT to
					// the inventory and RT to the stash. The stored states update only outside a
					// gift choice.
					bool LT = IC.inst.GetLeftTrigger(controllerID) > 0.0f;
					bool RT = IC.inst.GetRightTrigger(controllerID) > 0.0f;

					if(lTrigger && !LT)
						MoveControllerToInventory();
					else if(rTrigger && !RT)
						MoveControllerToStash();

					lTrigger = LT;
					rTrigger = RT;
				}

				// Pulses the focused container's background alpha between 0.33 and 1.33, rising
				// and falling once per second.
				UIContainer container = GamepadManager.inst.GetUIContainer(controllerID);

				if(container != null && container.background != null)
				{
					container.background.alpha = Mathf.PingPong(Time.time * 2.0f, 1.0f) + 0.33f;
				}
			}
		}
	}

	/// <summary>
	/// Switches the gamepad to the stash only when the inventory currently has focus, and swaps in
	/// the stash help set; from any other container it does nothing.
	/// </summary>
	private void MoveControllerToStash ()
	{
		if(inventoryContainer.hasFocus)
		{
			GamepadManager.inst.SetUIContainer(GM.theCharacters[cachedCID].controllerID, stashContainer);
			helpDataStash.inputType = inputMode;
			UIControllerDisplay.inst(cachedCID).UpdateDisplay(helpDataStash);
		}
	}

	/// <summary>
	/// Mirror of MoveControllerToStash; it is also called when the stash empties so controller
	/// focus does not stay on an empty grid.
	/// </summary>
	private void MoveControllerToInventory ()
	{
		if(stashContainer.hasFocus)
		{
			GamepadManager.inst.SetUIContainer(GM.theCharacters[cachedCID].controllerID, inventoryContainer);
			helpData.inputType = inputMode;
			UIControllerDisplay.inst(cachedCID).UpdateDisplay(helpData);
		}
	}

	/// <summary>
	/// The cID argument is used only when opening. Closing reuses the cachedCID from that open, as
	/// do the menu-state, back-blocking and input-delay steps below that run in both directions.
	/// </summary>
	public void Toggle (bool state, int cID)
	{
		open = state;

		if(open)
		{
			cachedCID = cID;

			controllerID = GM.theCharacters[cachedCID].controllerID;
			inputMode = GM.theCharacters[cachedCID].inputMode;
			currentUser = UserManager.master;
			// The note about the donate confirmation setting shows only while that confirmation is
			// turned off.
			donationConfirmationInfo.SetActive(!currentUser.s.showDontateConfirm);

			// Every controller icon is switched to the brand of this player's pad before anything
			// is drawn.
			if(controllerIcons != null && controllerIcons.Length > 0)
			{
				int brand = IC.inst.GetControllerBrand(controllerID);

				for(int i = 0; i < controllerIcons.Length; i++)
				{
					controllerIcons[i].ShowIcon(brand);
				}
			}
		}

		GM.inst.SetPlayersMenuState(cachedCID, state);

		GamepadManager.inst.blockBack = state;

		if(GM.theCharacters[cachedCID] != null && GM.theCharacters[cachedCID].controller != null)
			GM.theCharacters[cachedCID].controller.inventoryInputDelay = Time.time + 1.0f;

		if(UISettingsDisplay.inst != null)
			UISettingsDisplay.inst.ShowButton(!state);

		if(state)
		{
			root.SetActive(state);

			// Stash capacity is forced to 28 on every open, and every stash space check in this
			// class compares against it.
			currentUser.stash.stash.capacity = 28;

			int charCount = currentUser.characters.Count;
			// Entries 0 and 1 show only in mouse mode and entries 2 and 3 only in controller mode,
			// each only when the user has more than one character.
			cycleCharacterButtons[0].SetActive(inputMode == InputMode.Mouse && charCount > 1);
			cycleCharacterButtons[1].SetActive(inputMode == InputMode.Mouse && charCount > 1);
			cycleCharacterButtons[2].SetActive(inputMode == InputMode.Controller && charCount > 1);
			cycleCharacterButtons[3].SetActive(inputMode == InputMode.Controller && charCount > 1);

			// The mouse blocker is active only for controller players and is switched off again on
			// close.
			mouseBlocker.SetActive(inputMode == InputMode.Controller);

			// Both preview cards start hidden; SetPreview shows them when an icon with an item is
			// previewed.
			ToggleInventoryCard(0, false);
			ToggleInventoryCard(1, false);

			// Selection starts on the character who opened the shrine; the Populate calls below
			// all read selectedCharacter, so it must be set first.
			selectedCharacter = GM.theCharacters[cachedCID];
			PopulateCharacterInventory();
			PopulateCharacterDetails();
			PopulateStashDetails();
			PopulateDonationDetails();
			PopulateGiftDetails();
			UpdateControllerIcons();

			mkbRoot.SetActive(inputMode == InputMode.Mouse);
			// Focus starts on the inventory grid, matching the inventory help set shown at the end
			// of the open path.
			GamepadManager.inst.SetUIContainer(controllerID, inventoryContainer, true);

			// With a single split-screen character both item displays and both character panels
			// are hidden; otherwise only this slot's item display and panel 0. OnClosedShrine
			// reverses the same branch.
			if(GM.splitScreenChar.Count == 1)
			{
				if(UIItemDisplay.inst(0) != null)
					UIItemDisplay.inst(0).ToggleDisplay(!state);

				if(UIItemDisplay.inst(1) != null)
					UIItemDisplay.inst(1).ToggleDisplay(!state);

				UICharacterPanelMenu.characterPanelsMenu[0].TogglePanel(false);
				UICharacterPanelMenu.characterPanelsMenu[1].TogglePanel(false);
			}
			else
			{
				if(UIItemDisplay.inst(cachedCID) != null)
					UIItemDisplay.inst(cachedCID).ToggleDisplay(!state);

				UICharacterPanelMenu.characterPanelsMenu[0].TogglePanel(false);
			}

			// Snapping back to the hidden layout right before animating makes the slide start from
			// the same place every time.
			SetOffScreenPositions();
			AnimatePanel(true);

			// The flag is cleared before the alert opens, so this notice shows on one open only.
			if(currentUser == UserManager.master && this.currentUser.s.showShrineMessage)
			{
				this.currentUser.s.showShrineMessage = false;
				Debug.LogWarning("Opened loot shrine and we need to show the upgrade message.");
				UIAlertBox.inst.Populate("WE'VE MODIFIED THE LOOT SHRINE TO GIVE EACH CHARACTER THEIR OWN DONATION BAR, UNFORTUNATELY WE'VE HAD TO RESET YOUR CURRENT DONATION LEVEL. YOU HAVE NOT LOST ANY PREVIOUSLY EARNED REWARDS.", null, "OK", null, "IMPORTANT!", true, this.cachedCID);
			}

			helpData.inputType = inputMode;
			UIControllerDisplay.inst(cachedCID).UpdateDisplay(helpData);
		}
		else
		{
			// The panels slide out here, but the root is deactivated only later in OnClosedShrine
			// once the tween ends.
			AnimatePanel(false);
			mouseBlocker.SetActive(false);

			// Characters and stash are saved once on close rather than after each move or
			// donation.
			currentUser.Save_Characters();
			currentUser.Save_Stash();

			// Characters that already hold a backup string have it refreshed from their current
			// state; characters with an empty backup keep it empty.
			for(int i = 0; i < GM.theCharacters.Count; i++)
			{
				if(!string.IsNullOrEmpty(GM.theCharacters[i].backupCharacter))
					GM.theCharacters[i].backupCharacter = Character.Serialize(GM.theCharacters[i]);
			}
		}

		if(shrineAudio != null)
		{
			if(state)
				shrineAudio.Play();
			else
				shrineAudio.Stop();
		}
	}

	public void OnOpenedShrine (AbstractGoTween tween)
	{
		// Ends the input block set by AnimatePanel once the opening slide finishes.
		IC.inst.BlockInput = false;
	}

	/// <summary>
	/// Runs when the closing slide ends: hides the root, releases input and gamepad focus, hides
	/// the help bar, tells the character's controller the shrine closed, and restores the displays
	/// Toggle hid, using the same split-screen branch.
	/// </summary>
	public void OnClosedShrine (AbstractGoTween tween)
	{
		root.SetActive(false);
		IC.inst.BlockInput = false;

		GamepadManager.inst.SetUIContainer(controllerID, null);

		UIControllerDisplay.inst(cachedCID).HideDisplay();

		GM.theCharacters[cachedCID].controller.OnClosedLootShrine();

		if(GM.splitScreenChar.Count == 1)
		{
			UIItemDisplay.inst(0).RePosition(0.0f);
			UIItemDisplay.inst(1).RePosition(0.0f);
			UICharacterPanelMenu.characterPanelsMenu[0].TogglePanel(true);
			UICharacterPanelMenu.characterPanelsMenu[1].TogglePanel(true);
		}
		else
		{
			UICharacterPanelMenu.characterPanelsMenu[0].TogglePanel(true);
			UIItemDisplay.inst(cachedCID).RePosition(0.0f);
		}
	}

	/// <summary>
	/// Losing focus on the shrine's container closes the whole shrine for the cached slot.
	/// </summary>
	public void OnLostContainerFocus ()
	{
		Toggle(false, cachedCID);
	}

	/// <summary>
	/// Moves the selection to the previous character, wrapping from first to last; with three
	/// characters, index 0 becomes -1 and then 2. It returns at once during a gift choice, so the
	/// character cannot change while a gift is pending.
	/// </summary>
	public void CycleSelectedCharacterLeft ()
	{
		if(giftContainer.hasFocus)
			return;

		int currentIndex = currentUser.characters.IndexOf(selectedCharacter);
		currentIndex--;

		if(currentIndex < 0)
			currentIndex = currentUser.characters.Count - 1;

		if(inputMode == InputMode.Mouse && giftContainer.hasFocus)
			containerBlockTime = Time.time + 0.5f;

		selectedCharacter = currentUser.characters[currentIndex];
		// Details are drawn before donation details; PopulateDonationDetails then fetches the new
		// character's thresholds and progress and recomputes currentRewardStage for them.
		PopulateCharacterDetails();
		PopulateCharacterInventory();

		if(giftContainer.hasFocus)
			PopulateGiftDetails();

		PopulateDonationDetails();
	}

	/// <summary>
	/// Same as the left version but wrapping from last to first; with three characters, index 2
	/// becomes 3 and then 0.
	/// </summary>
	public void CycleSelectedCharacterRight ()
	{
		if(giftContainer.hasFocus)
			return;

		int currentIndex = currentUser.characters.IndexOf(selectedCharacter);
		currentIndex++;

		if(currentIndex >= currentUser.characters.Count)
			currentIndex = 0;

		if(inputMode == InputMode.Mouse && giftContainer.hasFocus)
			containerBlockTime = Time.time + 0.5f;

		selectedCharacter = currentUser.characters[currentIndex];
		PopulateCharacterDetails();
		PopulateCharacterInventory();
		PopulateDonationDetails();

		if(giftContainer.hasFocus)
		{
			PopulateGiftDetails();

			if(availableGifts.Contains(selectedGift))
				selectedGift = UpdateOptions(selectedGift);
		}
	}

	/// <summary>
	/// Spends the current tier: its threshold is subtracted from the character's progress and the
	/// matching stat is counted. The tier is only set when progress is at least that threshold, so
	/// progress 450 with a silver threshold of 300 leaves 150.
	/// </summary>
	public void OnClickedPray ()
	{
		if(currentRewardStage == RewardStage.None || giftContainer.hasFocus)
			return;

		switch(currentRewardStage)
		{
			case RewardStage.Bronze:
				selectedCharacter.shrine.goldProgress -= (uint)bronze;
				selectedCharacter.playerStats.bronzes++;
				break;
			case RewardStage.Silver:
				selectedCharacter.shrine.goldProgress -= (uint)silver;
				selectedCharacter.playerStats.silvers++;
				break;
			case RewardStage.Gold:
				selectedCharacter.shrine.goldProgress -= (uint)gold;
				selectedCharacter.playerStats.golds++;
				break;
			case RewardStage.Platinum:
				selectedCharacter.shrine.goldProgress -= (uint)platinum;
				selectedCharacter.playerStats.platinums++;
				break;
			default:
				Debug.Log("No reward stage unlocked! This shouldn't happen!");
				break;
		}

		// Gifts are drawn for the tier being spent before the shrine's reward stage advances;
		// PopulateDonationDetails below then reads the thresholds of the advanced stage.
		availableGifts = ItemProgressManager.inst.GetGifts(currentRewardStage, selectedCharacter);

		for(int i = 0; i < availableGifts.Count; i++)
		{
			if(availableGifts[i].itemType == ItemType.Item)
				Debug.Log(string.Format("Gift {0} - {1}", (i + 1), availableGifts[i].giftType));
			else
				Debug.Log(string.Format("Gift {0} - {1} - {2}", (i + 1), availableGifts[i].giftType, availableGifts[i].itemType));
		}

		selectedCharacter.shrine.IncrementRewardStage();

		// Moving focus to the gift container makes giftContainer.hasFocus true, and that flag
		// gates most other input, shows the masking colliders and disables the donate key in
		// UpdateMaskingColliders.
		GamepadManager.inst.SetUIContainer(controllerID, giftContainer);
		
		if(inputMode == InputMode.Controller)
		{
			helpDataShrine.inputType = inputMode;
			UIControllerDisplay.inst(cachedCID).UpdateDisplay(helpDataShrine);
		}

		// The option buttons stay hidden until a gift is clicked; focus begins on the gift starter
		// key.
		giftContainer.SetCurrentControl(giftStarterKey);
		NGUITools.SetActive(optionRoot, false);

		UpdateMaskingColliders();
		PopulateGiftDetails();
		PopulateDonationDetails();
		UpdateControllerIcons();
	}

	/// <summary>
	/// Grants selectedGift to the selected character. Item gifts are created at the character's
	/// level plus one and need a free backpack slot; with a full bag nothing changes and the gift
	/// stays pending. Bag slot gifts stop adding once capacity reaches 30.
	/// </summary>
	public void OnClickedApply1 ()
	{
		bool charSuccess = false;
		Item gift = null;

		switch(selectedGift.giftType)
		{
			case GiftType.BagSlot:

				if(selectedCharacter.backpack.capacity < 30)
				{
					charSuccess = true;
					selectedCharacter.backpack.capacity++;
				}

				break;
			case GiftType.ExtraordinaryItem:

				gift = Item.GetNewItem(selectedGift.itemType, (selectedCharacter.level + 1), 1, Rarity.Extraordinary);

				if(selectedCharacter.backpack.items.Count < selectedCharacter.backpack.capacity)
				{
					selectedCharacter.AddItemToBackpack(gift);
					charSuccess = true;
				}
				else
				{
					Debug.LogWarning("Not enough space in the bag!");
				}

				break;
			case GiftType.HealthIncrease:

				selectedCharacter.bonusHealth += 5;
				charSuccess = true;
				Debug.Log("Add some permanent health here");

				break;
			case GiftType.LegendaryItem:

				gift = Item.GetNewItem(selectedGift.itemType, (selectedCharacter.level + 1), 1, Rarity.Legendary);

				if(selectedCharacter.backpack.items.Count < selectedCharacter.backpack.capacity)
				{
					selectedCharacter.AddItemToBackpack(gift);
					charSuccess = true;
				}
				else
				{
					Debug.LogWarning("Not enough space in the bag!");
				}

				break;
			case GiftType.RareItem:

				gift = Item.GetNewItem(selectedGift.itemType, (selectedCharacter.level + 1), 1, Rarity.Rare);

				if(selectedCharacter.backpack.items.Count < selectedCharacter.backpack.capacity)
				{
					selectedCharacter.AddItemToBackpack(gift);
					charSuccess = true;
				}
				else
				{
					Debug.LogWarning("Not enough space in the bag!");
				}

				break;
			case GiftType.StaminaIncrease:

				charSuccess = true;
				selectedCharacter.bonusStamina += 5;
				Debug.Log("Add some permanent stamina here");

				break;
			case GiftType.StatPoint:

				charSuccess = true;
				selectedCharacter.pointsToSpend++;

				break;
			case GiftType.ThreeDragonTickets:

				charSuccess = true;
				currentUser.s.dragonTickets += 3;

				break;
		}

		// On success the gift list is emptied, which keeps the gift root hidden in
		// PopulateGiftDetails, and every view a gift can change (stats, bag, stash, progress) is
		// redrawn before focus returns to the inventory.
		if(charSuccess)
		{
			availableGifts = new List<Gift>();
			PopulateGiftDetails();
			PopulateStashDetails();

			// Controller players get the stash preview card back when the stash holds anything,
			// since both cards were hidden when the gifts were shown.
			if(inputMode == InputMode.Controller && currentUser.stash.stash.items.Count > 0)
				ToggleInventoryCard(1, true);

			PopulateCharacterDetails();
			PopulateDonationDetails();
			PopulateCharacterInventory();
			GamepadManager.inst.SetUIContainer(controllerID, inventoryContainer, true);
			helpData.inputType = inputMode;
			UIControllerDisplay.inst(cachedCID).UpdateDisplay(helpData);
			UpdateControllerIcons();
			UpdateMaskingColliders();
		}
	}

	/// <summary>
	/// Second option, used for item gifts: the new item goes to the shared stash when it has space,
	/// again created at the character's level plus one. Bag slot gifts do nothing here. On success
	/// focus returns to the stash grid rather than the inventory.
	/// </summary>
	public void OnClickedApply2 ()
	{
		bool stashSuccess = false;
		Item gift = null;

		switch(selectedGift.giftType)
		{
			case GiftType.BagSlot:

				break;
			case GiftType.ExtraordinaryItem:

				gift = Item.GetNewItem(selectedGift.itemType, (selectedCharacter.level + 1), 1, Rarity.Extraordinary);

				if(currentUser.stash.stash.items.Count < currentUser.stash.stash.capacity)
				{
					currentUser.stash.stash.AddItemToContainer(gift);
					TryAwardStashAchievemnt();
					stashSuccess = true;
				}

				break;
			case GiftType.LegendaryItem:

				gift = Item.GetNewItem(selectedGift.itemType, (selectedCharacter.level + 1), 1, Rarity.Legendary);

				if(currentUser.stash.stash.items.Count < currentUser.stash.stash.capacity)
				{
					currentUser.stash.stash.AddItemToContainer(gift);
					TryAwardStashAchievemnt();
					stashSuccess = true;
				}

				break;
			case GiftType.RareItem:

				gift = Item.GetNewItem(selectedGift.itemType, (selectedCharacter.level + 1), 1, Rarity.Rare);

				if(currentUser.stash.stash.items.Count < currentUser.stash.stash.capacity)
				{
					currentUser.stash.stash.AddItemToContainer(gift);
					TryAwardStashAchievemnt();
					stashSuccess = true;
				}

				break;
		}

		if(stashSuccess)
		{
			availableGifts = new List<Gift>();
			PopulateGiftDetails();
			PopulateStashDetails();
			PopulateCharacterDetails();
			PopulateDonationDetails();
			PopulateCharacterInventory();
			GamepadManager.inst.SetUIContainer(controllerID, stashContainer, true);
			helpData.inputType = inputMode;
			UIControllerDisplay.inst(cachedCID).UpdateDisplay(helpData);
			UpdateControllerIcons();
			UpdateMaskingColliders();
		}
	}

	/// <summary>
	/// Icons 0 and 1 follow only the input mode; every later icon is also hidden during a gift
	/// choice.
	/// </summary>
	private void UpdateControllerIcons ()
	{
		for(int i = 0; i < controllerIcons.Length; i++)
		{
			if(i == 0 || i == 1)
				controllerIcons[i].Show(inputMode == InputMode.Controller);
			else
				controllerIcons[i].Show(inputMode == InputMode.Controller && !giftContainer.hasFocus);
		}
	}

	/// <summary>
	/// Backs out of an option choice: every gift icon is re-enabled and its lock sprite hidden, the
	/// selection is reset to an empty Gift and focus goes to the first gift, while the gift list
	/// itself stays pending.
	/// </summary>
	public void OnClickedCancel ()
	{
		Debug.Log("Picked cancel");

		for(int i = 0; i < giftIcons.Length; i++)
		{
			giftIcons[i].keys.SetDisabled(false);
			NGUITools.SetActive(giftIcons[i].lockSprite, false);
		}

		selectedGift = new Gift();
		giftContainer.SetCurrentControl(giftIcons[0].keys);
		HideOptions();
	}

	/// <summary>
	/// In charge of displaying the option between two gifts, as well as who the gift is going to
	/// </summary>
	public void DisplayTwoOptions (string option1, string option2)
	{
		optionRoot.SetActive(true);

		NGUITools.SetActive(optionButtonRoots[0], true);
		NGUITools.SetActive(optionButtonRoots[1], true);
		NGUITools.SetActive(optionButtonRoots[2], true);

		optionLabels[0].text = option1;
		optionLabels[1].text = option2;

		// The third button root sits lower with two options (y -390) than with one (y -340).
		optionButtonRoots[2].transform.localPosition = new Vector3(0, -390, 0);
	}

	public void DisplaySingleOption (string option)
	{
		optionRoot.SetActive(true);

		NGUITools.SetActive(optionButtonRoots[0], true);
		NGUITools.SetActive(optionButtonRoots[1], false);
		NGUITools.SetActive(optionButtonRoots[2], true);

		optionLabels[0].text = option;
		optionButtonRoots[2].transform.localPosition = new Vector3(0, -340, 0);
	}

	public void HideOptions ()
	{
		optionRoot.SetActive(false);
	}

	/// <summary>
	/// Colliders are on only while the gift container has focus, and the donate key is disabled for
	/// that time; the pray, apply and gift-click paths call this after they change focus.
	/// </summary>
	private void UpdateMaskingColliders ()
	{
		for(int i = 0; i < giftContainerColliders.Length; i++)
		{
			NGUITools.SetActive(giftContainerColliders[i], giftContainer.hasFocus);
		}

		donateKey.SetDisabled(giftContainer.hasFocus);
	}

	/// <summary>
	/// With gifts pending it shows the gift root, re-enables all gift keys, fills one icon per gift
	/// (so there must be at least as many icons as gifts), hides both preview cards and sets the
	/// current control again. With no gifts it only hides the root.
	/// </summary>
	public void PopulateGiftDetails ()
	{
		NGUITools.SetActive(giftRoot, availableGifts.Count > 0);

		if(availableGifts.Count > 0)
		{
			for(int i = 0; i < giftIcons.Length; i++)
			{
				giftIcons[i].keys.SetDisabled(false);
			}

			for(int i = 0; i < availableGifts.Count; i++)
			{
				giftIcons[i].Populate(availableGifts[i]);
			}

			for(int i = 0; i < inventoryCards.Length; i++)
			{
				ToggleInventoryCard(i, false);
			}

			giftContainer.SetCurrentControl(giftContainer.currentControl);
		}
	}

	/// <summary>
	/// Only ids 0 (inventory side) and 1 (stash side) are handled; any other id is ignored.
	/// </summary>
	public void ToggleInventoryCard (int id, bool state)
	{
		if(id > -1 && id < 2)
		{
			inventoryCards[id].gameObject.SetActive(state);
			inventoryLines[id].gameObject.SetActive(state);
		}
	}

	/// <summary>
	/// Moves all of the selected character's gold into shrine progress at once; item donations add
	/// their value later, in OnCompletedDonate.
	/// </summary>
	public void OnClickedDonate ()
	{
		Debug.Log(string.Format("Donating {0} from {1}", selectedCharacter.gold, selectedCharacter.name));
		selectedCharacter.shrine.goldProgress += selectedCharacter.gold;
		selectedCharacter.gold = 0;

		PopulateCharacterDetails();
		PopulateDonationDetails();
	}

	/// <summary>
	/// Stores the clicked gift, shows its options, moves focus to the option buttons and disables
	/// every gift icon so only an option or a cancel can follow.
	/// </summary>
	public void OnClickedGift (Gift gift)
	{
		selectedGift = gift;
		gift = UpdateOptions(gift);

		giftContainer.SetCurrentControl(starterKey);

		UpdateMaskingColliders();

		for(int i = 0; i < giftIcons.Length; i++)
		{
			giftIcons[i].keys.SetDisabled(true);
		}
	}

	/// <summary>
	/// Shows one option for gifts that can only go to the character or the user and two for item
	/// gifts, whose second text names the stash. The gift is returned unchanged.
	/// </summary>
	private Gift UpdateOptions (Gift gift)
	{
		switch(gift.giftType)
		{
			case GiftType.BagSlot:
				DisplaySingleOption(string.Format("ADD BAG SLOT TO {0}", selectedCharacter.name));
				break;
			case GiftType.ExtraordinaryItem:
				DisplayTwoOptions(string.Format("ADD EXTRAORDINARY {0} TO {1}'S INVENTORY", gift.itemType, selectedCharacter.name).ToUpper(),
				                  string.Format("ADD EXTRAORDINARY {0} TO THE STASH", gift.itemType).ToUpper());
				break;
			case GiftType.HealthIncrease:
				DisplaySingleOption(string.Format("ADD +5HP TO {0}", selectedCharacter.name));
				break;
			case GiftType.LegendaryItem:
				DisplayTwoOptions(string.Format("ADD LEGENDARY {0} TO {1}'S INVENTORY", gift.itemType, selectedCharacter.name).ToUpper(),
				                  string.Format("ADD LEGENDARY {0} TO THE STASH", gift.itemType).ToUpper());
				break;
			case GiftType.RareItem:
				DisplayTwoOptions(string.Format("ADD RARE {0} TO {1}'S INVENTORY", gift.itemType, selectedCharacter.name).ToUpper(),
				                  string.Format("ADD RARE {0} TO THE STASH", gift.itemType).ToUpper());
				break;
			case GiftType.StaminaIncrease:
				DisplaySingleOption(string.Format("ADD +5 STAMINA TO {0}", selectedCharacter.name));
				break;
			case GiftType.StatPoint:
				DisplaySingleOption(string.Format("ADD A STAT POINT TO {0}", selectedCharacter.name));
				break;
			case GiftType.ThreeDragonTickets:
				DisplaySingleOption("ADD THREE DRAGON TICKETS");
				break;
		}

		return gift;
	}

	/// <summary>
	/// Bag and equipped items share one lock slot, stash items have their own, and any other source
	/// has none.
	/// </summary>
	public Item GetLock (ItemSource source)
	{
		if(source == ItemSource.Bag || source == ItemSource.Equipped)
			return lockedInventoryItem;
		else if(source == ItemSource.Stash)
			return lockedStashItem;
		else
			return null;
	}

	public bool HasLock (ItemSource source)
	{
		if(source == ItemSource.Bag || source == ItemSource.Equipped)
			return lockedInventoryItem != null;
		else if(source == ItemSource.Stash)
			return lockedStashItem != null;
		else
			return false;
	}

	/// <summary>
	/// Toggles the preview lock on the icon's side: clicking the locked item again clears it, and
	/// clicking another moves the lock to it. Any icon still showing the previous locked item is
	/// un-highlighted, which also covers the unlock case. Icons from any container other than the
	/// inventory count as stash, and a null icon does nothing.
	/// </summary>
	public void ChangeLockedIcon (UILootShrineInventoryIcon newIcon)
	{
		if(newIcon != null)
		{
			if(newIcon.keys.parentContainer == inventoryContainer)
			{
				Item oldLock = lockedInventoryItem;

				if(lockedInventoryItem == newIcon.cachedItem)
					lockedInventoryItem = null;
				else
					lockedInventoryItem = newIcon.cachedItem;

				inventoryContainer.SetCurrentControl(newIcon.keys);

				if(oldLock != null)
				{
					for(int i = 0; i < inventoryIcons.Length; i++)
					{
						if(inventoryIcons[i].cachedItem == oldLock)
							inventoryIcons[i].OnHighlightStateChange(false);
					}
				}
			}
			else
			{
				Item oldLock = lockedStashItem;

				if(lockedStashItem == newIcon.cachedItem)
					lockedStashItem = null;
				else
					lockedStashItem = newIcon.cachedItem;

				stashContainer.SetCurrentControl(newIcon.keys);

				if(oldLock != null)
				{
					for(int i = 0; i < stashIcons.Length; i++)
					{
						if(stashIcons[i].cachedItem == oldLock)
							stashIcons[i].OnHighlightStateChange(false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Fills stash icons up to the stash's contains count and empties the rest. setKey ends on the
	/// last filled icon, so focus left on a now-disabled slot moves there. In mouse mode focus
	/// follows the locked stash item. The focused control, or else the default one, is then
	/// hovered.
	/// </summary>
	public void PopulateStashDetails ()
	{
		UIControllerKeys setKey = null;

		for(int i = 0; i < stashIcons.Length; i++)
		{
			if(i < currentUser.stash.stash.contains)
			{
				stashIcons[i].Populate(currentUser.stash.stash.items[i], this, i, ItemSource.Stash);
				setKey = stashIcons[i].keys;

				if(inputMode == InputMode.Mouse && currentUser.stash.stash.items[i] == lockedStashItem)
					stashContainer.SetCurrentControl(stashIcons[i].keys);
			}
			else
				stashIcons[i].Populate(null, this, i, ItemSource.Stash);
		}

		if(stashContainer.currentControl != null && stashContainer.currentControl.disabled && setKey != null)
			stashContainer.SetCurrentControl(setKey);

		if(stashContainer.currentControl != null)
			stashContainer.currentControl.OnHover(true);
		else if(stashContainer.defaultControl != null)
			stashContainer.defaultControl.OnHover(true);

		// An empty stash clears the stash preview card and hides its line.
		if(currentUser.stash.stash.items.Count == 0)
		{
			inventoryCards[1].Populate(null, null, null);
			NGUITools.SetActive(inventoryLines[1].gameObject, false);
		}
	}

	public void PopulateCharacterDetails ()
	{
		nameLabel.text = selectedCharacter.name;
		classLabel.text = selectedCharacter.charClass.ToString().ToUpper();
		lvlLabel.text = selectedCharacter.level.ToString();
		goldLabel.text = string.Format("[ffc900]{0}", selectedCharacter.gold);
		hpLabel.text = selectedCharacter.GetTotalHealth(null).ToString();
		staminaLabel.text = ((int)selectedCharacter.GetMaxStamina(null)).ToString();

		// UpdateWorkingStats runs before the attribute loop so stats and itemOnly are current; the
		// health and stamina labels above are read before it.
		selectedCharacter.UpdateWorkingStats();

		// Labels follow StatType order, so entry i shows stat (StatType)i. An item bonus above
		// zero is appended after the base value, so 12 base with 3 from items reads 12 then +3.
		for(int i = 0; i < attributeLabel.Length; i++)
		{
			int value1 = selectedCharacter.stats.Get((StatType)i);
			int value2 = selectedCharacter.itemOnly.Get((StatType)i);

			if(value2 > 0)
				attributeLabel[i].text = string.Format("{0}[999999]+{1}", value1, value2);
			else
				attributeLabel[i].text = value1.ToString();
		}

		// Thumbnails are keyed by the character's index in the user's list. Without one, a class
		// icon picked by gender is used, and a class outside the four cases keeps the previous
		// texture.
		int characterID = currentUser.characters.IndexOf(selectedCharacter);

		if(currentUser.characterThumbs.ContainsKey(characterID))
		{
			icon.mainTexture = currentUser.characterThumbs[characterID];
		}
		else
		{
		
			switch(selectedCharacter.charClass)
			{
				case Classes.Fighter:
					if(selectedCharacter.charGender == Gender.MALE)
						icon.mainTexture = CharacterClassSelect.inst.classIconFighter;
					else
						icon.mainTexture = CharacterClassSelect.inst.classIconFighterF;
					break;
				case Classes.FireLord:
					if(selectedCharacter.charGender == Gender.MALE)
						icon.mainTexture = CharacterClassSelect.inst.classIconFiremage;
					else
						icon.mainTexture = CharacterClassSelect.inst.classIconFiremageF;
					break;
				case Classes.IceWizard:
					if(selectedCharacter.charGender == Gender.MALE)
						icon.mainTexture = CharacterClassSelect.inst.classIconIceWizzard;
					else
						icon.mainTexture = CharacterClassSelect.inst.classIconIceWizzardF;
					break;
				case Classes.Rogue:
					if(selectedCharacter.charGender == Gender.MALE)
						icon.mainTexture = CharacterClassSelect.inst.classIconRogue;
					else
						icon.mainTexture = CharacterClassSelect.inst.classIconRogueF;
					break;
			}
		}

		// Focus leaves the donate key when the character has no gold to donate.
		if(inventoryContainer.currentControl == donateKey && selectedCharacter.gold == 0)
			inventoryContainer.SetCurrentControl(inventoryIcons[0].keys);

		StartCoroutine(DelayDonateDisable(selectedCharacter.gold == 0));
	}

	/// <summary>
	/// Waits two frames before applying the donate key's disabled state; the state is captured when
	/// PopulateCharacterDetails starts the coroutine, so overlapping calls each apply their own
	/// value in order.
	/// </summary>
	private IEnumerator DelayDonateDisable (bool state)
	{
		yield return null;
		yield return null;

		donateKey.SetDisabled(state);
	}

	/// <summary>
	/// Fetches the four thresholds for the character's reward stage and places progress in the
	/// highest tier it meets. With thresholds 100, 300, 600, 1000 and progress 450: silver,
	/// remainder 600 - 450 = 150, percent (600 - 300 - 150) / 300 = 0.5, slider 0.4 + 0.5 * 0.3 =
	/// 0.55. Progress 50 gives remainder 50 and slider (100 - 50) / 100 * 0.14 = 0.07.
	/// </summary>
	private void PopulateDonationDetails ()
	{
		bronze = 0;
		silver = 0;
		gold = 0;
		platinum = 0;

		ItemProgressManager.inst.GetGoldThresholds((int)selectedCharacter.shrine.rewardStage, out bronze, out silver, out gold, out platinum);
		int goldRemaining = (int)(selectedCharacter.shrine.goldProgress);
		donationLabel.text = goldRemaining.ToString();
		currentRewardStage = RewardStage.None;
		// remainder starts as the distance to bronze and each tier branch below replaces it with
		// the distance to the next tier; the platinum branch leaves it unchanged.
		int remainder = bronze - (int)(selectedCharacter.shrine.goldProgress);
		string label = "NONE";

		// Tiers are tested from the top down, so progress that meets several thresholds gets the
		// highest; the branches read the thresholds as ascending.
		if(goldRemaining >= platinum)
		{
			label = "PLATINUM";
			currentRewardStage = RewardStage.Platinum;
			donationSlider.value = 1;
			rewardInfoLabels[0].text = GetRewardStageText(currentRewardStage);
			rewardInfoLabels[1].text = string.Empty;
		}
		else if(goldRemaining >= gold)
		{
			label = "GOLD";
			remainder = platinum - (int)(selectedCharacter.shrine.goldProgress);
			currentRewardStage = RewardStage.Gold;

			// percent is progress through the gold-to-platinum gap, mapped onto the slider range
			// from goldSliderMark to 1.
			float percent = (float)(platinum - gold - remainder) / (float)(platinum - gold);

			donationSlider.value = goldSliderMark + (percent * (1.0f - goldSliderMark));
			rewardInfoLabels[0].text = GetRewardStageText(RewardStage.Gold);
			rewardInfoLabels[1].text = GetRewardStageText(RewardStage.Platinum);
		}
		else if(goldRemaining >= silver)
		{
			label = "SILVER";
			remainder = gold - (int)(selectedCharacter.shrine.goldProgress);
			currentRewardStage = RewardStage.Silver;

			float percent = (float)(gold - silver - remainder) / (float)(gold - silver);

			donationSlider.value = silverSliderMark + (percent * (goldSliderMark - silverSliderMark));
			rewardInfoLabels[0].text = GetRewardStageText(RewardStage.Silver);
			rewardInfoLabels[1].text = GetRewardStageText(RewardStage.Gold);
		}
		else if(goldRemaining >= bronze)
		{
			label = "BRONZE";
			remainder = silver - (int)(selectedCharacter.shrine.goldProgress);
			currentRewardStage = RewardStage.Bronze;

			float percent = (float)(silver - bronze - remainder) / (float)(silver - bronze);

			donationSlider.value = bronzeSliderMark + (percent * (silverSliderMark - bronzeSliderMark));
			rewardInfoLabels[0].text = GetRewardStageText(RewardStage.Bronze);
			rewardInfoLabels[1].text = GetRewardStageText(RewardStage.Silver);
		}
		else
		{
			donationSlider.value = ((float)(bronze - remainder) / (float)(bronze)) * (bronzeSliderMark);
			rewardInfoLabels[0].text = string.Empty;
			rewardInfoLabels[1].text = GetRewardStageText(RewardStage.Bronze);
		}

		// Stages whose integer value is below 4 show the distance to the next tier; any other
		// stage shows only the top tier line.
		if((int)currentRewardStage < 4)
			currentTierLabel.text = string.Format("[999999]CURRENT TIER [ffffff]{0}\n[999999]NEXT TIER IN [ffffff]{1} [999999]DONATION",
		                                          label,
		                                          remainder);
		else
			currentTierLabel.text = "[999999]CURRENT TIER [ffffff]PLATINUM";
	}

	/// <summary>
	/// A character at 30 bag slots, the cap the bag slot gift stops at, reads from the no-bag text
	/// set. Both arrays are indexed by the stage's integer value, and underscores become line
	/// breaks.
	/// </summary>
	private string GetRewardStageText (RewardStage stage)
	{
		if(selectedCharacter.backpack.capacity == 30)
			return noBagRewardStageText[(int)stage].Replace("_", "\n");
		else
			return rewardStageText[(int)stage].Replace("_", "\n");
	}

	/// <summary>
	/// Lays out one page of the grid. Page 0 starts with all equipped items, then bag items, then
	/// empty slots up to capacity, and icons past capacity are hidden; later pages show bag items
	/// only.
	/// </summary>
	public void PopulateCharacterInventory ()
	{
		UIControllerKeys setKey = null;

		int equippedIndex = 0;
		int bagIndex = 0;

		// Everything fits on one page, so the page resets to 0 before clamping.
		if(selectedCharacter.equippedItems.Count + (selectedCharacter.backpack.items.Count) < inventoryIcons.Length)
			currentTab = 0;

		int totalItems = selectedCharacter.equippedItems.Count + selectedCharacter.backpack.items.Count;
		// Pages hold 36 items, and the count becomes a zero-based last index: 40 items give
		// ceil(40 / 36) = 2 pages, totalTabs = 1, and the label reads 1/2.
		int totalTabs = (int)(Mathf.Ceil((float)totalItems / 36.0f));
		totalTabs--;
		currentTab = Mathf.Clamp(currentTab, 0, totalTabs);

		if(totalTabs > 0)
			tabLabel.text = string.Format("{0}/{1}", (currentTab + 1), (totalTabs + 1));
		else
			tabLabel.text = string.Empty;

		// Mouse mode shows the left and right page buttons by position; controller mode hides them
		// and shows only the stick hint when there is more than one page.
		if(inputMode == InputMode.Mouse)
		{
			rStickButton.SetActive(false);

			if(totalTabs == 0)
			{
				leftTabButton.SetActive(false);
				rightTabButton.SetActive(false);
			}
			else if(currentTab == 0 && totalTabs > 0)
			{
				leftTabButton.SetActive(false);
				rightTabButton.SetActive(true);
			}
			else if(currentTab != 0)
			{
				leftTabButton.SetActive(true);
				rightTabButton.SetActive(currentTab != totalTabs);
			}
		}
		else
		{
			leftTabButton.SetActive(false);
			rightTabButton.SetActive(false);

			if(totalTabs == 0)
				rStickButton.SetActive(false);
			else
				rStickButton.SetActive(true);
		}

		// Bag offset is (icons - equipped) * page: with 36 icons and 8 equipped, page 0 shows bag
		// items 0 to 27 after the equipment and page 1 starts at bag index 28.
		int additionalBagSpace = (inventoryIcons.Length - selectedCharacter.equippedItems.Count) * currentTab;

		for(int i = 0; i < inventoryIcons.Length; i ++)
		{
			if(equippedIndex < selectedCharacter.equippedItems.Count && currentTab == 0)
			{
				setKey = inventoryIcons[i].keys;
				inventoryIcons[i].Populate(selectedCharacter.equippedItems[equippedIndex], this, i, ItemSource.Equipped);
				equippedIndex++;
			}
			else
			{
				if(bagIndex + additionalBagSpace < selectedCharacter.backpack.contains)
				{
					setKey = inventoryIcons[i].keys;
					inventoryIcons[i].Populate(selectedCharacter.backpack.items[bagIndex + additionalBagSpace], this, i, ItemSource.Bag);
					bagIndex++;
				}
				else
				{
					// Past the last item, slots still below capacity are shown empty. bagIndex
					// advances for these too, so the capacity test counts every slot.
					if(bagIndex + additionalBagSpace < selectedCharacter.backpack.capacity)
					{
						inventoryIcons[i].Populate(null, this, i, ItemSource.Bag);
						inventoryIcons[i].gameObject.SetActive(true);
					}
					else
					{
						NGUITools.SetActive(inventoryIcons[i].gameObject, false);
					}

					bagIndex++;
				}
			}
		}

		// If the focused icon became disabled, focus moves to the last filled icon.
		if(inventoryContainer.currentControl != null && inventoryContainer.currentControl.disabled && setKey != null)
			inventoryContainer.SetCurrentControl(setKey);

		if(inventoryContainer.currentControl != null)
			inventoryContainer.currentControl.OnHover(true);
		else if(inventoryContainer.defaultControl != null)
			inventoryContainer.defaultControl.OnHover(true);

		// The count covers bag items only, not equipped ones.
		inventoryLabel.text = string.Format("INVENTORY: {0}/{1}", selectedCharacter.backpack.items.Count, selectedCharacter.backpack.capacity);
	}

	/// <summary>
	/// No preview during a gift choice. Card 0 serves bag and equipped items and card 1 the stash;
	/// the card is populated either way but hidden when the slot is empty.
	/// </summary>
	public void SetPreview (UILootShrineInventoryIcon icon)
	{
		if(giftContainer.hasFocus)
			return;

		if(icon.itemSource == ItemSource.Bag || icon.itemSource == ItemSource.Equipped)
		{
			ToggleInventoryCard(0, icon.cachedItem != null);
			inventoryCards[0].Populate(icon.cachedItem, null, selectedCharacter);
			inventoryLines[0].Populate(icon.transform.localPosition);
		}
		else
		{
			ToggleInventoryCard(1, icon.cachedItem != null);
			inventoryCards[1].Populate(icon.cachedItem, null, selectedCharacter);
			inventoryLines[1].Populate(icon.transform.localPosition);
		}
	}

	/// <summary>
	/// Blocks mouse container switching for 0.25 s and dispatches by source; each handler sends the
	/// item toward the other side of the screen.
	/// </summary>
	public void OnPrimaryInput (UILootShrineInventoryIcon icon)
	{
		containerBlockTime = Time.time + 0.25f;

		if(icon.cachedItem == null)
		{
			Debug.LogError("Item we clicked on is null! This should never happen!");
			return;
		}

		switch(icon.itemSource)
		{
			case ItemSource.Bag:
				ProcessPrimaryInput_Bag(icon);
				break;
			case ItemSource.Equipped:
				ProcessPrimaryInput_Equipped(icon);
				break;
			case ItemSource.Stash:
				ProcessPrimaryInput_Stash(icon);
				break;
		}
	}

	private void ProcessPrimaryInput_Bag (UILootShrineInventoryIcon icon)
	{
		// The space check adds every in-flight icon animation, since an item reaches its
		// destination only when its tween ends. With 27 of 28 stash slots used and one move
		// flying, 27 + 1 is not below 28, so the move is refused. Donations and moves in either
		// direction all count.
		if(currentUser.stash.stash.items.Count + actionQueue.Count < currentUser.stash.stash.capacity)
		{
			lockedInventoryItem = null;

			Debug.Log(string.Format("Moved {0} from {1}'s equipped items and placed it in the stash", icon.cachedItem.itemName, selectedCharacter.name));

			// The item leaves the bag now and the tween callback adds it to the stash; the grid is
			// redrawn at once without it.
			selectedCharacter.backpack.RemoveItem(icon.cachedItem);

			PlayIconMoveAnimation(icon.itemSprite, stashItemTarget.position, 0.5f, OnCompletedMoveToStashFromBag, icon.cachedItem);
			PopulateCharacterInventory();
		}
		else
		{
			Debug.LogWarning("Can't move item to stash, there are no more spaces available");
		}
	}

	/// <summary>
	/// An equipped item can leave only if a bag item for the same slot can replace it. The
	/// alternate right-hand slot is looked up as right hand, the replacement is marked alternate
	/// before equipping so it takes the same slot, and the outgoing item is marked plain right hand
	/// again afterwards.
	/// </summary>
	private void ProcessPrimaryInput_Equipped (UILootShrineInventoryIcon icon)
	{
		if(currentUser.stash.stash.contains + actionQueue.Count < currentUser.stash.stash.capacity)
		{
			EquipmentSlot equipmentSlotToReplace = icon.cachedItem.equipmentSlot;

			Item replacementItem = FindReplacementItem(icon.cachedItem);

			if(replacementItem != null)
			{
				lockedInventoryItem = null;

				if(icon.cachedItem.equipmentSlot == EquipmentSlot.RightHandAlt)
					replacementItem.equipmentSlot = EquipmentSlot.RightHandAlt;

				selectedCharacter.EquipInventoryItem(replacementItem);
				selectedCharacter.backpack.RemoveItem(icon.cachedItem);

				if(icon.cachedItem.equipmentSlot == EquipmentSlot.RightHandAlt)
					icon.cachedItem.equipmentSlot = EquipmentSlot.RightHand;

				Debug.Log(string.Format("Moved {0} from {1}'s equipped items and placed it in the stash. Equipped {2} in it's place.", icon.cachedItem.itemName, selectedCharacter.name, replacementItem.itemName));

				PlayIconMoveAnimation(icon.itemSprite, stashItemTarget.position, 0.5f, OnCompletedMoveToStashFromEquipped, icon.cachedItem);
				PopulateCharacterInventory();
				PopulateCharacterDetails();

				// Weapon visuals refresh only when the selected character is the one standing at
				// the shrine.
				if(GM.theCharacters[cachedCID] == selectedCharacter)
					GM.theCharacters[cachedCID].controller.UpdateWeaponVisuals(false);
			}
			else
			{
				Debug.LogWarning(string.Format("Could not move {0} to the stash as there was no appropriate replacement item.", icon.cachedItem.itemName));
			}
		}
		else
		{
			Debug.LogWarning(string.Format("Could not move {0} to the stash as there was no space for it.", icon.cachedItem.itemName));
		}
	}

	private void ProcessPrimaryInput_Stash (UILootShrineInventoryIcon icon)
	{
		// Same in-flight rule, checked against the selected character's backpack; the item lands
		// with whichever character was selected when the move started, through queuedCharacter.
		if(selectedCharacter.backpack.contains + actionQueue.Count < selectedCharacter.backpack.capacity)
		{
			lockedStashItem = null;
			currentUser.stash.stash.RemoveItem(icon.cachedItem);
			PlayIconMoveAnimation(icon.itemSprite, inventoryItemTarget.position, 0.5f, OnCompletedMoveToInventory, icon.cachedItem);
			PopulateStashDetails();

			// When the last stash item leaves, the stash card hides and a controller player's
			// focus returns to the inventory.
			if(currentUser.stash.stash.items.Count == 0)
			{
				ToggleInventoryCard(1, false);

				if(inputMode == InputMode.Controller)
					MoveControllerToInventory();
			}
		}
		else
		{
			Debug.LogWarning("Can't move item to backpack, there are no more spaces available");
		}
	}

	/// <summary>
	/// Called by the confirmation box or directly with true. It always restores the preview lines
	/// hidden in OnSecondaryInput (the stash line only while the stash holds items); on confirm the
	/// item leaves the bag now and its value is added when the tween ends.
	/// </summary>
	public void SellItemFromBag (bool confirm)
	{
		NGUITools.SetActive(inventoryLines[0].gameObject, true);

		if(currentUser.stash.stash.items.Count > 0)
			NGUITools.SetActive(inventoryLines[1].gameObject, true);

		if(confirm)
		{
			Debug.Log(string.Format("Selling {0} from {1}'s bag for {2}g", cachedIcon.cachedItem.itemName, selectedCharacter.name, cachedIcon.cachedItem.itemValue));

			lockedInventoryItem = null;
			selectedCharacter.backpack.RemoveItem(cachedIcon.cachedItem);
			PlayIconMoveAnimation(cachedIcon.itemSprite, donateItemTarget.position, 0.5f, OnCompletedDonate, cachedIcon.cachedItem);
			PopulateCharacterInventory();
		}

		UIControllerDisplay.inst(cachedCID).UpdateDisplay(helpData);
	}

	/// <summary>
	/// Equipped version. The replacement is searched again at confirmation time, since the bag may
	/// change while the box is open, and nothing is donated when none is found.
	/// </summary>
	public void SellItemFromEquipped (bool confirm)
	{
		NGUITools.SetActive(inventoryLines[0].gameObject, true);

		if(currentUser.stash.stash.items.Count > 0)
			NGUITools.SetActive(inventoryLines[1].gameObject, true);

		if(confirm)
		{
			EquipmentSlot equipmentSlotToReplace = cachedIcon.cachedItem.equipmentSlot;
			Item itemToReplace = cachedIcon.cachedItem;

			Item replacementItem = FindReplacementItem(itemToReplace);

			if(replacementItem != null)
			{
				lockedInventoryItem = null;

				if(equipmentSlotToReplace == EquipmentSlot.RightHandAlt)
					replacementItem.equipmentSlot = EquipmentSlot.RightHandAlt;

				Debug.Log(string.Format("Moved {0} from {1}'s equipped items and sold it for {2}g. Equipped {3} in it's place.", itemToReplace.itemName, selectedCharacter.name, itemToReplace.itemValue, replacementItem.itemName));

				selectedCharacter.EquipInventoryItem(replacementItem);
				selectedCharacter.backpack.RemoveItem(itemToReplace);

				PlayIconMoveAnimation(cachedIcon.itemSprite, donateItemTarget.position, 0.5f, OnCompletedDonate, cachedIcon.cachedItem);
				PopulateCharacterInventory();
				PopulateCharacterDetails();

				if(GM.theCharacters[cachedCID] == selectedCharacter)
					GM.theCharacters[cachedCID].controller.UpdateWeaponVisuals(false);
			}
			else
			{
				Debug.LogWarning(string.Format("Could not sell {0} as there was no appropriate replacement item.", cachedIcon.cachedItem.itemName));
			}
		}

		UIControllerDisplay.inst(cachedCID).UpdateDisplay(helpData);
	}

	/// <summary>
	/// Stash version. Controller focus returns to the inventory when the stash empties; controller
	/// players then get the stash help set and mouse players the inventory one.
	/// </summary>
	public void SellItemFromContainer (bool confirm)
	{
		NGUITools.SetActive(inventoryLines[0].gameObject, true);

		if(currentUser.stash.stash.items.Count > 0)
			NGUITools.SetActive(inventoryLines[1].gameObject, true);

		if(confirm)
		{
			Debug.Log(string.Format("Selling {0} from the stash for {1}g", cachedIcon.cachedItem.itemName, cachedIcon.cachedItem.itemValue));

			lockedInventoryItem = null;
			currentUser.stash.stash.RemoveItem(cachedIcon.cachedItem);
			PlayIconMoveAnimation(cachedIcon.itemSprite, donateItemTarget.position, 0.5f, OnCompletedDonate, cachedIcon.cachedItem);
			PopulateStashDetails();

			if(inputMode == InputMode.Controller && currentUser.stash.stash.items.Count == 0)
				MoveControllerToInventory();
		}

		if(inputMode == InputMode.Controller)
			UIControllerDisplay.inst(cachedCID).UpdateDisplay(helpDataStash);
		else
			UIControllerDisplay.inst(cachedCID).UpdateDisplay(helpData);
	}

	/// <summary>
	/// Flips the item's inventoryLocked flag and redraws the icon; OnSecondaryInput refuses to
	/// donate locked items. Empty slots are ignored.
	/// </summary>
	public void OnLockInput (UILootShrineInventoryIcon icon)
	{
		if(icon.cachedItem != null)
		{
			icon.cachedItem.inventoryLocked = !icon.cachedItem.inventoryLocked;
			icon.Populate(icon.cachedItem, this, 0, icon.itemSource);
		}
	}

	/// <summary>
	/// Donation entry point. Locked items only flash. Bag and stash items ask for confirmation when
	/// the user's setting is on and ShowConfirmBox picks the item; equipped items always ask, and
	/// only when a replacement exists. Preview lines are hidden meanwhile and restored by the Sell
	/// callbacks.
	/// </summary>
	public void OnSecondaryInput (UILootShrineInventoryIcon icon)
	{
		if(icon.cachedItem.inventoryLocked)
		{
			icon.FlashLockIcon();
		}
		else
		{
			switch(icon.itemSource)
			{
				case ItemSource.Bag:

					cachedIcon = icon;

					NGUITools.SetActive(inventoryLines[0].gameObject, false);
					NGUITools.SetActive(inventoryLines[1].gameObject, false);

					if(currentUser.s.showDontateConfirm && ShowConfirmBox(cachedIcon.cachedItem))
						UIAlertBox.inst.Populate(string.Format("ARE YOU SURE YOU WANT TO DONATE\n{0}?\n\nYOU CAN TURN THIS CONFIRMATION OFF IN SETINGS", icon.cachedItem.itemName), "CANCEL", "DONATE", SellItemFromBag, "IMPORTANT!", true, this.cachedCID);
					else
						SellItemFromBag(true);
					break;

				case ItemSource.Equipped:

					Item itemToUnequip = icon.cachedItem;
					Item replacementItem = FindReplacementItem(itemToUnequip);

					if(replacementItem != null)
					{
						cachedIcon = icon;

						NGUITools.SetActive(inventoryLines[0].gameObject, false);
						NGUITools.SetActive(inventoryLines[1].gameObject, false);

						UIAlertBox.inst.Populate(string.Format("YOU HAVE THIS ITEM EQUIPPED!\n\nARE YOU SURE YOU WANT TO DONATE\n{0}?", icon.cachedItem.itemName), "CANCEL", "DONATE", SellItemFromEquipped, "IMPORTANT!", true, this.cachedCID);
					}
					else
					{
						Debug.LogWarning(string.Format("Could not sell {0} as there was no appropriate replacement item.", icon.cachedItem.itemName));
					}

					break;

				case ItemSource.Stash:

					cachedIcon = icon;

					NGUITools.SetActive(inventoryLines[0].gameObject, false);
					NGUITools.SetActive(inventoryLines[1].gameObject, false);

					if(currentUser.s.showDontateConfirm && ShowConfirmBox(cachedIcon.cachedItem))
						UIAlertBox.inst.Populate(string.Format("ARE YOU SURE YOU WANT TO DONATE\n{0}?\n\nYOU CAN TURN THIS CONFIRMATION OFF IN SETINGS", icon.cachedItem.itemName), "CANCEL", "DONATE", SellItemFromContainer, "IMPORTANT!", true, this.cachedCID);
					else
						SellItemFromContainer(true);
					break;
			}
		}
	}

	/// <summary>
	/// Returns the first backpack item for the same slot, with the alternate right hand counted as
	/// right hand, that the character can equip, or null when there is none.
	/// </summary>
	private Item FindReplacementItem (Item itemToReplace)
	{
		EquipmentSlot s = itemToReplace.equipmentSlot;

		if(s == EquipmentSlot.RightHandAlt)
			s = EquipmentSlot.RightHand;

		for(int i = 0; i < selectedCharacter.backpack.items.Count; i++)
		{
			if(selectedCharacter.backpack.items[i].equipmentSlot == s && selectedCharacter.CanEquip(selectedCharacter.backpack.items[i]))
				return selectedCharacter.backpack.items[i];
		}

		return null;
	}

	/// <summary>
	/// A null item never asks; otherwise anything above common rarity asks, as do dragon rings and
	/// timed items.
	/// </summary>
	private bool ShowConfirmBox (Item i)
	{
		if(i == null)
			return false;

		return i.itemRarity > Rarity.Common || i.itemType == ItemType.DragonRing || i.itemType == ItemType.TimedItem;
	}

	/// <summary>
	/// These four lists are parallel queues with one entry per in-flight icon animation. They are
	/// only appended together in PlayIconMoveAnimation and only removed together in
	/// OnCompleteTween, so index 0 of each always refers to the same move.
	/// </summary>
	private List<Action<Item>> actionQueue = new List<Action<Item>>();
	private List<Item> itemQueue = new List<Item>();
	private List<UISprite> spawnedSprites = new List<UISprite>();
	private List<Character> characterQueue = new List<Character>();
	/// <summary>
	/// Character of the move being completed, set by OnCompleteTween just before the callback runs,
	/// so callbacks act on the character selected when the move began even after cycling.
	/// </summary>
	private Character queuedCharacter;

	/// <summary>
	/// Spawns a half-size copy of the source icon under the inventory container, queues the
	/// callback, the item and the current selected character, and tweens the copy to endPos.
	/// </summary>
	public void PlayIconMoveAnimation (UISprite sourceSprite, Vector3 endPos, float duration, Action<Item> callback, Item callbackItem)
	{
		UISprite icon = NGUITools.AddChild(inventoryContainer.gameObject, moveSprite.gameObject).GetComponent<UISprite>();
		NGUITools.SetActive(icon.cachedGameObject, true);

		Transform tran = icon.cachedTransform;
		tran.position = sourceSprite.cachedTransform.position;
		icon.spriteName = sourceSprite.spriteName;
		icon.color = sourceSprite.color;
		icon.SetDimensions((int)(sourceSprite.width * 0.5f), (int)(sourceSprite.height * 0.5f));

		actionQueue.Add(callback);
		itemQueue.Add(callbackItem);
		spawnedSprites.Add(icon);
		characterQueue.Add(selectedCharacter);

		Go.to(tran, duration, new GoTweenConfig()
			.onComplete(OnCompleteTween)
			.position(endPos)
			.setEaseType(GoEaseType.QuadInOut));
	}

	/// <summary>
	/// Always completes the oldest queued move rather than the tween that fired; every caller uses
	/// 0.5 s, so tweens end in start order and the two agree. The callback's own entry is removed
	/// only after it returns, so space checks made during it still count it.
	/// </summary>
	public void OnCompleteTween (AbstractGoTween tween)
	{
		if(actionQueue.Count > 0)
		{
			Destroy(spawnedSprites[0].cachedGameObject);
			spawnedSprites.RemoveAt(0);
			queuedCharacter = characterQueue[0];
			characterQueue.RemoveAt(0);

			actionQueue[0].Invoke(itemQueue[0]);
			actionQueue.RemoveAt(0);
			itemQueue.RemoveAt(0);
		}
	}

	/// <summary>
	/// Adds the item's value to the queued character's progress, counts the sale for that character
	/// and the user, and awards HIGHERPOWER once the user's total reaches 50. The bar redraw reads
	/// the currently selected character.
	/// </summary>
	private void OnCompletedDonate (Item itemToDonate)
	{
		queuedCharacter.shrine.goldProgress += (uint)itemToDonate.itemValue;
		queuedCharacter.playerStats.itemsSold++;
		currentUser.s.globalStats.itemsSold++;
		currentUser.s.globalStats.SyncStats();

		PopulateDonationDetails();

		if(!currentUser.Awarded("HIGHERPOWER") && currentUser.s.globalStats.itemsSold >= 50)
			currentUser.Award("HIGHERPOWER");
	}

	/// <summary>
	/// Both stash callbacks behave the same: add the item, try the stash achievement, redraw the
	/// stash.
	/// </summary>
	private void OnCompletedMoveToStashFromBag (Item itemToMove)
	{
		currentUser.stash.stash.AddItemToContainer(itemToMove);
		TryAwardStashAchievemnt();

		PopulateStashDetails();
	}

	private void OnCompletedMoveToStashFromEquipped (Item itemToMove)
	{
		currentUser.stash.stash.AddItemToContainer(itemToMove);
		TryAwardStashAchievemnt();

		PopulateStashDetails();
	}

	private void OnCompletedMoveToInventory (Item itemToMove)
	{
		queuedCharacter.AddItemToBackpack(itemToMove);
		PopulateCharacterInventory();
	}

	/// <summary>
	/// Awards SAVETHAT the first time an item reaches the stash through this screen.
	/// </summary>
	private void TryAwardStashAchievemnt ()
	{
		if(!currentUser.Awarded("SAVETHAT"))
			currentUser.Award("SAVETHAT");
	}

	/// <summary>
	/// Page changes are not bounds-checked here; PopulateCharacterInventory clamps them.
	/// </summary>
	public void OnCycleTabLeft ()
	{
		currentTab--;
		PopulateCharacterInventory();
	}

	public void OnCycledTabRight ()
	{
		currentTab++;
		PopulateCharacterInventory();
	}
}
