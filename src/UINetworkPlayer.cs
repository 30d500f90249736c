using UnityEngine;

/// <summary>
/// In-game panel for one remote player: name, class, lives, level and health. inst holds the three
/// panels by index.
/// </summary>
public class UINetworkPlayer : MonoBehaviour
{
	public static UINetworkPlayer[] inst = new UINetworkPlayer[3];

	public int index;
	public GameObject root;
	public UILabel nameLabel;
	public UILabel classLabel;
	public UILabel livesLabel;
	public UILabel levelLabel;
	public UISlider healthBar;
	public GameObject deadRoot;
	/// <summary>
	/// True while the panel is shown.
	/// </summary>
	public bool state;

	void Awake()
	{
		inst[index] = this;
	}

	/// <summary>
	/// Health is the fraction of the starting health, 0 to 1.
	/// </summary>
	public void Setup(string playerName, string playerClass, int lives, int level, float health, bool dead)
	{
		nameLabel.text = playerName.ToUpper();
		classLabel.text = playerClass;
		livesLabel.text = string.Format("[999999]LIVES [ffffff]{0}", lives);
		levelLabel.text = string.Format("[999999]LVL [ffffff]{0}", level);
		healthBar.value = Mathf.Clamp01(health);
		deadRoot.SetActive(dead);
		if (!state)
		{
			state = true;
			NGUITools.SetActive(root, true);
		}
	}

	public void Close()
	{
		state = false;
		NGUITools.SetActive(root, false);
	}
}
