/// <summary>
/// Armour for the Shoulders slot; it rolls Defense, Endurance and Luck.
/// </summary>
public class Shoulders : Item
{
	public Shoulders()
	{
		itemType = ItemType.Shoulders;
	}

	public override StatType[] GetValidStats()
	{
		return new StatType[] { StatType.Defense, StatType.Endurance, StatType.Luck };
	}
}
