// Stand-in for the Unity engine (UnityEngine.CursorMode).
namespace UnityEngine
{
	public enum CursorMode { Auto, ForceSoftware }
}
