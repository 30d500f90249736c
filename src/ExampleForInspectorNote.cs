using UnityEngine;

//please disregard this example, it is an example to test out the custom inspector and stuff
public class ExampleForInspectorNote : MonoBehaviour 
{
	/// <summary>
	/// Bools carrying InspectorNote only anchor the note in the inspector. Their values are not
	/// read here.
	/// </summary>
	[InspectorNote("Usage","Apply to some unused boolean, its Unity PropertyDrawer just displays this stuff")]
	public bool noteIntroduction;
	public float someFloat;
	public bool aBoolean;
	
	/// <summary>
	/// A note can have a header alone, without body text.
	/// </summary>
	[InspectorNote("Header Only")]
	public bool noteHeaderOnly;
	public int MoreStuff;
	public Transform usualUnityStuff;
	
	[InspectorNote("Internal","I like doing \"Internal\" sections instead of HideInInspector now")]
	public bool noteInternal;
	public float yetMoreStuff;
	public int hoorayPropertyDrawer;
	public float anotherFloat = 5.0f;
}
