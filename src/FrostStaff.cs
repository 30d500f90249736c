/// <summary>
/// A FrostStaff weapon (two-handed, ranged).
/// </summary>
public class FrostStaff : Weapon
{
	public FrostStaff()
	{
		itemType = ItemType.FrostStaff;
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
