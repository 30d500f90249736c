/// <summary>
/// Names three quality levels, Low through High, numbered 0 to 2.
/// </summary>
public enum GameQuality
{
	Low,
	Medium,
	High
}
