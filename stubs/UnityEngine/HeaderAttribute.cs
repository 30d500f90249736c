// Stand-in for the Unity engine (UnityEngine.HeaderAttribute): editor-only marker.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
	public sealed class HeaderAttribute : System.Attribute
	{
		public HeaderAttribute(string header) { }
	}
}
