/// <summary>
/// A Hatchet weapon (one-handed melee).
/// </summary>
public class Hatchet : Weapon
{
	public Hatchet()
	{
		itemType = ItemType.Hatchet;
	}
}
