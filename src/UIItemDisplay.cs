/*
 * Shows a floating prompt over the interactive object a player is near, one display per player
 * slot, registered by id in a static two-entry list. AttachItem sets the target and player, clears
 * the cached camera and the details flag, and switches the dragon and key-hint widgets. While the
 * prompt is visible, LateUpdate calls Position each frame to project the target from the game
 * camera into UI space, then calls Populate. Populate fills labels and sprites once per attachment
 * and keeps the help prompts in step with disableInput. Show and ToggleDisplay fade the panel
 * through a coroutine that can wait first and does nothing while LevelManager reports another UI
 * open. Clearing attachedItem makes LateUpdate hide the prompt, and a split-screen switch clears
 * the cached camera so the next Position chooses again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIItemDisplay : MonoBehaviour {
	/// <summary>
	/// Indexes both the static list and GM.theCharacters, so it must be 0 or 1. It also mirrors the
	/// attribute layout in Populate: 0 lays slots out to the right, any other value to the left.
	/// </summary>
	public int	id;

	// Reference to the object that's attached and the UI component tracking it.
	public InteractiveObject attachedItem;
	/// <summary>
	/// The prompt is shown and hidden by activating this root, not this component's own GameObject,
	/// and it is moved every frame to follow the target.
	/// </summary>
	public Transform		moveRoot;

	public UIPanel			panel;
	public UILabel			itemLabel;
	public UILabel 			rarityLabel;
	public UISprite			itemSprite;

	public Transform		offsetRoot;

	public GameObject[]				helpInfo;
	public UIWidget					kbBack;
	public UILabel					kbLabel;
	public UIWidget[]				widgetInfo;
	/// <summary>
	/// Null means Position must choose a camera from CameraManager again; AttachItem and the
	/// split-screen event both reset it.
	/// </summary>
	Camera							gameCamera;
	public Camera		uiCamera;
	/// <summary>
	/// Set once Populate has filled the labels for the current target. AttachItem and
	/// ToggleDisplay(true) clear it so the next LateUpdate rebuilds the content.
	/// </summary>
	bool				detailsSet;
	Character			thePlayer;

	/// <summary>
	/// Awake overwrites the slot for its id, so a later display with the same id replaces the
	/// earlier one.
	/// </summary>
	public static UIItemDisplay[]	list = new UIItemDisplay[2];
	/// <summary>
	/// Returns null if no display with that id has woken yet; any id outside 0-1 throws.
	/// </summary>
	public static UIItemDisplay inst(int id) {return list[id];}

	public UIInventoryAttribute[]	attributes;
	public UIPanel		attributePanel;
	public UILabel		itemValueLabel;
	public UILabel 		attributePower;
	public Transform	attributePowerTransform;
	public Transform	nameTransform;

	public GameObject	inventoryRoot;
	public UILabel		inventoryLabel;
	public GameObject itemRequirements;

	public bool disableInput = false;

	[InspectorNote("Online Stuff", "")]
	public bool noteOnlineData;
	public GameObject onlineRoot;
	public UILabel onlineLabel;

	[InspectorNote("Dragon Stuff", "")]
	public bool noteDragon;
	public GameObject nonDragonRoot;
	public GameObject dragonRoot;
	public GameObject[] dragonMessageTop;
	public UILabel[] dragonMessageBottom;
	public GameObject[] dragonHelpInfo;
	public UIWidget					dragonkbBack;
	public UILabel					dragonkbLabel;


	void Awake()
	{
		list[id] = this;

		// When these are not wired in the inspector, they are found as children named "Label" and
		// "Back" under helpInfo[1], so helpInfo needs at least two entries.
		if (kbLabel == null)
		{
			kbLabel = helpInfo[1].transform.Find("Label").GetComponent<UILabel>();
		}
		if (kbBack == null)
		{
			kbBack = helpInfo[1].transform.Find("Back").GetComponent<UIWidget>();
		}

		// The prompt starts hidden until Show, AttachItem or RePosition activates it.
		moveRoot.gameObject.SetActive(false);
	}

	void OnEnable()
	{
		// Paired with OnDisable, so the handler is only registered while this component is
		// enabled.
		CameraManager.onSplitScreenSwitch += onSplitScreenSwitched;
	}

	void OnDisable()
	{
		CameraManager.onSplitScreenSwitch -= onSplitScreenSwitched;
	}

	/// <summary>
	/// moveRoot is activated at once even when hiding; ShowNow deactivates it one frame after the
	/// alpha change when state is false. timer delays the fade in seconds.
	/// </summary>
	public void Show(bool state, float timer = 0, bool disable = false)
	{
		if (!moveRoot.gameObject.activeSelf)
		{
			moveRoot.gameObject.SetActive(true);
		}
		disableInput = disable;
		// Earlier ShowNow coroutines are not stopped, so overlapping calls each run to completion.
		StartCoroutine(ShowNow(state, timer, disable));
	}


	IEnumerator ShowNow(bool state, float timer, bool disable)
	{
		// The panel goes transparent immediately and becomes visible again only if the UI-open
		// check below passes, so Show(true) while another UI is open leaves it at alpha 0.
		panel.alpha = 0;
		disableInput = disable;

		if (timer > 0)
		{
			yield return new WaitForSeconds(timer);
		}

		if (LevelManager.inst != null && !LevelManager.inst.uiOpen)
		{
			panel.alpha = state ? 1 : 0;
			if (state)
			{
				moveRoot.gameObject.SetActive(state);
			}
			// Forced so the prompt snaps onto the target instead of easing in from a stale
			// position.
			Position(true);

			// The attribute panel fades in only for item pickups; every other case fades it out.
			if (state && attachedItem != null && attachedItem.objectType == InteractiveObject.InteractiveObjectType.ItemPickup)
			{
				TweenAlpha.Begin(attributePanel.gameObject, 0.1f, 1);
			}
			else
			{
				TweenAlpha.Begin(attributePanel.gameObject, 0.1f, 0);
			}
		}

		// On hide, deactivation waits one frame after the alpha change.
		yield return null;
		if (!state)
		{
			moveRoot.gameObject.SetActive(state);
		}
		yield break;
	}



	void LateUpdate()
	{
		// Skips all UI work during application shutdown.
		if (GM.isQuitting) { return; }

		// Losing the target routes through Show(false), which fades the panel out and deactivates
		// moveRoot a frame later.
		if (attachedItem == null)
		{
			if (moveRoot.gameObject.activeSelf || gameObject.activeSelf)
			{
				Show(false);
			}
			return;
		}

		if (!moveRoot.gameObject.activeSelf || !gameObject.activeSelf)
		{
			return;
		}

		Position();
		Populate();
	}


	/// <summary>
	/// Binds the prompt to an object and a player. item may be null, which detaches it, but player
	/// is read whenever helpInfo is non-empty, so it must not be null then.
	/// </summary>
	public void AttachItem(InteractiveObject item, Character player)
	{
		// Dragon stuff, only one will be shown.
		if (nonDragonRoot != null && item != null)
		{
			// Item specific.
			if (item.objectType == InteractiveObject.InteractiveObjectType.MenuDragon)
			{
				// Exactly one of each pair is shown: index 0 while tickets remain, index 1 at
				// zero. For example, 3 tickets shows the first pair with "3 DRAGON SCROLLS LEFT".
				// A negative count would hide both.
				NGUITools.SetActive(dragonMessageTop[0], UserManager.master.s.dragonTickets > 0);
				NGUITools.SetActive(dragonMessageTop[1], UserManager.master.s.dragonTickets == 0);
				NGUITools.SetActive(dragonMessageBottom[0].cachedGameObject, UserManager.master.s.dragonTickets > 0);
				NGUITools.SetActive(dragonMessageBottom[1].cachedGameObject, UserManager.master.s.dragonTickets == 0);

				if (item.objectType == InteractiveObject.InteractiveObjectType.MenuDragon && UserManager.master.s.dragonTickets > 0)
				{
					dragonMessageBottom[0].text = string.Format("{0} DRAGON SCROLLS LEFT", UserManager.master.s.dragonTickets);
				}
			}

			// Can be item agnostic as well.
			NGUITools.SetActive(nonDragonRoot, item.objectType != InteractiveObject.InteractiveObjectType.MenuDragon);
			// Exactly one of the two roots is active, depending on whether the object is a dragon.
			NGUITools.SetActive(dragonRoot, item.objectType == InteractiveObject.InteractiveObjectType.MenuDragon);
		}

		// If this GameObject is inactive, the item is marked new so the first Position snaps
		// rather than eases, and the prompt is shown at full alpha.
		if (item != null && !gameObject.activeSelf)
		{
			isNewItem = true;
			moveRoot.gameObject.SetActive(true);
			panel.alpha = 1;
		}

		// Clearing these makes Populate refill the content and Position choose a camera for the
		// new player.
		detailsSet = false;
		thePlayer = player;
		attachedItem = item;
		gameCamera = null;

		if (helpInfo.Length > 0)
		{
			// Shows the current interact key binding. The back plate is 20 wider than the text, so
			// a label 46 wide gives a plate 66 wide.
			kbLabel.text = IC.inst.GetKeyCodeString(IC.inst.KB_Input[KBAction.Interact]);
			kbLabel.MarkAsChanged();
			kbBack.width = Mathf.RoundToInt(kbLabel.localSize.x + 20);
			kbBack.MarkAsChanged();
			// Controller mode shows hint 0 and mouse mode shows hint 1; any other input mode hides
			// both.
			helpInfo[0].SetActive(player.inputMode == InputMode.Controller);
			helpInfo[1].SetActive(player.inputMode == InputMode.Mouse);
		}

		if (dragonHelpInfo != null && dragonHelpInfo.Length > 0)
		{
			dragonkbLabel.text = IC.inst.GetKeyCodeString(IC.inst.KB_Input[KBAction.Interact]);
			dragonkbLabel.MarkAsChanged();
			dragonkbBack.width = Mathf.RoundToInt(kbLabel.localSize.x + 20);
			dragonkbBack.MarkAsChanged();
			dragonHelpInfo[0].SetActive(player.inputMode == InputMode.Controller);
			dragonHelpInfo[1].SetActive(player.inputMode == InputMode.Mouse);
		}
	}


	/// <summary>
	/// Makes the prompt visible at full alpha again, at once or after delay seconds. It does
	/// nothing if there is no target.
	/// </summary>
	public void RePosition(float delay = 0)
	{
		if (attachedItem != null)
		{
			if (delay > 0)
			{
				StartCoroutine(RePositionNow(delay));
			}
			else
			{
				panel.alpha = 1;
				moveRoot.gameObject.SetActive(true);
			}
		}
	}

	IEnumerator RePositionNow(float delay = 0.5f)
	{
		yield return new WaitForSeconds(delay);
		panel.alpha = 1;
		moveRoot.gameObject.SetActive(true);

		yield return null;
	}



	/// <summary>
	/// The last computed target position in UI-camera world space.
	/// </summary>
	Vector3 pos = -Vector3.up;
	/// <summary>
	/// Set by AttachItem when the display was inactive, and consumed by the next Position call so
	/// the prompt snaps to the target.
	/// </summary>
	bool isNewItem;
	void Position(bool force = false)
	{
		// The camera is chosen lazily: the player's own camera in split screen, otherwise camera
		// 0.
		if (gameCamera == null)
		{
			if (CameraManager.inst.isSplitscreen && thePlayer != null)
			{
				gameCamera = CameraManager.inst.theCameras[thePlayer.cameraID];
			}
			else
			{
				gameCamera = CameraManager.inst.theCameras[0];
			}
		}

		// Pickup indicator.
		if (attachedItem != null)
		{
			// When uiTarget is set, it overrides the object's transform as the anchor point.
			if (attachedItem.uiTarget != null)
			{
				pos = gameCamera.WorldToScreenPoint(attachedItem.uiTarget.position);
			}
			else
			{
				pos = gameCamera.WorldToScreenPoint(attachedItem.transform.position);
			}
			// Converts the screen point into the UI camera's world space and flattens z onto the
			// UI plane.
			pos = uiCamera.ScreenToWorldPoint(pos);
			pos.z = 0;

			if (isNewItem || force)
			{
				isNewItem = false;
				moveRoot.position = pos;
			}
			else
			{
				// Eases toward the target. At 60 fps the factor is 1/60*15 = 0.25, so each frame
				// covers a quarter of the remaining distance.
				moveRoot.position = Vector3.Lerp(moveRoot.position, pos, Time.deltaTime * 15);
			}

			// PingPong of time*4 runs t from 0 to 1 and back every half second, so both widgets
			// pulse between white and grey.
			float t = Mathf.PingPong(Time.time * 4, 1);
			widgetInfo[0].color = widgetInfo[1].color = Color.Lerp(Color.white, Color.grey, t);

			if (!moveRoot.gameObject.activeInHierarchy)
			{
				moveRoot.gameObject.SetActive(true);
			}
		}
		else
		{
			moveRoot.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Builds the content only once per attachment. The help-prompt check at the end runs on every
	/// call.
	/// </summary>
	void Populate()
	{
		if (!detailsSet && gameObject.activeSelf)
		{
			// The online row is hidden by default and shown again only for networked pickups.
			if (onlineRoot != null)
			{
				NGUITools.SetActive(onlineRoot, false);
			}

			detailsSet = true;
			if (attachedItem.objectType == InteractiveObject.InteractiveObjectType.ItemPickup)
			{
				itemLabel.text = attachedItem.linkedPickup.heldItem.itemName;
				rarityLabel.color = ItemProgressManager.inst.GetRarityTextColor((int)attachedItem.linkedPickup.heldItem.itemRarity);
				rarityLabel.text = attachedItem.linkedPickup.heldItem.itemRarity.ToString().ToUpper();
				itemSprite.spriteName = attachedItem.linkedPickup.heldItem.itemSpriteName64;
				itemSprite.color = ItemProgressManager.inst.GetRarityColor((int)attachedItem.linkedPickup.heldItem.itemRarity);

				if (onlineRoot != null)
				{
					if (attachedItem.linkedPickup.IsNetworkedItem)
					{
						onlineLabel.text = string.Format("[999999]DROPPED BY [ffffff]{0}", attachedItem.linkedPickup.playerOwner.name.ToUpper());
						NGUITools.SetActive(onlineRoot, true);
					}
				}

				// The requirements warning shows when this slot's character cannot equip the item.
				NGUITools.SetActive(itemRequirements, !GM.theCharacters[id].CanEquip(attachedItem.linkedPickup.heldItem));

				if (inventoryRoot != null)
				{
					inventoryRoot.SetActive(true);
				}
			}
			else
			{
				NGUITools.SetActive(itemRequirements, false);
				// For non-pickups, the name eases back to centre and the attribute panel fades
				// out.
				Go.to(nameTransform, 0.2f, new GoTweenConfig().localPosition(Vector3.zero).setEaseType(GoEaseType.QuadIn));

				TweenAlpha.Begin(attributePanel.gameObject, 0.1f, 0);

				if (attachedItem.objectType == InteractiveObject.InteractiveObjectType.ManaPotion)
				{
					// For mana potions, adjective is used as a format string, with the class's
					// special-attack consumable name inserted at {0}.
					itemLabel.text = string.Format(attachedItem.adjective, Character.GetSpecialAttackConsumableString(GM.theCharacters[id].charClass));
				}
				else
				{
					itemLabel.text = attachedItem.adjective;
				}

				rarityLabel.text = string.Empty;
				if (attachedItem.objectType == InteractiveObject.InteractiveObjectType.Chest)
				{
					itemSprite.spriteName = "locked-chest_64";
					itemSprite.color = Color.white;
				}
				else if (attachedItem.objectType == InteractiveObject.InteractiveObjectType.HealthPotion)
				{
					itemSprite.spriteName = "bottle_health_64";
					itemSprite.color = Color.red;
				}
				else if (attachedItem.objectType == InteractiveObject.InteractiveObjectType.ManaPotion)
				{
					itemSprite.spriteName = "bottle_mana_64";
					itemSprite.color = new Color(0.3f, 0.3f, 1);
				}
				else if (attachedItem.objectType == InteractiveObject.InteractiveObjectType.NPC)
				{
					itemSprite.spriteName = "conversation_64";
					itemSprite.color = Color.white;
				}
				else if (attachedItem.objectType == InteractiveObject.InteractiveObjectType.CarryObject)
				{
					itemSprite.spriteName = "grab_64";
					itemSprite.color = Color.white;
				}
				else if (attachedItem.objectType == InteractiveObject.InteractiveObjectType.Switch)
				{
					itemSprite.spriteName = "hand_64";
					itemSprite.color = Color.white;
				}
				else if (attachedItem.objectType == InteractiveObject.InteractiveObjectType.Key_Red)
				{
					itemSprite.spriteName = "key_64";
					itemSprite.color = GM.inst.keyColors[0];
				}
				else if (attachedItem.objectType == InteractiveObject.InteractiveObjectType.Key_Blue)
				{
					itemSprite.spriteName = "key_64";
					itemSprite.color = GM.inst.keyColors[1];
				}
				else if (attachedItem.objectType == InteractiveObject.InteractiveObjectType.Key_Green)
				{
					itemSprite.spriteName = "key_64";
					itemSprite.color = GM.inst.keyColors[2];
				}
				else if (attachedItem.objectType == InteractiveObject.InteractiveObjectType.Key_Silver)
				{
					itemSprite.spriteName = "key_64";
					itemSprite.color = GM.inst.keyColors[3];
				}
				else if (attachedItem.objectType == InteractiveObject.InteractiveObjectType.Key_Gold)
				{
					itemSprite.spriteName = "key_64";
					itemSprite.color = GM.inst.keyColors[4];
				}
				else
				{
					itemSprite.spriteName = "hand_64";
					itemSprite.color= Color.white;
				}

				if (inventoryRoot != null)
				{
					inventoryRoot.SetActive(false);
				}
			}


			if (attachedItem.objectType == InteractiveObject.InteractiveObjectType.ItemPickup)
			{
				int activeAttributes = 0;
				Item theInfo = attachedItem.linkedPickup.heldItem;

				Vector2 dmgRange = theInfo.GetDamageRange();
				// When the maximum damage is 0, protection is shown instead of damage; a range of
				// (4,9) shows "4-9".
				if (dmgRange.y != 0)
				{
					attributePower.text = string.Format("{0}-{1}", dmgRange.x, dmgRange.y);
				}
				else
				{
					attributePower.text = string.Format("{0}", theInfo.itemProtection);
				}

				if (itemValueLabel != null)
				{
					itemValueLabel.text = string.Format("{0}", theInfo.itemValue);
				}

				if (inventoryLabel != null)
				{
					// The bag counts as full only when contains equals capacity exactly; the
					// wording then depends on the controller's overflow setting.
					if (thePlayer.backpack.contains == thePlayer.backpack.capacity)
					{
						inventoryLabel.text = thePlayer.controller.allowInventoryOverflow ? "UNLIMITED BAG SLOTS ENABLED" : "YOUR BAG IS FULL";
					}
					else
					{
						inventoryLabel.text = string.Format("{0}/{1} BAG SLOTS USED", thePlayer.backpack.contains, thePlayer.backpack.capacity);
					}
				}

				// The power label takes slot 0 at x 0, and activeAttributes becomes 1. Each
				// non-zero bonus stat among the first four StatType values takes the next slot, 80
				// apart from an offset of 105: for id 0, the first sits at 185 and the second at
				// 265. Zero stats are placed at the next free slot without advancing the count.
				attributePowerTransform.localPosition = new Vector3(activeAttributes++ * (id == 0 ? 190 : -190), 0, 0);
				int offset = (id == 0 ? 105 : -105);
				for(int i = 0; i < 4; i++)
				{
					int val = theInfo.itemBonusStats.Get((StatType)i);
					if (val != 0)
					{
						attributes[i].PopulateX(val, activeAttributes++ * (id == 0 ? 80 : -80) + offset);
					}
					else
					{
						attributes[i].PopulateX(0, (activeAttributes) * (id == 0 ? 80 : -80) + offset);
					}
				}

				if (activeAttributes > 0)
				{
					// Raises the name by 20 and fades in the attribute panel.
					Go.to(nameTransform, 0.2f, new GoTweenConfig().localPosition(new Vector3(0, 20, 0)).setEaseType(GoEaseType.QuadIn));

					TweenAlpha.Begin(attributePanel.gameObject, 0.1f, 1);
				}
				else
				{
					Go.to(nameTransform, 0.2f, new GoTweenConfig().localPosition(Vector3.zero).setEaseType(GoEaseType.QuadIn));

					TweenAlpha.Begin(attributePanel.gameObject, 0.1f, 0);
				}
			}
		}


		// When input is disabled, both hints are hidden. Otherwise, if both are hidden, the one
		// matching the input mode is restored. This needs thePlayer set and helpInfo to have two
		// entries.
		if (disableInput)
		{
			if (helpInfo[0].activeSelf || helpInfo[1].activeSelf)
			{
				helpInfo[0].SetActive(false);
				helpInfo[1].SetActive(false);
			}
		}
		else if (!disableInput && !helpInfo[0].activeSelf && !helpInfo[1].activeSelf)
		{
			helpInfo[0].SetActive(thePlayer.inputMode == InputMode.Controller);
			helpInfo[1].SetActive(thePlayer.inputMode == InputMode.Mouse);
		}
	}


	public void RemoveDisplay()
	{
        // Destroys moveRoot's parent GameObject and everything under it.
        Destroy(moveRoot.parent.gameObject);
	}

	public void ToggleDisplay(bool state)
	{
		Show(state);
		if (state)
		{
			// Clearing the flag on show makes the next LateUpdate rebuild the content.
			detailsSet = false;
		}
	}


	void onSplitScreenSwitched()
	{
		// Forces Position to choose the camera again for the new screen layout.
		gameCamera = null;
	}
}
