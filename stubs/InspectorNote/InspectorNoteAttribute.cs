// Stand-in for the InspectorNote editor attribute: a note shown above a field in the Unity inspector; no effect at run time.
using System;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class InspectorNoteAttribute : Attribute
{
	public readonly string header;
	public readonly string color;

	public InspectorNoteAttribute(string header, string color = "white")
	{
		this.header = header;
		this.color = color;
	}
}
