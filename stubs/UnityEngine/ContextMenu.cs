// Stand-in for the Unity engine (UnityEngine.ContextMenu): editor-only marker.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : System.Attribute
	{
		public ContextMenu(string itemName) { }
	}
}
