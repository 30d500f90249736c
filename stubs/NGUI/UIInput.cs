// Stand-in for NGUI (UIInput): a text field that holds its value, shows it on its label and fires onChange/onSubmit; no typing is simulated.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput current;
	public static UIInput selection;

	public UILabel label;
	public int characterLimit;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string mValue = "";
	string mDefaultText = "";

	public string defaultText { get { return mDefaultText; } set { mDefaultText = value ?? ""; UpdateLabel(); } }

	public string value
	{
		get { return mValue; }
		set
		{
			value = value ?? "";
			if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
			if (mValue == value) return;
			mValue = value;
			UpdateLabel();
			Run(onChange);
		}
	}

	/// <summary>Selecting goes through UICamera.selectedObject, as NGUI does.</summary>
	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (value) UICamera.selectedObject = gameObject;
			else if (isSelected) UICamera.selectedObject = null;
		}
	}

	public void Submit() { Run(onSubmit); }

	void OnSelect(bool selected)
	{
		if (selected) selection = this;
		else if (selection == this) selection = null;
		UpdateLabel();
	}

	void UpdateLabel()
	{
		if (label != null) label.text = (mValue.Length == 0 && !isSelected) ? mDefaultText : mValue;
	}

	void Run(List<EventDelegate> list)
	{
		UIInput before = current;
		current = this;
		try { EventDelegate.Execute(list); }
		finally { current = before; }
	}
}
