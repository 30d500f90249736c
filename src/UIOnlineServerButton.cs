/*
 * Shows one game room from the server list as a clickable row and joins that room when it is
 * clicked. UIOnlineServerListV3 feeds each row through SetDetails, which fills the labels, colours
 * the ping, positions the row and enables its controller key, or hides the row when given null.
 * OnClick then uses the stored room to join, first choosing the Photon region for rooms that are
 * not local.
 */
using UnityEngine;

public class UIOnlineServerButton : MonoBehaviour
{
	public GameObject root;
	public Transform _transform;
	public UILabel advantureName;
	public UILabel advantureCreator;
	public UILabel advantureTime;
	public UILabel pingTime;
	public UIWidget pingColor;
	public UILabel[] adventureCharacterName;
	public SQLServerRoom server = null;
	public bool buttonState = false;
	public bool local = false;

	public UIControllerKeys keys;

	private string password = string.Empty;

	public void SetDetails(int index, SQLServerRoom entry)
	{
		if(entry != null)
		{
			advantureName.text = entry.adventure;
			if (!string.IsNullOrEmpty(entry.creator))
			{
				advantureCreator.text = string.Format("[aaaaaa]by [ffffff]{0}", entry.creator);
			}
			else
			{
				advantureCreator.text = string.Empty;
			}
			advantureTime.text = string.Format("[aaaaaa]HOST [ffffff]{0}", entry.hostname);
			adventureCharacterName[0].text = entry.player1;
			// A player slot of "-" marks an open seat and is shown in grey as AVAILABLE.
			if (entry.player2 != "-")
			{
				adventureCharacterName[1].text = entry.player2;
			}
			else
			{
				adventureCharacterName[1].text = "[444444]AVAILABLE";
			}
			if (entry.player3 != "-")
			{
				adventureCharacterName[2].text = entry.player3;
			}
			else
			{
				adventureCharacterName[2].text = "[444444]AVAILABLE";
			}
			if (entry.player4 != "-")
			{
				adventureCharacterName[3].text = entry.player4;
			}
			else
			{
				adventureCharacterName[3].text = "[444444]AVAILABLE";
			}
			// Only pings from 0 to 999 are printed with the region name; any other value shows
			// N/A.
			if (entry.intPing > -1 && entry.intPing < 1000)
			{
				pingTime.text = string.Format("[999999]{0} [ffffff]{1}[999999]ms", ((CloudRegionCode)entry.regionid).ToString().ToUpper(), entry.intPing);
			}
			else
			{
				pingTime.text = "[999999]PING N/A";
			}

			if(entry.intPing < 100)
			{
				pingColor.color = UIOnlineServerListV3.inst.pingColourGood;
			}
			else if(entry.intPing < 160)
			{
				pingColor.color = UIOnlineServerListV3.inst.pingColourOk;
			}
			else
			{
				pingColor.color = UIOnlineServerListV3.inst.pingColourBad;
			}

			// Rows sit 130 units apart, so index 2 lands at y = -260; an index of -1 leaves the
			// row where it is.
			if (index > -1)
			{
				_transform.localPosition = new Vector3(0,-130 * index, 0);
			}
			server = entry;
			keys.SetDisabled(false);
			root.SetActive(true);
			keys.parentContainer = UIOnlineServerListV3.inst.container;
		}
		else
		{
			Destroy(tex);
			tex = null;
			server = null;
			keys.SetDisabled(true);
			root.SetActive(false);
		}
	}
	Texture2D tex = null;

	public void OnClick()
	{
		if(server != null)
		{
			if(server.isLocal)
			{
				UIOnlineServerListV3.inst.OnLostContainerFocus();
				NM.inst.JoinRoom(server.room);
			}
			else
			{
				// Remote rooms need the available region whose code matches the room's regionid;
				// when none matches, the click does nothing.
				Region tr = PhotonNetwork.networkingPeer.AvailableRegions.Find(p => (int)p.Code == server.regionid);
				if(tr != null)
				{
					UIOnlineServerListV3.inst.OnLostContainerFocus();
					NM.inst.currentServer = tr;
					NM.inst.JoinRoom(server.room);
				}
			}
		}
	}
}
