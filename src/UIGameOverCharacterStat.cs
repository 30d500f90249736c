/*
 * Fills one row of a character's game-over stats, or a totals row with blank name and time, and
 * shows or hides it through root.
 */
using UnityEngine;

public class UIGameOverCharacterStat : MonoBehaviour {
	public GameObject root;
	public UILabel _name;
	public UILabel _time;
	public UILabel _deaths;
	public UILabel _kills;
	public UILabel _chests;
	public UILabel _loot;
	public UILabel _gold;

	public void Populate(string name, string time, int deaths, int kills, int chests, int loot, int gold) {
		_name.text = name;
		_time.text = time;
		_deaths.text = deaths.ToString();
		_kills.text = kills.ToString();
		_chests.text = chests.ToString();
		_loot.text = loot.ToString();
		_gold.text = gold.ToString();

		root.SetActive(true);
	}

	/// <summary>
	/// The totals row sits at y = -(character count + 1) * 24; with three characters that is -96.
	/// </summary>
	public void PopulateTotal(int deaths, int kills, int chests, int loot, int gold) {
		_name.text = string.Empty;
		_time.text = string.Empty;
		_deaths.text = deaths.ToString();
		_kills.text = kills.ToString();
		_chests.text = chests.ToString();
		_loot.text = loot.ToString();
		_gold.text = gold.ToString();

		// The y translation from this prefab
		transform.localPosition = new Vector3(0f, (GM.theCharacters.Count + 1) * -24, 0f);

		root.SetActive(true);
	}

	/// <summary>
	/// Only root is deactivated; the labels keep their last values until the next Populate call.
	/// </summary>
	public void Hide() {
		root.SetActive(false);
	}
}
