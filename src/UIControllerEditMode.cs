using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tags an editor mode key with the mode and sub-mode it picks, so code can find the key for a
/// mode (the eyedropper moves focus as if the player had picked it).
/// </summary>
public class UIControllerEditMode : MonoBehaviour
{
	static List<UIControllerEditMode> modes = new List<UIControllerEditMode>();

	public EditModes editMode;
	public EditSubModes subMode;
	public UIControllerKeys keys;

	void Awake()
	{
		if (this.keys == null)
		{
			this.keys = this.GetComponent<UIControllerKeys>();
		}
		UIControllerEditMode.modes.Add(this);
	}

	void OnDestroy()
	{
		UIControllerEditMode.modes.Remove(this);
	}

	/// <summary>
	/// Null when no key is tagged with the pair.
	/// </summary>
	public static UIControllerKeys GetController(EditModes editMode, EditSubModes subMode)
	{
		foreach (UIControllerEditMode m in UIControllerEditMode.modes)
		{
			if (m.editMode == editMode && m.subMode == subMode)
			{
				return m.keys;
			}
		}
		return null;
	}
}
