/*
 * Holds data classes for listing online rooms and the status of friends. SQLServerRoom carries the
 * fields of one room entry, which its constructor sets to empty or zero defaults.
 * CreateFromRoomInfo overwrites some of these fields from a room's custom properties, marks the
 * entry local, and builds display lines for up to four player slots. FriendStatus is a plain
 * record whose constructor sets defaults such as ping -1, region -1 and a level range of 1 to 60.
 */
using System;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

public class SQLServerRoom
{
  public string hostid;
  public float networkversion;
  public string room;
  public int playercount;
  public int ping;
  public int regionid;
  public string adventure;
  public string creator;
  public string hostname;
  public int visible;
  public string player1;
  public string player2;
  public string player2_id;
  public string player2_name;
  public string player3;
  public string player3_id;
  public string player3_name;
  public string player4;
  public string player4_id;
  public string player4_name;
  public int platformid;

  public int diff;

  public int levelMin;
  public int levelMax;

  /// <summary>
  /// JsonIgnore keeps intPing and isLocal out of JsonFx serialization, so they are neither read
  /// from nor written to JSON.
  /// </summary>
  [JsonIgnore]
  public int intPing;
  [JsonIgnore]
  public bool isLocal;

  public SQLServerRoom()
  {
  	hostid=string.Empty;
  	networkversion=0f;
  	room=string.Empty;
  	playercount=0;
  	ping = 0;
  	regionid = -1;
  	adventure=string.Empty;
  	creator=string.Empty;
  	hostname=string.Empty;
  	visible=1;
  	player1=string.Empty;
  	player2=string.Empty;
  	player3=string.Empty;
  	player4=string.Empty;
  	player2_id=string.Empty;
  	player3_id=string.Empty;
  	player4_id=string.Empty;
  	player2_name=string.Empty;
  	player3_name=string.Empty;
  	player4_name=string.Empty;
  	intPing=0;
  	platformid=0;
  	diff=0;
  	isLocal = false;
  }

	/// <summary>
	/// Reads properties by exact key name; each (int) cast needs the property to hold a boxed int,
	/// or an InvalidCastException is thrown. Fields not assigned here, such as networkversion,
	/// regionid and the player id and name fields, keep their previous values.
	/// </summary>
	public void CreateFromRoomInfo(RoomInfo r)
	{
		hostid = r.customProperties["I0"].ToString();
		room = r.name;
		playercount = r.playerCount;
		ping = (int)r.customProperties["P0"];
		adventure = r.customProperties["ADVENTURE"].ToString().ToUpper();
		creator = r.customProperties["CREATOR"].ToString().ToUpper();
		hostname = r.customProperties["HOST"].ToString().ToUpper();
		isLocal = true;
		// Slot one is always formatted. Each line shows the upper-cased N value, the L value after
		// a LVL label and the upper-cased C value, wrapped in bracketed hex colour tags.
		player1 = string.Format("[ffffff]{0}  [aaaaaa]LVL [ffffff]{1}  [aaaaaa]{2}",r.customProperties["N0"].ToString().ToUpper(),((int)r.customProperties["L0"]),r.customProperties["C0"].ToString().ToUpper());
		// A slot whose N value is an empty string is shown as "-", and its L and C keys are not
		// read.
		if(!string.IsNullOrEmpty(r.customProperties["N1"].ToString()))
		{
			player2 = string.Format("[ffffff]{0}  [aaaaaa]LVL [ffffff]{1}  [aaaaaa]{2}",r.customProperties["N1"].ToString().ToUpper(),((int)r.customProperties["L1"]),r.customProperties["C1"].ToString().ToUpper());
		}
		else
		{
			player2 = "-";
		}
		if(!string.IsNullOrEmpty(r.customProperties["N2"].ToString()))
		{
			player3 = string.Format("[ffffff]{0}  [aaaaaa]LVL [ffffff]{1}  [aaaaaa]{2}",r.customProperties["N2"].ToString().ToUpper(),((int)r.customProperties["L2"]),r.customProperties["C2"].ToString().ToUpper());
		}
		else
		{
			player3 = "-";
		}
		if(!string.IsNullOrEmpty(r.customProperties["N3"].ToString()))
		{
			player4 = string.Format("[ffffff]{0}  [aaaaaa]LVL [ffffff]{1}  [aaaaaa]{2}",r.customProperties["N3"].ToString().ToUpper(),((int)r.customProperties["L3"]),r.customProperties["C3"].ToString().ToUpper());
		}
		else
		{
			player4 = "-";
		}
	}


}

public class FriendStatus
{
	public string name;
	public int ping;
	public string room;
	public bool host;
	public string adventure;
	public string character;
	public int partyCount;
  
	public int region;

	public int levelMin;
	public int levelMax;

	public FriendStatus()
	{
		name = string.Empty;
		ping = -1;
		room = string.Empty;
		host = false;
		adventure = string.Empty;
		character = string.Empty;
		partyCount = 0;
		region = -1;
		levelMin = 1;
		levelMax = 60;
	}
}
