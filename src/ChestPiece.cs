/// <summary>
/// Armour for the Chest slot; it rolls Defense, Endurance and Luck.
/// </summary>
public class ChestPiece : Item
{
	public ChestPiece()
	{
		itemType = ItemType.Chest;
	}

	public override StatType[] GetValidStats()
	{
		return new StatType[] { StatType.Defense, StatType.Endurance, StatType.Luck };
	}
}
