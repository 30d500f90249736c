using UnityEngine;

/// <summary>
/// One reward the loot shrine offers; clicking it picks the gift and shows its lock until the
/// choice is made or cancelled.
/// </summary>
public class UILootShrineGiftIcon : MonoBehaviour
{
	public UIControllerKeys keys;
	public UILabel giftLabel;
	public GameObject lockSprite;

	private Gift cachedGift;

	public void Populate(Gift gift)
	{
		this.cachedGift = gift;
		this.giftLabel.text = (gift.giftType <= GiftType.LegendaryItem ? string.Format("{0} {1}", gift.giftType, gift.itemType) : gift.giftType.ToString()).ToUpper();
		NGUITools.SetActive(this.lockSprite, false);
	}

	void OnClick()
	{
		if (this.cachedGift == null || this.keys.disabled)
		{
			return;
		}
		NGUITools.SetActive(this.lockSprite, true);
		UILootShrine.inst.OnClickedGift(this.cachedGift);
	}
}
