using UnityEngine;

/// <summary>
/// A health or mana vial lying in the level. pickedUp stops it from being counted twice; taking
/// it plays the loot sound and removes it.
/// </summary>
public class Potion : MonoBehaviour
{
	public bool pickedUp;

	public void OnPickup(CharController c)
	{
		SoundManager.inst.PlaySFXat(SFX.Loot_Pickup, transform.position, 1f);
		Destroy(gameObject);
	}
}
