/*
 * Shows or hides the key-binding screen through a singleton; closing it makes the first
 * UISecondaryAttack entry refresh its bindings.
 */
using UnityEngine;

public class UIKeybindingManager : MonoBehaviour {
	public static UIKeybindingManager	inst;
	public GameObject	root;


	void Awake()
	{
		inst = this;
	}

	public void Toggle(bool state)
	{
		root.SetActive(state);
	}

	public void Close()
	{
		Toggle(false);

		if (UISecondaryAttack.inst[0] != null)
		{
			UISecondaryAttack.inst[0].UpdateKeybindings();
		}
	}
}
