using UnityEngine;

/// <summary>
/// One row in the online friends list; SetDetails fills it from a friend's room entry or hides it
/// when the entry is null.
/// </summary>
public class UIOnlineFriend : MonoBehaviour
{
	public GameObject root;
	public Transform _transform;
	public UILabel friendName;
	public UILabel friendAdventure;
	public UILabel friendParty;
	public UILabel pingTime;
	public UIControllerKeys keys;
	public FriendStatus friend = null;

	public void SetDetails(int index, FriendStatus entry)
	{
		friend = entry;
		if (entry == null)
		{
			keys.SetDisabled(true);
			root.SetActive(false);
			return;
		}

		friendName.text = string.Format("{0} [aaaaaa]{1}", entry.name, entry.character);
		friendAdventure.text = string.Format("[aaaaaa]{0} [ffffff]{1}", entry.host ? "HOSTING" : "PLAYING", entry.adventure);
		friendParty.text = string.Format("[aaaaaa]PARTY [ffffff]{0}[aaaaaa]/4  LEVEL [ffffff]{1}-{2}", entry.partyCount, entry.levelMin, entry.levelMax);
		if (entry.ping > -1 && entry.ping < 1000)
			pingTime.text = string.Format("[999999]{0} [ffffff]{1}[999999]ms", ((CloudRegionCode)entry.region).ToString().ToUpper(), entry.ping);
		else
			pingTime.text = "[999999]PING N/A";

		// Rows stack 130 units apart, like the game rows.
		if (index > -1)
			_transform.localPosition = new Vector3(0, -130 * index, 0);
		keys.SetDisabled(false);
		root.SetActive(true);
		keys.parentContainer = UIOnlineServerListV3.inst.container;
	}
}
