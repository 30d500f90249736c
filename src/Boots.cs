/// <summary>
/// Armour for the Boots slot; it rolls Defense, Endurance and Luck.
/// </summary>
public class Boots : Item
{
	public Boots()
	{
		itemType = ItemType.Boots;
	}

	public override StatType[] GetValidStats()
	{
		return new StatType[] { StatType.Defense, StatType.Endurance, StatType.Luck };
	}
}
