using UnityEngine;

/// <summary>
/// A key placed in the editor. In play the key shows at once, unless a logic event is linked to
/// it (eventDriven), in which case it stays hidden until the event's SPAWN.
/// </summary>
public class KeyProp : MonoBehaviour
{
	public LockKeys keyIndex = LockKeys.RED;
	public bool eventDriven;
	/// <summary>The key pickup, holding the InteractiveObject of the key's colour.</summary>
	public GameObject key;

	void OnEnterGameplay()
	{
		if (key != null)
			key.SetActive(!eventDriven);
	}

	void OnEnterCraft()
	{
		if (key != null)
			key.SetActive(true);
	}

	public void Spawn()
	{
		if (key != null)
			key.SetActive(true);
	}
}
