using UnityEngine;

/// <summary>
/// Editor panel that opens and closes, and slides between its open place and its place at the top
/// of the screen.
/// </summary>
public class UITogglePanel : MonoBehaviour
{
	public GameObject root;
	public bool isOpen;

	public Vector3 posOpen;
	public Vector3 posTop;

	// Hidden with the panel when it closes for a screenshot.
	public GameObject[] screenshotHide;

	/// <summary>
	/// Returns the new state.
	/// </summary>
	public bool Toggle(bool state)
	{
		this.isOpen = state;
		NGUITools.SetActive(this.root, state);
		return state;
	}

	public bool Toggle()
	{
		return this.Toggle(!this.isOpen);
	}

	/// <summary>
	/// Like Toggle, and also hides or shows the screenshotHide objects.
	/// </summary>
	public bool ToggleSS()
	{
		bool state = this.Toggle(!this.isOpen);
		foreach (GameObject go in this.screenshotHide)
		{
			NGUITools.SetActive(go, state);
		}
		return state;
	}

	public void ToggleOpen()
	{
		this.transform.localPositionTo(0.2f, this.posOpen, false);
	}

	public void ToggleTop()
	{
		this.transform.localPositionTo(0.2f, this.posTop, false);
	}
}
