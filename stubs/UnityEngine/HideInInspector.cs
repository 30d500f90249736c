// Stand-in for the Unity engine (UnityEngine.HideInInspector): editor-only marker.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public sealed class HideInInspector : System.Attribute
	{
	}
}
