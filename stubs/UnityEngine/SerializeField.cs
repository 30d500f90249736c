// Stand-in for the Unity engine (UnityEngine.SerializeField): marks a non-public field that scene loading fills.
namespace UnityEngine
{
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public sealed class SerializeField : System.Attribute
	{
	}
}
