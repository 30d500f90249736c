/// <summary>
/// One reward the loot shrine offers: its kind and, for an item gift, the item type to make.
/// </summary>
public class Gift
{
	public GiftType giftType;
	public ItemType itemType;

	public Gift()
	{
	}

	public Gift(GiftType giftType, ItemType itemType)
	{
		this.giftType = giftType;
		this.itemType = itemType;
	}
}
