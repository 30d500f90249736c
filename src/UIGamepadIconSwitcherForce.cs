using UnityEngine;

/// <summary>
/// A button prompt with one icon per controller brand; only the icon of the player's pad shows.
/// </summary>
public class UIGamepadIconSwitcherForce : MonoBehaviour
{
	// One icon per brand number; icon 0 also stands for an unknown pad.
	public UISprite[] icons;
	public float inactiveAlpha = 0.3f;

	public bool Visible
	{
		get { return this.gameObject.activeSelf; }
	}

	public void Show(bool state)
	{
		NGUITools.SetActive(this.gameObject, state);
	}

	public void ShowIcon(int brand)
	{
		if (brand < 0 || brand >= this.icons.Length)
		{
			brand = 0;
		}
		for (int i = 0; i < this.icons.Length; i++)
		{
			NGUITools.SetActive(this.icons[i].cachedGameObject, i == brand);
		}
	}

	/// <summary>
	/// Dims the prompt while its action is unavailable, e.g. no earlier page.
	/// </summary>
	public void MakeLookInActive(bool state)
	{
		for (int i = 0; i < this.icons.Length; i++)
		{
			this.icons[i].alpha = state ? this.inactiveAlpha : 1f;
		}
	}
}
