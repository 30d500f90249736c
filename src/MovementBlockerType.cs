/// <summary>
/// How the editor's movement blocker tool picks tiles: by a range of tiles or by the grid.
/// </summary>
public enum MovementBlockerType
{
	ModByRange,
	ModByGrid
}
