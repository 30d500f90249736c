// Stand-in for the Unity engine (UnityEngine.ExecuteInEditMode): editor-only marker.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : System.Attribute
	{
	}
}
