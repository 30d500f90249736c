using UnityEngine;

/// <summary>
/// "Press start to join" prompt for a second local player; hidden while a player is being added.
/// </summary>
public class UIDropInMessage : MonoBehaviour
{
	public static UIDropInMessage inst;

	public GameObject root;

	void Awake()
	{
		inst = this;
	}

	public void TurnOn()
	{
		NGUITools.SetActive(root, true);
	}

	public void TurnOff()
	{
		NGUITools.SetActive(root, false);
	}
}
