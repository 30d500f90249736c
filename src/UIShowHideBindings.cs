using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A keyboard binding icon that follows the "KB binding icons" setting; every live one is in
/// staticList so the settings toggle can update them all at once.
/// </summary>
public class UIShowHideBindings : MonoBehaviour
{
	public static List<UIShowHideBindings> staticList = new List<UIShowHideBindings>();

	public GameObject target;

	void Awake()
	{
		if (!staticList.Contains(this))
			staticList.Add(this);
	}

	void Start()
	{
		ShowHide();
	}

	void OnDestroy()
	{
		staticList.Remove(this);
	}

	public void ShowHide()
	{
		NGUITools.SetActive(target, UserManager.master.s.showKBbindingIcons);
	}
}
