using UnityEngine;

/// <summary>
/// One item slot of the loot shrine (bag, equipped or stash). Pad: A moves the item across, X
/// donates, a left stick push locks it. Mouse: a click locks the preview on it, with SHIFT it
/// moves, with CTRL it donates, with ALT it locks.
/// </summary>
public class UILootShrineInventoryIcon : MonoBehaviour
{
	public UIControllerKeys keys;
	public UISprite itemSprite;
	// Shown while the item is locked against moving and donating.
	public GameObject lockIcon;
	// Shown while this slot holds the shrine's locked preview.
	public GameObject previewMark;

	public Item cachedItem;
	public ItemSource itemSource;

	private UILootShrine shrine;

	public void Populate(Item item, UILootShrine s, int index, ItemSource source)
	{
		this.cachedItem = item;
		this.shrine = s;
		this.itemSource = source;
		this.keys.SetDisabled(item == null);
		NGUITools.SetActive(this.itemSprite.cachedGameObject, item != null);
		if (item != null)
		{
			this.itemSprite.spriteName = item.itemSpriteName64;
			this.itemSprite.color = ItemProgressManager.inst.GetRarityColor((int)item.itemRarity);
		}
		NGUITools.SetActive(this.lockIcon, item != null && item.inventoryLocked);
		NGUITools.SetActive(this.previewMark, item != null && s.GetLock(source) == item);
	}

	/// <summary>
	/// Highlighting previews the item unless another item of this side holds the preview lock.
	/// </summary>
	public void OnHighlightStateChange(bool state)
	{
		if (this.shrine == null)
		{
			return;
		}
		bool locked = this.cachedItem != null && this.shrine.GetLock(this.itemSource) == this.cachedItem;
		NGUITools.SetActive(this.previewMark, locked);
		if (state && (locked || !this.shrine.HasLock(this.itemSource)))
		{
			this.shrine.SetPreview(this);
		}
	}

	void OnClick()
	{
		if (this.cachedItem == null || this.shrine == null)
		{
			return;
		}
		if (this.shrine.inputMode == InputMode.Controller || Input.GetKey(KeyCode.LeftShift))
		{
			this.shrine.OnPrimaryInput(this);
		}
		else if (Input.GetKey(KeyCode.LeftControl))
		{
			this.shrine.OnSecondaryInput(this);
		}
		else if (Input.GetKey(KeyCode.LeftAlt))
		{
			this.shrine.OnLockInput(this);
		}
		else
		{
			this.shrine.ChangeLockedIcon(this);
		}
	}

	void OnX()
	{
		if (this.cachedItem != null)
		{
			this.shrine.OnSecondaryInput(this);
		}
	}

	void OnLeftStickPush()
	{
		this.shrine.OnLockInput(this);
	}

	/// <summary>
	/// Blinks the lock to show why the item can't be donated.
	/// </summary>
	public void FlashLockIcon()
	{
		TweenAlpha.Begin(this.lockIcon, 0.4f, 1f).from = 0f;
	}
}
