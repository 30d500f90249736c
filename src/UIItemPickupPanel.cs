/*
 * Shows one player's nearby interactive objects as a row of widgets, and registers itself by id in
 * a two-slot static array. RefreshLootDisplay binds each widget to the owner's
 * nearbyInteractiveObjects by index and highlights the target index. It then places the dpad hint
 * and hands the nearest pickup to the item display. When nothing is nearby, the panel hides itself
 * two frames later through DelayClose, and the closing flag stops a second close from starting
 * meanwhile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIItemPickupPanel : MonoBehaviour {

	public int id;
	public static UIItemPickupPanel[] inst = new UIItemPickupPanel[2];
	public UIItemDisplay itemDisplay;
	public CharController owner;
	public GameObject dpadIcon;

	public List<UIItemPickupWidget> spawnedWidgets = new List<UIItemPickupWidget>();

	public Vector3 rootOpenPos;
	public Vector3 rootClosedPos;

	private bool closing;

	void Awake() {
		inst[id] = this;
	}

	public void ChangeSelectedLoot(int target) {
		if (spawnedWidgets.Count > 0) {
			// Clamping keeps an out-of-range target on the first or last widget, e.g. target 5
			// with three widgets selects index 2.
			target = Mathf.Clamp(target, 0, spawnedWidgets.Count - 1);
			spawnedWidgets[target].Toggle(true);
		}
	}

	public void RefreshLootDisplay(CharController controller, int target, bool forceAttatch = true) {
		owner = controller;

		int selectedCount = owner.nearbyInteractiveObjects.Count;
		// a check to see if this is the first disabled slot
		bool checkFirstDisable = true;
		int firstDisableIndex = -1;
		for (int i = 0; i < spawnedWidgets.Count; i++) {
			// Widgets only show when two or more objects are nearby, so with a single object every
			// widget is hidden and index 0 becomes the first disabled slot.
			if(i < owner.nearbyInteractiveObjects.Count && selectedCount > 1) {
				spawnedWidgets[i].gameObject.SetActive(true);
				spawnedWidgets[i].attachedItem = owner.nearbyInteractiveObjects[i];
				spawnedWidgets[i].Populate();
				spawnedWidgets[i].Toggle(target == i);
			} else {
				spawnedWidgets[i].gameObject.SetActive(false);
				if(checkFirstDisable) {
					firstDisableIndex = i;
					checkFirstDisable = false;
				}
					
			}
		}

		if (dpadIcon != null && id < GM.theCharacters.Count) {
			if(GM.theCharacters[id].inputMode == InputMode.Controller && owner.nearbyInteractiveObjects.Count > 1) {
				if(firstDisableIndex > -1) {
					dpadIcon.transform.localPosition =  spawnedWidgets[firstDisableIndex].transform.localPosition;
				} else {
					// When every widget is in use there is no disabled slot, so the hint goes 48
					// units past the last widget: to the right for id 0 and to the left otherwise.
					dpadIcon.transform.localPosition = spawnedWidgets[spawnedWidgets.Count - 1].transform.localPosition + (id == 0 ? new Vector3(48, 0, 0) : new Vector3(-48, 0, 0));
				}
				NGUITools.SetActive(dpadIcon, true);
			} else {
				NGUITools.SetActive(dpadIcon, false);
			}
		}

		if (forceAttatch) {
			itemDisplay.AttachItem(owner.nearestPickup, owner.rpgCharacter);
		}

		if(selectedCount == 0 && !closing && gameObject.activeSelf) {
			StartCoroutine(DelayClose());
		}
	}

	private IEnumerator DelayTable() { 
		yield return null;
		yield return null;
	}

	private IEnumerator DelayClose() {
		closing = true;
		yield return null;
		yield return null;
		gameObject.SetActive(false);
		closing = false;
	}

	public void Toggle(bool state) {
		transform.localPositionTo(0.2f, state ? rootOpenPos : rootClosedPos, false);
	}
}
