/// <summary>
/// A loading-screen hint ('*' marks a line break), shown only to characters of its class (None for
/// any) from minLevel up.
/// </summary>
[System.Serializable]
public class Hint
{
	public string text = string.Empty;
	public Classes forClass = Classes.None;
	public int minLevel;

	public bool IsValid(Character c)
	{
		if (c == null)
		{
			return forClass == Classes.None && minLevel <= 1;
		}
		return (forClass == Classes.None || c.charClass == forClass) && c.level >= minLevel;
	}

	public string GetHint(Character c)
	{
		return text;
	}
}
