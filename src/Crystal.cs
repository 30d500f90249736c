/// <summary>
/// A Crystal weapon (one-handed melee).
/// </summary>
public class Crystal : Weapon
{
	public Crystal()
	{
		itemType = ItemType.Crystal;
	}
}
