/// <summary>
/// A Wand weapon (ranged).
/// </summary>
public class Wand : Weapon
{
	public Wand()
	{
		itemType = ItemType.Wand;
	}

	public override bool isRanged
	{
		get { return true; }
	}
}
