using UnityEngine;

/// <summary>
/// One party slot of the online room: the player's name, with the host marked. Index -1 or a null
/// player empties the slot.
/// </summary>
public class UIOnlinePartyManagement : MonoBehaviour
{
	public GameObject root;
	public UILabel playerName;
	public GameObject hostIcon;
	public PhotonPlayer player;

	public void Populate(int index, PhotonPlayer p)
	{
		player = p;
		NGUITools.SetActive(root, index > -1 && p != null);
		if (index < 0 || p == null)
			return;

		playerName.text = string.Format("[aaaaaa]{0} [ffffff]{1}", index + 1, string.IsNullOrEmpty(p.name) ? "ANON" : p.name.ToUpper());
		hostIcon.SetActive(p.isMasterClient);
	}
}
