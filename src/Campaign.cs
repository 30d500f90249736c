/*
 * Holds one campaign's metadata and its ordered list of adventure ids, which JsonFx serializes
 * apart from the [JsonIgnore] runtime fields: stats, statsTotal, progress and isNew. A new
 * campaign gets a fresh Guid id and takes its creator from UserManager.master. CountStatTotals
 * folds the per-adventure stats into statsTotal. LoadProgress links the campaign to a
 * CampaignProgress entry in CampaignManager.inst.progress. The copy methods pull fields from
 * another Campaign or from a flat CampaignTemp, whose adventure ids are one comma-joined string.
 */
using System;
using System.Collections.Generic;
using RPG;
using Pathfinding.Serialization.JsonFx;
using Pathfinding.Util;

public class Campaign
{
	public string id;
	public string name;
	public string creator;
	public string creatorid;
	public string description;
	public int diff;
	public int version;
	public float gameversion;
	public int reported;
	public AdventureState state;
	
	public List<string> adventures;
	public List<string> tags;
	
	[JsonIgnore]
	public AdventureStat statsTotal;
	[JsonIgnore]
	public CampaignProgress progress;
	[JsonIgnore]
	public bool isNew;
	[JsonIgnore]
	public List<AdventureStat> stats = new List<AdventureStat>();
	
	public Campaign()
	{
		id = Pathfinding.Util.Guid.NewGuid().ToString();
		name = string.Empty;

		// With no s on the master user, creator stays empty, but creatorid is still read from
		// UserManager.master.
		if (UserManager.master.s != null) 
		{
			creator = UserManager.master.s.playername;
		}
		else 
		{	
			creator = string.Empty;
		}

		creatorid = UserManager.master.identifier;
		
		description = string.Empty;
		diff = -1;
		reported = -1;
		state = AdventureState.UNPUBLISHED;
		version = 0;
		gameversion = GM.version;
		
		adventures = new List<string>();
		tags = new List<string>();
	}
	
	public void GetNewID()
	{
		id = Pathfinding.Util.Guid.NewGuid().ToString();
	}

	/// <summary>
	/// Counters are summed, but campaignID is overwritten, so it ends with the last stat's value.
	/// statsTotal must already exist, and only CountStatTotals creates it.
	/// </summary>
	void AddToTotals (AdventureStat stat)
	{
		statsTotal.plays += stat.plays;
		statsTotal.complete += stat.complete;
		statsTotal.time += stat.time;
		statsTotal.death += stat.death;
		statsTotal.kills += stat.kills;
		statsTotal.loot += stat.loot;
		statsTotal.gold += stat.gold;
		statsTotal.levels += stat.levels;
		statsTotal.xp += stat.xp;
		statsTotal.likes += stat.likes;
		statsTotal.nlikes += stat.nlikes;
		statsTotal.dislikes += stat.dislikes;
		statsTotal.tagcount += stat.tagcount;
		statsTotal.commentcount += stat.commentcount;
		statsTotal.reportcount0 += stat.reportcount0;
		statsTotal.reportcount1 += stat.reportcount1;
		statsTotal.reportcount2 += stat.reportcount2;
		statsTotal.campaignID = stat.campaignID;
	}
	
	/// <summary>
	/// statsTotal is rebuilt from a new AdventureStat on each call, so repeated calls do not double
	/// count. With an empty stats list it stays that untouched new instance.
	/// </summary>
	public void CountStatTotals()
	{
		statsTotal = new AdventureStat ();
		foreach (AdventureStat stat in stats) 
		{
			AddToTotals (stat);
		}
	}
	
	public void LoadProgress()
	{
		// When no entry has this id, a new one is created and added to the shared list, so later
		// lookups find it. id is reassigned in every branch, so a progress kept across GetNewID
		// follows the new id.
		if (progress == null) {
			progress = CampaignManager.inst.progress.Find (p => p.id == id);
			
			if (progress == null) {
				progress = new CampaignProgress ();
				progress.id = id;
				CampaignManager.inst.progress.Add (progress);
			} else {
				progress.id = id;
			}
		} else 
		{
			progress.id = id;
		}

		// An adventureBest of -1 is the unset default. Example: a completed campaign with 5
		// adventures gets 4, and an unfinished one at adventureIndex 2 gets 2. A completed
		// campaign with no adventures gets -1 and stays unset.
		if (progress != null && progress.adventureBest == -1) 
		{	
			if(progress.complete) 
			{
				progress.adventureBest = adventures.Count - 1;
			} 
			else
			{
				progress.adventureBest = progress.adventureIndex;
			}
		}
	}
	
	/// <summary>
	/// Copies metadata only; id, state, adventures and tags are left as they are.
	/// </summary>
	public void CopyFrom(Campaign from)
	{
		name = from.name;
		description = from.description;
		
		creator = from.creator;
		creatorid = from.creatorid;
		
		version = from.version;
		gameversion = from.gameversion;
		
		diff = from.diff;
		reported = from.reported;
	}
	
	/// <summary>
	/// Like CopyFrom, but it also replaces adventures and tags with new lists, so later edits to
	/// either campaign do not reach the other.
	/// </summary>
	public void UpdateFrom(Campaign from)
	{
		name = from.name;
		description = from.description;
		
		creator = from.creator;
		creatorid = from.creatorid;
		
		version = from.version;
		gameversion = from.gameversion;
		adventures = new List<string> (from.adventures);
		tags = new List<string> (from.tags);
		
		diff = from.diff;
		reported = from.reported;
	}
	
	public void CopyFromTemp(CampaignTemp temp) {
		
		id = temp.id;
		name = temp.name;
		description = temp.description;
		
		creator = temp.creator;
		creatorid = temp.creatorid;
		
		version = temp.version;
		gameversion = temp.gameversion;
		reported = temp.reported;
		
		diff = temp.diff;
		
		// Splitting on commas keeps empty entries, so an empty ids string yields a single empty
		// id.
		string[] idList = temp.ids.Split(",".ToCharArray());
		adventures.Clear ();
		
		for (int i=0; i<idList.Length; i++) {
			adventures.Add(idList[i]);
		}
	}

	/// <summary>
	/// Example: [a, b, a, c] becomes [a, b, c], with one warning for a.
	/// </summary>
	public void DeDuplicateAdventures()
	{
		List<string> check = new List<string> ();
		foreach (string a in adventures) 
		{
			if (!check.Contains (a)) 
			{
				check.Add (a);
			}
			else
			{
				// A duplicate is reported and skipped; only its first occurrence is kept.
				UnityEngine.Debug.LogWarning(string.Format("Found duplicate adventure id in campaign {0} : {1} by {2}", id, a, UserManager.master.identifier));
			}
		}
		// First occurrences keep their original order.
		adventures = new List<string> (check);
	}
	
}

/// <summary>
/// Tracks a player's place in one campaign, matched by id. adventureBest is -1 until LoadProgress
/// fills it.
/// </summary>
public class CampaignProgress
{
	public string id;
	public int adventureIndex;
	public int adventureBest;
	public bool complete;
	
	public CampaignProgress()
	{
		id = string.Empty;
		adventureIndex = 0;
		adventureBest = -1;
		complete = false;
	}

	/// <summary>
	/// Maps the unset -1 to 0, so callers always get a usable index.
	/// </summary>
	public int adventureIconIndex
	{
		get {
			if (adventureBest > -1) {
				return adventureBest;
			} else {
				return 0;
			}
		}
	}
}

/// <summary>
/// Flat form of a campaign, with adventure ids joined by commas in ids, which CopyFromTemp reads
/// back.
/// </summary>
public class CampaignTemp
{
	public string id;
	public string name;
	public string creator;
	public string creatorid;
	public string description;
	public int diff;
	public int version;
	public float gameversion;
	public int reported;
	public string ids;
	
	public CampaignTemp() 
	{
		
		id = string.Empty;
		name = string.Empty;
		
		creator = string.Empty;
		creatorid = UserManager.master.identifier;
		
		description = string.Empty;
		diff = -1;
		
		reported = -1;
		version = 0;
		gameversion = GM.version;
		ids = string.Empty;
		
	}
	
}
