// Stand-in for NGUI (UIToggle): an on/off state that fires onChange, flipped by a click, with radio groups; draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	static List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group;
	public UIWidget activeSprite;
	public bool startsActive;
	public bool optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool mIsActive;
	bool mInit;

	/// <summary>In a group, a toggle is turned off only by turning another one on (unless optionCanBeNone).</summary>
	public bool value
	{
		get { return mInit ? mIsActive : startsActive; }
		set { if (group == 0 || value || optionCanBeNone) Set(value); }
	}

	public void Set(bool state)
	{
		if (!mInit) { mInit = true; mIsActive = startsActive; }
		if (mIsActive == state) return;
		if (state && group != 0)
			foreach (UIToggle t in list.ToArray())
				if (t != this && t.group == group) t.Set(false);
		mIsActive = state;
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
		UIToggle before = current;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = before; }
	}

	// A click (the OnClick message, as NGUI delivers it) flips the toggle.
	void OnClick() { if (enabled) value = !value; }

	void OnEnable() { list.Add(this); }

	void OnDisable() { list.Remove(this); }
}
