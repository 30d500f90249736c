// Stand-in for the Unity engine (UnityEngine.HideFlags): DontSave objects survive level loads.
namespace UnityEngine
{
	[System.Flags]
	public enum HideFlags { None = 0, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }
}
