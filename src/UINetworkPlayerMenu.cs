using UnityEngine;

/// <summary>
/// Menu panel for one remote player: the player's name and where in the menus they are. inst holds
/// the three panels by index.
/// </summary>
public class UINetworkPlayerMenu : MonoBehaviour
{
	public static UINetworkPlayerMenu[] inst = new UINetworkPlayerMenu[3];

	public int index;
	public GameObject root;
	public UILabel nameLabel;
	public UILabel locationLabel;
	/// <summary>
	/// True while the panel is shown.
	/// </summary>
	public bool state;

	void Awake()
	{
		inst[index] = this;
	}

	/// <summary>
	/// location is an OnlineStateLocations value, as sent in the player's "S" property.
	/// </summary>
	public void UpdateData(PhotonPlayer player, int location)
	{
		nameLabel.text = string.IsNullOrEmpty(player.name) ? "ANON" : player.name.ToUpper();
		locationLabel.text = string.Format("[999999]{0}", ((OnlineStateLocations)location).ToString().ToUpper());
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
