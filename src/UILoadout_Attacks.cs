/*
 * Draws one attack choice in the loadout menu. Populate shows either an unlocked ability or a
 * locked placeholder that shows its unlock level. An unlocked ability is coloured by whether it is
 * equipped and stays unselectable until a slot is chosen. While a slot is active, SetSelectable
 * enables every unlocked attack except the one already in UILoadout_Slots.current. Clicking one
 * flies its icon into that slot and stores the ability there.
 */
using UnityEngine;

public class UILoadout_Attacks : MonoBehaviour {

	public UIControllerKeys key;
	public UISprite _icon;
	public GameObject mystery;
	public UISprite backFill;
	public Color colorAdded;
	public Color colorSelected;
	public Color colorMystery;
	public Color colorMysterySelected;

	public GameObject unlockRoot;
	public UILabel unlockLabel;

	public GameObject cover;

	private CharacterAbility ability;

	public void Populate(CharacterAbility ab, int requiredLevel, bool equipped = false) {
		ability = ab;
		if(ab != null) {
			_icon.spriteName = ab.uiSpriteName;
			_icon.cachedGameObject.SetActive(true);
			mystery.SetActive(false);
			SetEquippedVisual(equipped);
			SetSelectable(false);
			unlockRoot.SetActive(false);
		} else {
			unlockLabel.text = string.Format("LEVEL {0}", requiredLevel);
			unlockRoot.SetActive(true);
			_icon.cachedGameObject.SetActive(false);
			mystery.SetActive(true);
			key.baseColor = colorMystery;
			key.selectedColor = colorMysterySelected;
			// Placeholders keep ability null, so SetSelectable skips them and their key stays
			// disabled.
			key.SetDisabled(true);
			cover.SetActive(false);
		}
	}

	public void ShutdownEquippedAbility(CharacterAbility ab) {
		if(this.ability == ab) {
			SetEquippedVisual(false);
		}
	}

	public void SetEquippedVisual(bool equipped) {
		if(equipped) {
			key.baseColor = colorAdded;
			key.selectedColor = colorSelected;
		} else {
			key.baseColor = colorMystery;
			key.selectedColor = colorMysterySelected;
		}
	}

	public void SetSelectable(bool state) {
		if(ability != null) {
			if(state) {
				// The attack already held by the current slot stays covered and disabled.
				if(ability != UILoadout_Slots.current.ability) { 
					key.SetDisabled(false);
					cover.SetActive(false);
				} else {
					key.SetDisabled(true);
					cover.SetActive(true);
				}
			} else {
				key.SetDisabled(true);
				cover.SetActive(true);
			}
		}
	}

	public void OnClick() {
		UILoadout.inst.AnimateIconA(_icon.spriteName, _icon.worldCenter, UILoadout_Slots.current);
		SetEquippedVisual(true);
		if(ability != null) {
			UILoadout_Slots.current.UpdateSlot(ability);
		}
	}

	public void OnB() {
		UILoadout.inst.SetThisSlot(null);
	}

	/// <summary>
	/// Only unlocked attacks show details, always with top set to false.
	/// </summary>
	public void OnHighlightStateChange(bool hover) {
		if(ability != null) {
			UILoadout.inst.SetDetails(ability, false);
		}
	}

}
