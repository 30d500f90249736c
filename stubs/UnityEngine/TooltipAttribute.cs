// Stand-in for the Unity engine (UnityEngine.TooltipAttribute): editor-only marker.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public sealed class TooltipAttribute : System.Attribute
	{
		public TooltipAttribute(string tooltip) { }
	}
}
