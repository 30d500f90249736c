/// <summary>
/// Names four navigation directions plus None, the default at 0.
/// </summary>
public enum Navigation
{
	None,
	Left,
	Right,
	Up,
	Down,

}
