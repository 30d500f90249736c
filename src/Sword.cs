/// <summary>
/// A Sword weapon (one-handed melee).
/// </summary>
public class Sword : Weapon
{
	public Sword()
	{
		itemType = ItemType.Sword;
	}
}
