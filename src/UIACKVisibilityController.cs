/*
 * Each time it is enabled, it loads four visual settings from the master user's saved settings
 * into their toggle components, so the toggles always show the stored values when the panel
 * appears.
 */
using UnityEngine;

public class UIACKVisibilityController : MonoBehaviour
{
	public UIToggleComponent visualAccessibility;
	public UIToggleComponent visualItemnames;
	public UIToggleComponent visualConnectionLines;
	public UIToggleComponent visualLights;

	private void OnEnable()
	{
		this.visualAccessibility.SetState(UserManager.master.s.visualAccessibility);
		this.visualItemnames.SetState(UserManager.master.s.visualItemnames);
		this.visualConnectionLines.SetState(UserManager.master.s.visualConnectionLines);
		this.visualLights.SetState(UserManager.master.s.visualLights);
	}
}
