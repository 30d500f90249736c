using UnityEngine;

/// <summary>
/// End panel of the dragon lair, shown in place of the adventure game over panel.
/// </summary>
public class UIDragonGameOver : MonoBehaviour
{
	public static UIDragonGameOver inst;

	public GameObject root;
	public UIContainer container;

	void Awake()
	{
		inst = this;
	}

	public void Toggle(bool state)
	{
		NGUITools.SetActive(root, state);
		if (state)
			GamepadManager.inst.SetUIContainer(IC.inst.masterID, container, false, false, true);
	}
}
