/// <summary>
/// A Bow weapon (two-handed, ranged).
/// </summary>
public class Bow : Weapon
{
	public Bow()
	{
		itemType = ItemType.Bow;
	}

	public override bool isTwoHanded
	{
		get { return true; }
	}

	public override bool isRanged
	{
		get { return true; }
	}
}
