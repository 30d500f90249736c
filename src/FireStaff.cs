/// <summary>
/// A FireStaff weapon (two-handed, ranged).
/// </summary>
public class FireStaff : Weapon
{
	public FireStaff()
	{
		itemType = ItemType.FireStaff;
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
