/*
 * Shows one workshop item as a row in a list. Populate must run first: it stores the item that
 * OnClick and OnDeleteLevel later read, fills the four labels and places the row. Clicking hands
 * the stored item to the workshop manager for editing. DeleteLevel asks for confirmation through
 * the shared alert box, which calls back OnDeleteLevel.
 */
using UnityEngine;

public class UIButtonLoadWorkshopItem : MonoBehaviour {
	public Transform _transform;
	public UILabel adventureName;
	public UILabel adventureVersion;
	public UILabel gameVersion;
	public UILabel adventureState;
	public UIControllerKeys keys;
	public UIAlwaysVisibleDragItem alwaysVisibleDragItem;

	private SerialisedWorkshopMeta cachedItem;

	private Color colDemo = new Color(0.6f, 0.5f, 0.5f, 1);

	private int index = -1;

	public void Populate(SerialisedWorkshopMeta item, int levelIndex) {
		cachedItem = item;

		adventureName.text = string.Format("{0}", item.itemName.ToUpper());
		adventureVersion.text = string.Format("v{0}", item.v);
		gameVersion.text = string.Format("v{0:0.00}", item.gv);
		// The stored number s is cast to AdventureState, so the label shows the enum member's
		// name, or the raw number if it matches no member.
		adventureState.text = string.Format("{0}", (AdventureState)item.s);

		gameObject.name = item.itemName;
		index = levelIndex;
		// Rows stack downward 40 units apart by list index, so index 3 sits at y = -120.
		_transform.localPosition = new Vector3(0, -40 * index, 0);
		NGUITools.SetActive(gameObject, true);
	}

	public void OnHighlightStateChange(bool hover) {
	}

	public void OnClick() {
		// A click before Populate does nothing, since no item is cached yet.
		if (cachedItem != null) {
			UIWorkshopManager.inst.EditWSItem(cachedItem);
		}
	}

	public void DeleteLevel() {
		UIAlertBox.inst.Populate("ARE YOU SURE YOU WANT TO DELETE THIS CAMPAIGN? THIS ACTION CANNOT BE UN-DONE!", "NO",
			"DELETE", OnDeleteLevel, "IMPORTANT!", true, 0);
	}

	/// <summary>
	/// Callback given to the alert box; a true answer logs the cached item's id.
	/// </summary>
	public void OnDeleteLevel(bool delete) {
		uTools.Log("Delete Workshop Item? " + delete);
		if (delete) {
			uTools.Log("Deleteting workshop item " + cachedItem.id, Color.red);
		}
	}

	public void Close() {
		NGUITools.SetActive(gameObject, false);
	}
}
