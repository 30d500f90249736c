/// <summary>
/// A Greatsword weapon (two-handed).
/// </summary>
public class Greatsword : Weapon
{
	public Greatsword()
	{
		itemType = ItemType.Greatsword;
	}

	public override bool isTwoHanded
	{
		get { return true; }
	}
}
