/*
 * Runs a per-player loadout menu: loadout slots on one panel and attacks from the class unlock
 * sequence on the other. Toggle(true, cID) caches the player index, fills slots, attacks and
 * details, takes that controller's UI container, hides item displays and slides the panels in.
 * Toggle(false) slides them out and saves the characters. Slots and attacks call back through
 * inst: SetThisSlot makes the attack list selectable, and an attack click flies its icon into
 * UILoadout_Slots.current. Closing reuses cachedCID, so it relies on an earlier open.
 */
using UnityEngine;

public class UILoadout : MonoBehaviour {
	
	public static UILoadout inst;
	[Header("Cached Items")]
	public UIContainer _container;
	public GameObject root;
	public UIPanel panelMain;
	public UIWidget panelLoadout;
	public Transform transformLoadout;
	public UIWidget panelAttacks;
	public Transform transformAttacks;
	public UIWidget panelDetails;

	public GameObject mkbRoot;
	public GameObject mouseBlocker;

	private bool open;

	[Header("User & Player Items")]
	public User currentUser;
	public Character selectedCharacter;
	/// <summary>
	/// Player index from the last open; it stays -1 until Toggle(true) runs, and every close path
	/// indexes with it.
	/// </summary>
	public int cachedCID = -1;
	public int controllerID;
	public InputMode inputMode;
	public UIGamepadIconSwitcherForce[] controllerIcons;

	[Header("Attacks & Loadout")]
	public UILoadout_Slots[] _slots;
	public UILoadout_Attacks[] _attacks;
	public UISprite _iconA;
	public UISprite _iconB;

	[Header("Character Details")]
	public UITexture charImage;
	public UISprite charBackground;
	public UILabel charName;
	public UILabel charLevel;
	public UILabel charClass;

	[Header("Attack Details")]
	public UIWidget detailsBack;
	public UISprite detailsIcon;
	public UILabel detailsName;
	public UILabel detailsCost;
	public UILabel detailsInfo;
	public UISprite[] delatilsManaDots;
	public Color manaColorOn;
	public Color manaColorOff;
	public GameObject arrowUp, arrowDown;

	private InputHelpData helpData;
	private InputHelpData helpDataAttacks;

	/// <summary>
	/// Control that had focus before SetThisSlot moved focus onto an attack; it is restored when
	/// the slot is deselected on a controller.
	/// </summary>
	private UIControllerKeys cachedKey;

	/// <summary>
	/// Slots whose icon is hidden while flying icon A or B travels to them; SwitchIconA and
	/// SwitchIconB restore and clear them.
	/// </summary>
	private UILoadout_Slots iconA_slot;
	private UILoadout_Slots iconB_slot;

	void Awake() {
		inst = this;
		ResetAnimatePos();
		helpData = new InputHelpData();
		helpData.AddGamepadEntry(GamePadInput.A, "SELECT SLOT");
		helpData.AddGamepadEntry(GamePadInput.DPAD_LR, "CHANGE SLOT");
		helpData.AddGamepadEntry(GamePadInput.B, "BACK");
		helpData.AddMouseEntry(null, "lmb", "SELECT SLOT");

		helpDataAttacks = new InputHelpData();
		helpDataAttacks.AddGamepadEntry(GamePadInput.A, "SELECT ATTACK");
		helpDataAttacks.AddGamepadEntry(GamePadInput.DPAD_LR, "CHANGE ATTACK");
		helpDataAttacks.AddGamepadEntry(GamePadInput.B, "BACK TO SLOTS");
		helpDataAttacks.AddMouseEntry(null, "lmb", "DESELECT SLOT");
		helpDataAttacks.AddMouseEntry(null, "lmb", "SELECT ATTACK");
	}

	private void ResetAnimatePos() {
		panelLoadout.alpha = 0;
		// Loadout parks one screen width plus 50 to the left and attacks the same distance right,
		// e.g. x = -1970 and 1970 on a 1920-wide screen; AnimatePanel tweens both to x 0.
		transformLoadout.localPosition = new Vector3(-(Screen.width + 50), transformLoadout.localPosition.y, 0);

		panelAttacks.alpha = 0;
		transformAttacks.localPosition = new Vector3((Screen.width + 50), transformAttacks.localPosition.y, 0);

		panelDetails.alpha = 0;
	}

	public void Toggle(bool state, int cID) {
		// Only opening sets cachedCID, so a close acts on the player who opened the menu whatever
		// cID is passed.
		open = state;
		if(state) {
			cachedCID = cID;

			controllerID = GM.theCharacters[cachedCID].controllerID;
			inputMode = GM.theCharacters[cachedCID].inputMode;
			currentUser = UserManager.master;

			// set the mouse/keyboard or gamepad icons
			if(controllerIcons != null && controllerIcons.Length > 0) {
				int ident = (int)IC.inst.GetControllerBrand(controllerID);
				for(int i = 0; i < controllerIcons.Length; i++) {
					controllerIcons[i].ShowIcon(ident);
				}
			}

		}
		

		GM.inst.SetPlayersMenuState(cachedCID, state);

		GamepadManager.inst.blockBack = state;

		if(GM.theCharacters[cachedCID] != null && GM.theCharacters[cachedCID].controller != null) {
			GM.theCharacters[cachedCID].controller.inventoryInputDelay = Time.time + 1f;
		}

		if(UISettingsDisplay.inst != null) {
			UISettingsDisplay.inst.ShowButton(!state);
		}

		if (state) {
			selectedCharacter = GM.theCharacters[cachedCID];

			// Content is filled before root is activated; the mouse blocker shows only for
			// controller players and the mouse/keyboard root only for mouse players.
			Populate_Loadout();
			Populate_Attacks();
			Populate_CharacterDetails();

			root.SetActive(state);

			mouseBlocker.SetActive(inputMode == InputMode.Controller);
			mkbRoot.SetActive(inputMode == InputMode.Mouse);

			GamepadManager.inst.SetUIContainer(controllerID, _container);
			_container.SetCurrentControl(_container.defaultControl);
            cachedKey = _container.defaultControl;
            // With one split-screen entry, both item displays and both character menu panels are
            // hidden; otherwise only this player's item display and menu panel 0 are hidden.
            if(GM.splitScreenChar.Count == 1) {
                if(UIItemDisplay.inst(0) != null) {
                    UIItemDisplay.inst(0).ToggleDisplay(!state);
                }
                if(UIItemDisplay.inst(1) != null) {
                    UIItemDisplay.inst(1).ToggleDisplay(!state);
                }

                UICharacterPanelMenu.characterPanelsMenu[0].TogglePanel(false);
                UICharacterPanelMenu.characterPanelsMenu[1].TogglePanel(false);
            } else {
                if (UIItemDisplay.inst(cachedCID) != null) {
                    UIItemDisplay.inst(cachedCID).ToggleDisplay(!state);
                }  

                UICharacterPanelMenu.characterPanelsMenu[0].TogglePanel(false);
            }


			ResetAnimatePos();
			AnimatePanel(true);
		} else { 
			AnimatePanel(false);
			mouseBlocker.SetActive(false);
			// Loadout changes made through SetCharacterAbilityInSlot are saved here; characters
			// with a non-empty backupCharacter then have it re-serialized from their current
			// state.
			currentUser.Save_Characters();

			for (int i = 0; i < GM.theCharacters.Count; i++) {
				if(!string.IsNullOrEmpty(GM.theCharacters[i].backupCharacter)) {
					GM.theCharacters[i].backupCharacter = Character.Serialize(GM.theCharacters[i]);
				}
			}
		}
	}

	private void Populate_CharacterDetails() {
		charName.text = selectedCharacter.name;
		charLevel.text = selectedCharacter.level.ToString();
		charClass.text = selectedCharacter.charClass.ToString().ToUpper();
		// Thumbnails are keyed by the character's index in the user's list. With a thumbnail only
		// the class colour is set; otherwise class and gender pick a built-in icon. A class
		// outside the four cases keeps the previous image and colour.
		int charIndex = currentUser.characters.IndexOf(selectedCharacter);
		if(currentUser.characterThumbs.ContainsKey(charIndex)) {
			charImage.mainTexture = currentUser.characterThumbs[charIndex];
			switch (selectedCharacter.charClass) {
				case Classes.Fighter:
					charBackground.color = CharacterClassSelect.inst.colorClassFighter[0];
					break;

				case Classes.FireLord:
					charBackground.color = CharacterClassSelect.inst.colorClassFiremage[0];
					break;

				case Classes.IceWizard:
					charBackground.color = CharacterClassSelect.inst.colorClassIceWizzard[0];
					break;

				case Classes.Rogue:
					charBackground.color = CharacterClassSelect.inst.colorClassRogue[0];
					break;
			}
		} else {
			switch (selectedCharacter.charClass) {
				case Classes.Fighter:
					charBackground.color = CharacterClassSelect.inst.colorClassFighter[0];
					if (selectedCharacter.charGender == Gender.MALE) {
						charImage.mainTexture = CharacterClassSelect.inst.classIconFighter;
					} else {
						charImage.mainTexture = CharacterClassSelect.inst.classIconFighterF;
					}
					break;

				case Classes.FireLord:
					charBackground.color = CharacterClassSelect.inst.colorClassFiremage[0];
					if (selectedCharacter.charGender == Gender.MALE) { 
						charImage.mainTexture = CharacterClassSelect.inst.classIconFiremage;
					} else { 
						charImage.mainTexture = CharacterClassSelect.inst.classIconFiremageF;
					}
					break;

				case Classes.IceWizard:
					charBackground.color = CharacterClassSelect.inst.colorClassIceWizzard[0];
					if (selectedCharacter.charGender == Gender.MALE) {
						charImage.mainTexture = CharacterClassSelect.inst.classIconIceWizzard;
					} else {
						charImage.mainTexture = CharacterClassSelect.inst.classIconIceWizzardF;
					}
					break;

				case Classes.Rogue:
					charBackground.color = CharacterClassSelect.inst.colorClassRogue[0];
					if (selectedCharacter.charGender == Gender.MALE) {
						charImage.mainTexture = CharacterClassSelect.inst.classIconRogue;
					} else { 
						charImage.mainTexture = CharacterClassSelect.inst.classIconRogueF;
					}
					break;
			}
		}
	}

	private void Populate_Attacks() {
		// Attack i shows upgrade i of the class sequence: reached upgrades get their prefab and
		// equipped state, unreached ones their requiredLevel. Attacks with no upgrade show
		// placeholder levels 0, 5, 10 counted over those attacks only, e.g. six attacks and four
		// upgrades give levels 0 and 5. A null sequence leaves every attack untouched.
		AbilityUnlockSequence aUnlock = ItemProgressManager.inst.GetClassUnlockSequence(selectedCharacter.charClass);
		int fakeLevel = 0;
		if(aUnlock != null) {
			for (int i = 0; i < _attacks.Length; i++) {
				if (aUnlock.upgrades.Count > i && aUnlock.upgrades[i] != null) {
					if (selectedCharacter.level >= aUnlock.upgrades[i].requiredLevel) {
						_attacks[i].Populate(aUnlock.upgrades[i].abilityPrefab, -1, selectedCharacter.IsAbilityInSlot(aUnlock.upgrades[i].unlockedAbility));
					} else {
						_attacks[i].Populate(null, aUnlock.upgrades[i].requiredLevel, false);
					}
				} else {
					_attacks[i].Populate(null, fakeLevel);
					fakeLevel += 5;
				}
			}
		}
	}

	public void UequipAttackAbility(CharacterAbility ab) {
		for (int i = 0; i < _attacks.Length; i++) { 
			_attacks[i].ShutdownEquippedAbility(ab);
		}
	}

	private void Populate_Loadout() {
		// Slot i unlocks at level 5*i. Below that, or with no loadout entry i, the slot is filled
		// empty, e.g. a level 7 character fills slots 0 and 1 and blanks slot 2.
		AbilityUnlockSequence aUnlock = ItemProgressManager.inst.GetClassUnlockSequence(selectedCharacter.charClass);
		int fakeLevel = 0;
		for(int i = 0; i < _slots.Length; i++) {
			if(selectedCharacter.currentLoadout != null && selectedCharacter.currentLoadout.Count > i) {
				if (selectedCharacter.level >= fakeLevel) {
					_slots[i].Populate(aUnlock.GetAbility(selectedCharacter.currentLoadout[i]), fakeLevel, i);
				} else {
					_slots[i].Populate(null, fakeLevel, i);
				}
			} else {
				_slots[i].Populate(null, fakeLevel, i);
			}
			fakeLevel += 5;
		}
	}

	public void SetDetails(CharacterAbility ab, bool top) {
		detailsIcon.spriteName = ab.uiSpriteName;

		detailsName.text = ab.abilityName;
		detailsInfo.text = ab.abilityDescription;
		detailsCost.text = string.Format("[888888]{0} COST [ffffff]{1}[aaaaaa]% ", Character.GetSpecialAttackConsumableString(selectedCharacter.charClass), ab.manaCost);

		// Dot i lights when manaCost reaches 25*(i+1), so a cost of 60 lights the first two dots.
		float manaAmt = 25;
		for(int i = 0; i < delatilsManaDots.Length; i++) {
			delatilsManaDots[i].color = ab.manaCost >= manaAmt ? manaColorOn : manaColorOff;
			manaAmt += 25;
		}

		if(detailsBack.alpha < 1) {
			TweenAlpha.Begin(detailsBack.cachedGameObject, 0.5f, 1f);
		}

		arrowDown.SetActive(top);
		arrowUp.SetActive(!top);
	}

	public void SetThisSlot(UILoadout_Slots slot) {
		// A non-null slot focuses that slot alone and makes attacks selectable; null resets every
		// slot's focus and makes attacks unselectable.
		for (int i = 0; i < _slots.Length; i++) {
			if (slot != null) {
				_slots[i].SetFocus(_slots[i] == slot);
			} else {
				_slots[i].ResetFocus();
			}
		}

		bool grabbed = false;
		for (int j = 0; j < _attacks.Length; j++) {
			_attacks[j].SetSelectable(slot != null);
			// SetSelectable runs first, so key.disabled already reflects the new slot; a
			// controller's focus jumps to the first enabled attack after its current control is
			// saved, and grabbed keeps later attacks from taking it.
			if(slot != null && inputMode == InputMode.Controller && !grabbed && !_attacks[j].key.disabled) {
				cachedKey = _container.currentControl;
				_container.SetCurrentControl(_attacks[j].key);
				grabbed = true;
			}
		}

		// Help prompts switch to the attack set while a slot is chosen and back to the slot set
		// otherwise, typed with the player's input mode.
		if (slot != null) {
			helpDataAttacks.inputType = inputMode;
			UIControllerDisplay.inst(cachedCID).UpdateDisplay(helpDataAttacks, 0f, true);
		} else {
			if(inputMode == InputMode.Controller) {
				_container.SetCurrentControl(cachedKey);
			}
			helpData.inputType = inputMode;
			UIControllerDisplay.inst(cachedCID).UpdateDisplay(helpData, 0f, true);
		}
	}

	/// <summary>
	/// Writes straight into currentLoadout, so slot must be inside its count; the change is saved
	/// when the menu closes.
	/// </summary>
	public void SetCharacterAbilityInSlot(int slot, AbilityType type) {
		selectedCharacter.currentLoadout[slot] = type;
	}

	#region ANIMATE METHODS

	/// <summary>
	/// BlockInput is set before the tweens start and cleared only by OnOpenedLoadout or
	/// OnClosedLoadout, the completion callbacks on the loadout panel's tween.
	/// </summary>
	private void AnimatePanel(bool state) {
		IC.inst.BlockInput = true;
		if(state) {
			Go.to(transformLoadout, 0.6f, new GoTweenConfig().localPosition(new Vector3(0, transformLoadout.localPosition.y, 0)).setEaseType(GoEaseType.QuadOut).onComplete(OnOpenedLoadout));
			Go.to(transformAttacks, 0.6f, new GoTweenConfig().localPosition(new Vector3(0, transformAttacks.localPosition.y, 0)).setEaseType(GoEaseType.QuadOut));

			TweenAlpha.Begin(panelAttacks.cachedGameObject, 0.4f, 1);
			TweenAlpha.Begin(panelLoadout.cachedGameObject, 0.4f, 1);
			TweenAlpha.Begin(panelMain.cachedGameObject, 0.4f, 1);
		} else {
			Go.to(transformLoadout, 0.4f, new GoTweenConfig().localPosition(new Vector3(-(Screen.width + 50), transformLoadout.localPosition.y, 0)).setEaseType(GoEaseType.QuadIn).onComplete(OnClosedLoadout));
			Go.to(transformAttacks, 0.4f, new GoTweenConfig().localPosition(new Vector3((Screen.width + 50), transformAttacks.localPosition.y, 0)).setEaseType(GoEaseType.QuadIn));

			TweenAlpha.Begin(panelMain.cachedGameObject, 0.3f, 0);
			TweenAlpha.Begin(panelLoadout.cachedGameObject, 0.3f, 0);
			TweenAlpha.Begin(panelAttacks.cachedGameObject, 0.3f, 0);
		}
	}

	public void OnOpenedLoadout(AbstractGoTween tween) {
		IC.inst.BlockInput = false;
		helpData.inputType = inputMode;
		UIControllerDisplay.inst(cachedCID).UpdateDisplay(helpData, 0f, true);
	}

	/// <summary>
	/// After the closing slide, deactivates root, releases input and the controller's UI container,
	/// and hides the help display. It then repositions item displays and re-shows menu panels,
	/// following the split-screen branch in Toggle.
	/// </summary>
	public void OnClosedLoadout(AbstractGoTween tween) {
		root.SetActive(false);
		IC.inst.BlockInput = false;
		GamepadManager.inst.SetUIContainer(controllerID, null, false);
		UIControllerDisplay.inst(cachedCID).HideDisplay();
		// hack to make the loadout re-organize itself
		// found out that doing this here is definitly better than right after
		GM.theCharacters[cachedCID].controller.OnClosedLoadout();
        if (GM.splitScreenChar.Count == 1) {

            UIItemDisplay.inst(0).RePosition(0);
            UIItemDisplay.inst(1).RePosition(0);

            UICharacterPanelMenu.characterPanelsMenu[0].TogglePanel(true);
            UICharacterPanelMenu.characterPanelsMenu[1].TogglePanel(true);
        } else {
            UICharacterPanelMenu.characterPanelsMenu[0].TogglePanel(true);
            UIItemDisplay.inst(cachedCID).RePosition(0);
        }
	}

	#endregion
	#region CALLED CONTAINER FUNCTIONS

	/// <summary>
	/// The back button and loss of container focus both close the menu for the cached player.
	/// </summary>
	public void OnB() {
		OnLostContainerFocus();
	}

	public void OnLostContainerFocus() {
		Toggle(false, cachedCID);
	}

	#endregion

	/// <summary>
	/// Returns the first slot whose ability matches ab with ==, or null when none does.
	/// </summary>
	public UILoadout_Slots GetSlotWithAbility(CharacterAbility ab) {
		for(int i = 0; i < _slots.Length; i++) {
			if(_slots[i].ability == ab) {
				return _slots[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Hides the slot's icon while sprite A flies from origin to its centre over 0.4 s; SwitchIconA
	/// then shows the slot icon again, hides sprite A and clears BlockInput.
	/// </summary>
	public void AnimateIconA(string sName, Vector3 origin, UILoadout_Slots slot) {
		IC.inst.BlockInput = true;
		iconA_slot = slot;

		slot._icon.cachedGameObject.SetActive(false);

		_iconA.spriteName = sName;
		_iconA.cachedTransform.position = origin;
		_iconA.cachedGameObject.SetActive(true);
		Go.to(_iconA.cachedTransform, 0.4f, new GoTweenConfig().position(slot._icon.worldCenter).setEaseType(GoEaseType.QuadOut).onComplete(SwitchIconA));
	}

	public void SwitchIconA(AbstractGoTween tween) {
		if(iconA_slot != null) {
			iconA_slot._icon.cachedGameObject.SetActive(true);
			_iconA.cachedGameObject.SetActive(false);
			iconA_slot = null;
		}
		IC.inst.BlockInput = false;
	}

	/// <summary>
	/// Same flight as icon A on a second sprite, but it neither sets nor clears BlockInput.
	/// </summary>
	public void AnimateIconB(string sName, Vector3 origin, UILoadout_Slots slot) {
		iconB_slot = slot;

		slot._icon.cachedGameObject.SetActive(false);

		_iconB.spriteName = sName;
		_iconB.cachedTransform.position = origin;
		_iconB.cachedGameObject.SetActive(true);
		Go.to(_iconB.cachedTransform, 0.4f, new GoTweenConfig().position(slot._icon.worldCenter).setEaseType(GoEaseType.QuadOut).onComplete(SwitchIconB));
	}

	public void SwitchIconB(AbstractGoTween tween) {
		if(iconB_slot != null) {
			iconB_slot._icon.cachedGameObject.SetActive(true);
			_iconB.cachedGameObject.SetActive(false);
			iconB_slot = null;
		}
	}
}
