using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

/// <summary>
/// Holds the campaigns: the player's own (local, "{uid}_LC"), the ones downloaded to the world map
/// (online, "{uid}_OC") and the play progress through them ("{uid}_PC"). ready is set once all
/// three are loaded.
/// </summary>
public class CampaignManager : MonoBehaviour
{
	public static CampaignManager inst;
	public static bool ready = false;

	public Campaign currentCampaign;
	public List<Campaign> localCampaigns = new List<Campaign>();
	public List<Campaign> onlineCampaigns = new List<Campaign>();
	public List<CampaignProgress> progress = new List<CampaignProgress>();

	void Awake()
	{
		inst = this;
		DontDestroyOnLoad(this);
	}

	IEnumerator Start()
	{
		// The master user is created during boot; the files are named after it.
		while (UserManager.master == null)
		{
			yield return null;
		}
		FileIO.LoadBytesFromCloud_Validate_User(UserManager.master, "LC", "adventures", delegate (string data) { localCampaigns = Read<Campaign>(data); });
		FileIO.LoadBytesFromCloud_Validate_User(UserManager.master, "OC", "adventures", delegate (string data) { onlineCampaigns = Read<Campaign>(data); });
		FileIO.LoadBytesFromCloud_Validate_User(UserManager.master, "PC", "adventureIndex", delegate (string data) { progress = Read<CampaignProgress>(data); });
		foreach (Campaign c in onlineCampaigns)
		{
			c.LoadProgress();
		}
		ready = true;
	}

	static List<T> Read<T>(string data)
	{
		if (!string.IsNullOrEmpty(data))
		{
			IList<T> list = new JsonReader(data).Deserialize<IList<T>>();
			if (list != null)
			{
				return new List<T>(list);
			}
		}
		return new List<T>();
	}

	static void Write(string key, object list)
	{
		StringBuilder json = new StringBuilder();
		new JsonWriter(json).Write(list);
		FileIO.SaveBytesDualLoaction_User(UserManager.master, key, ZipHelper.CompressString(json.ToString()));
	}

	public void SaveCampaigns_Local()
	{
		Write("LC", localCampaigns);
	}

	public void SaveCampaigns_Online()
	{
		Write("OC", onlineCampaigns);
	}

	public void SaveCampaigns_Progress()
	{
		Write("PC", progress);
	}

	public int SortName(Campaign a, Campaign b)
	{
		return string.Compare(a.name, b.name, System.StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// The campaign section of the creator stats reply: one AdventureStat per published campaign
	/// adventure, handed to the player's campaign it belongs to and totalled there.
	/// </summary>
	public void ProcessCampaignAdventureStatsDownload(string data)
	{
		IList<AdventureStat> stats = new JsonReader(data).Deserialize<IList<AdventureStat>>();
		if (stats == null)
		{
			return;
		}
		foreach (Campaign c in localCampaigns)
		{
			c.stats = new List<AdventureStat>();
			foreach (AdventureStat s in stats)
			{
				if (s != null && s.campaignID == c.id)
				{
					c.stats.Add(s);
				}
			}
			c.CountStatTotals();
		}
	}

	/// <summary>
	/// Uploads the current campaign: its details and adventure ids. On success it counts as
	/// published and the local list is saved.
	/// </summary>
	public void Publish_Campaign()
	{
		Campaign c = currentCampaign;
		if (c == null)
		{
			return;
		}
		GM.inst.ShowMessage(string.Format("PUBLISHING {0}", c.name), 0);
		c.version++;
		c.gameversion = GM.version;
		c.creatorid = UserManager.master.identifier;

		WWWForm form = new WWWForm();
		form.AddField("id", c.id);
		form.AddField("name", c.name);
		form.AddField("description", c.description);
		form.AddField("creator", c.creator);
		form.AddField("creatorid", c.creatorid);
		form.AddField("version", c.version.ToString());
		form.AddField("gv", string.Format("{0:0.0}", GM.version));
		form.AddField("platform", UserManager.master.s.platformID);
		form.AddField("diff", c.diff);
		form.AddField("ids", string.Join(",", c.adventures.ToArray()));
		form.AddField("tags", string.Join(",", c.tags.ToArray()));
		CoroutineHandler.DataConnection(form, "https://adventure-server.example/api/campaign_publish1.php", delegate (string message, bool success) {
			uTools.Log("PUBLISHING CAMPAIGN: " + message, Color.magenta);
			if (success)
			{
				c.state = AdventureState.PUBLISHED;
			}
			SaveCampaigns_Local();
			GM.inst.ShowMessage(string.Format("PUBLISHING {0} :: {1}", c.name, success ? "SUCCESS" : "FAILED"), 0, 3);
		});
	}
}
