/// <summary>
/// Two enums: a three-step log level and four gizmo shapes.
/// </summary>
public enum PhotonLogLevel
{
	ErrorsOnly,
	Informational,
	Full
}

namespace ExitGames.Client.GUI
{
	public enum GizmoType
	{
		WireSphere,
		Sphere,
		WireCube,
		Cube
	}
}
