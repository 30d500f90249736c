/// <summary>
/// The four stats (Strength, Defense, Luck, Endurance), indexed by StatType.
/// </summary>
public class CharacterStats
{
	public int[] values = new int[4];

	public int Get(StatType type)
	{
		int i = (int)type;
		return values != null && i < values.Length ? values[i] : 0;
	}

	public void Set(StatType type, int value)
	{
		int i = (int)type;
		if (values == null || values.Length <= i)
		{
			System.Array.Resize(ref values, 4);
		}
		values[i] = value;
	}

	public void Add(CharacterStats other)
	{
		if (other == null)
		{
			return;
		}
		for (int i = 0; i < 4; i++)
		{
			Set((StatType)i, Get((StatType)i) + other.Get((StatType)i));
		}
	}
}
