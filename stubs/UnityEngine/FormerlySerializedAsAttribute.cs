// Stand-in for the Unity engine (UnityEngine.Serialization.FormerlySerializedAsAttribute): editor-only marker.
namespace UnityEngine.Serialization
{
	[System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
	public sealed class FormerlySerializedAsAttribute : System.Attribute
	{
		public FormerlySerializedAsAttribute(string oldName) { }
	}
}
