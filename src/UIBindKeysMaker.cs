using UnityEngine;

/// <summary>
/// The key binding panel; IsOpen is true while its object is active, so Escape does not close the
/// menu behind it.
/// </summary>
public class UIBindKeysMaker : MonoBehaviour
{
	public static bool IsOpen;

	void OnEnable()
	{
		IsOpen = true;
	}

	void OnDisable()
	{
		IsOpen = false;
	}
}
