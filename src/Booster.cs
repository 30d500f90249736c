/// <summary>
/// A timed booster; the XPBooster perk adds 150% to the XP earned while it runs (ten minutes).
/// </summary>
public class Booster : TimedItem
{
	public BoosterPerk perk;

	public Booster()
	{
		itemType = ItemType.Booster;
		totalDuration = 10f * 60f;
	}

	public string GetItemName()
	{
		return perk == BoosterPerk.XPBooster ? "XP BOOSTER" : "BOOSTER";
	}

	public string GetItemVisual()
	{
		string visual;
		FindItemVisual(itemType, itemRarity, out visual);
		return visual;
	}

	public override string GetPositiveModifier(Classes c)
	{
		return perk == BoosterPerk.XPBooster ? "+150% XP EARNED" : string.Empty;
	}
}
