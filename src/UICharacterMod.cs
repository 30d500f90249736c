/*
 * Represents one customisation option in a character-customisation list. Populate fills it from a
 * CustomisationItem, shows the default marker for default items and links its left navigation to
 * the given key. The static current field holds one selected option shared across all instances: a
 * click deselects the previous one, makes this one current and has UICustomiseCharacter apply the
 * item. currentHover keeps the last hovered or highlighted entry.
 */
using UnityEngine;

public class UICharacterMod : MonoBehaviour {
	public static UICharacterMod currentHover;
	public static UICharacterMod current = null;

	public UITexture icon;
	public CustomisationItem item;
	public UIControllerKeys key;

	public Transform _transform;
	public GameObject selected;
	public GameObject def;

	public int index = -1;

	private void Awake() {
		// Every option starts with its selection marker hidden until OnClick turns it on.
		SetSelected(false);
	}

	public void Populate(CustomisationItem i, UIControllerKeys k, int id) {
		NGUITools.SetActive(gameObject, true);
		item = i;
		icon.mainTexture = item.icon;
		icon.color = new Color(1f, 1f, 1f, 1f);

		NGUITools.SetActive(def, i.isDefault);

		key.selectOnLeft = k;
		index = id;
	}

	public void OnClick() {
		if (current != null) {
			current.SetSelected(false);
		}

		current = this;
		UICustomiseCharacter.inst.SetCharacterVisual(item, key);
		SetSelected(true);
	}

	public void OnHover(bool hover) {
		if (hover) {
			currentHover = this;
		}
	}

	public void OnHighlightStateChange(bool hover) {
		if (hover) {
			// Moving the highlight onto an option clears the customiser's editingItem flag.
			UICustomiseCharacter.inst.editingItem = false;
			currentHover = this;
		}
	}

	public void SetSelected(bool state) {
		if (selected != null) {
			NGUITools.SetActive(selected, state);
		}
	}

	public void Setposition(int index) {
		// The parameter hides the index field, which stays unchanged; index 2 gives y = -200.
		_transform.localPosition = new Vector3(0, -index*100, 0);
	}

	public void OnB() {
		// B acts only in controller mode and after nextOnB has passed, moving focus to the left
		// control set by Populate.
		if (GM.theCharacter.inputMode == InputMode.Controller && UICustomiseCharacter.inst.nextOnB < Time.time) {
			key.parentContainer.SetCurrentControl(key.selectOnLeft);
		}
	}

	public void Close() {
		NGUITools.SetActive(gameObject, false);
	}
}
