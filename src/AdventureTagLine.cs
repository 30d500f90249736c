/// <summary>
/// A tag players gave an adventure and how many gave it.
/// </summary>
public class AdventureTagLine
{
	public string tag = string.Empty;
	public int num;
}
