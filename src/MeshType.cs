/// <summary>
/// A tile's mesh type, matched by LevelManager.GetTileColliderFromStack; None asks for no particular type.
/// </summary>
public enum MeshType
{
	None
}
