/*
 * Extends UIRoot by keeping every enabled root in a static list, so the most recently enabled one
 * is reachable as inst. It also computes the manual height and the screen-scale factors, stored in
 * statics, from the screen size and the user's uiScale. Until settings are loaded the uiScale
 * offset is 0, so the offset only applies when SetResolution runs after loading.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIRootBetter : UIRoot
{
	private float maxScaleAmount = 400f;
	public static Vector2 adjustedScreenDimensions = Vector2.zero;
	public static Vector2 adjustedScreenDimensionsMulti = Vector2.zero;
	public static float multiplier = 1f;
	public static float titleMultiplier = 1f;

	public static List<UIRootBetter> instances = new List<UIRootBetter>();
	/// <summary>
	/// The last entry is the most recently enabled root, and null when none is registered.
	/// </summary>
	public static UIRootBetter inst
	{
		get
		{
			if (instances.Count > 0)
				return instances[instances.Count - 1];

			return null;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		if(!instances.Contains(this))
			instances.Add(this);
		SetResolution();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Removing before adding moves a root that is already listed to the end, so it becomes
		// inst.
		if (instances.Contains(this))
			instances.Remove(this);
		instances.Add(this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// The root deregisters on disable and registers again in OnEnable, so a root that is
		// re-enabled rejoins the list.
		if (instances.Contains(this))
			instances.Remove(this);
	}

	[ContextMenu("SetResolution")]
	public void SetResolution()
	{
		SetManualHeight();
		adjustedScreenDimensions.x = Screen.width * multiplier;
		adjustedScreenDimensions.y = Screen.height * multiplier;
		// mx converts the adjusted pixel dimensions into manualHeight units.
		float mx = (float)manualHeight / (float)Screen.height;
		adjustedScreenDimensionsMulti.x = adjustedScreenDimensions.x * mx;
		adjustedScreenDimensionsMulti.y = adjustedScreenDimensions.y * mx;
	}

	/// <summary>
	/// add is round((uiScale - 0.5) * -400), so 0.5 gives no offset. Example at 1920x1080 with
	/// uiScale 0.75: add is -100 and manualHeight is 1030. multiplier is max(720, 980)/1030, about
	/// 0.951, and titleMultiplier is 1030/1080, about 0.954. Screens under 1270 wide use a fixed
	/// 999 plus the offset.
	/// </summary>
	public void SetManualHeight()
	{
		int add = 0;
		if (UserManager.master != null && UserManager.master.settingsLoaded)
			add = Mathf.RoundToInt ((UserManager.master.s.uiScale - 0.5f) * -maxScaleAmount);

		if (Screen.width < 1270)
			manualHeight = 999 + add;
		else
			manualHeight = Screen.height + 50 + add;

		multiplier = (float)Mathf.Max(720, Screen.height + add) / (float)manualHeight;
		titleMultiplier = (float)manualHeight / (float)Screen.height;
	}
}
