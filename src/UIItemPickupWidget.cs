/*
 * Draws one nearby object as a selectable sprite inside a pickup panel. The static current array,
 * indexed by the panel's id, holds the selected widget for each panel. Toggle(true) deselects the
 * previous widget for that panel before recording itself, so at most one widget stays selected per
 * panel. Hovering only recolours the sprite, and on exit restores the colour that matches the
 * toggled state.
 */
using UnityEngine;

public class UIItemPickupWidget : MonoBehaviour {

	public static UIItemPickupWidget[] current = new UIItemPickupWidget[2];

	public UITweener tweenTarget;
	public InteractiveObject attachedItem;

	public UIItemPickupPanel owner;
	public UISprite sprite;
	public Color selectedColor;
	public Color deselectedColor;

	public UILabel[] statLabels;

	public int placement;

	private bool currentState;

	void Start() {
		Toggle(false);
	}

	public void Populate() {
		sprite.spriteName = attachedItem.DisplaySprite;
		if(attachedItem.objectType == InteractiveObject.InteractiveObjectType.ItemPickup) {
			// Item pickups take their colours from the rarity tables; other objects reuse their
			// own colour, with the deselected colour at alpha 0.33.
			sprite.color = selectedColor = ItemProgressManager.inst.GetRarityColor((int)attachedItem.linkedPickup.heldItem.itemRarity);
			deselectedColor = ItemProgressManager.inst.GetDisabledRarityColor((int)attachedItem.linkedPickup.heldItem.itemRarity);
		} else {
			sprite.color = selectedColor = attachedItem.SpriteColor;
			deselectedColor = new Color(selectedColor.r, selectedColor.g, selectedColor.b, 0.33f);
		}
	}

	void OnClick() {
		if (owner.owner.rpgCharacter.inputMode == InputMode.Mouse) {
			Toggle(true);
			owner.owner.SetTargetPickup(placement);
		} else {
			Debug.Log("A player tried to click on another players ui!");
		}
	}

	public void Toggle(bool state) {
		currentState = state;
		if(state) {
			if (current[owner.id] != null && current[owner.id] != this) {
				current[owner.id].Toggle(false);
			}
			current[owner.id] = this;
		}

		sprite.color = state ? selectedColor : deselectedColor;
		// A selected widget grows from 44 to 50 pixels and draws above deselected ones (depth 44
		// against 39).
		sprite.height = sprite.width = (int)(state ? 50 : 44);
		sprite.depth = (int)(state ? 44 : 39);
	}

	public void OnHover(bool hover) {
		if(hover) {
			sprite.color = selectedColor;
		} else {
			if(currentState) {
				sprite.color = selectedColor;
			} else {
				sprite.color = deselectedColor;
			}
		}
	}
}
