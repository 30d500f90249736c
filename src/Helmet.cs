/// <summary>
/// Armour for the Helmet slot; it rolls Defense, Endurance and Luck.
/// </summary>
public class Helmet : Item
{
	public Helmet()
	{
		itemType = ItemType.Helmet;
	}

	public override StatType[] GetValidStats()
	{
		return new StatType[] { StatType.Defense, StatType.Endurance, StatType.Luck };
	}
}
