/// <summary>
/// Armour for the Gloves slot; it rolls Defense, Endurance and Luck.
/// </summary>
public class Gloves : Item
{
	public Gloves()
	{
		itemType = ItemType.Gloves;
	}

	public override StatType[] GetValidStats()
	{
		return new StatType[] { StatType.Defense, StatType.Endurance, StatType.Luck };
	}
}
