/*
 * Shows one adventure stat inside a campaign block, or the campaign totals when index is -1, and
 * when clicked opens the details pop-up with the cached stat. Unlike the main dashboard rows it
 * has no hidden state. Listed rows are not moved here; Position places only the totals row.
 */
using System;
using System.Linq;
using UnityEngine;

public class UIDashboardCampaignAdventure : MonoBehaviour
{
	public Transform _transform;
	public UIControllerKeys key;
	public UILabel arank;
	public UILabel aname;
	public UILabel plays;
	public UILabel completes;
	public UILabel t_agv;
	public UILabel death;
	public UILabel kills;
	public UILabel loot;
	public UILabel gold;
	public UILabel levels;
	public UILabel xp;
	public UILabel likes;
	public UILabel nlikes;
	public UILabel dislikes;
	public UILabel tags;
	public UILabel comments;
	public UILabel report0;
	public UILabel report1;
	public UILabel report2;
	public UILabel report3;
	public UILabel report_actual;
	private string adventureID;
	/// <summary>
	/// Kept for OnClick, which does nothing until a stat has been set.
	/// </summary>
	private AdventureStat cachedStat;
	
	public void Populate(int index, AdventureStat stat)
	{
		if (stat != null)
		{
			if (index > -1)
			{
				base.name = string.Format("stat_row_{0}", index);
				this.aname.text = stat.aname;
				this.t_agv.text = this.FormatTime(stat.time / (float)stat.plays);
				this.arank.text = string.Format("#{0:0}", stat.score);
			}
			else
			{
				// For the totals label, an empty campaign id counts all creator stats; otherwise
				// it counts the adventures of the local campaign with that id, or shows nothing if
				// no campaign matches.
				if (string.IsNullOrEmpty(stat.campaignID))
				{
					this.aname.text = string.Format("{0} ADVENTURES", AdventureManager.inst.creatorStats.Count);
				}
				else
				{
					Campaign campaign = CampaignManager.inst.localCampaigns.Find((Campaign p) => p.id == stat.campaignID);
					if (campaign != null)
					{
						this.aname.text = string.Format("{0} ADVENTURES", campaign.adventures.Count);
					}
					else
					{
						this.aname.text = string.Empty;
					}
				}
				this.t_agv.text = this.FormatTime(stat.time / (float)stat.plays);
			}
			this.cachedStat = stat;
			this.plays.text = stat.plays.ToString();
			this.completes.text = stat.complete.ToString();
			this.death.text = stat.death.ToString();
			this.kills.text = stat.kills.ToString();
			this.loot.text = stat.loot.ToString();
			this.gold.text = stat.gold.ToString();
			this.levels.text = stat.levels.ToString();
			this.xp.text = stat.xp.ToString();
			this.tags.text = stat.tagcount.ToString();
			this.comments.text = stat.commentcount.ToString();
			this.likes.text = stat.likes.ToString();
			this.nlikes.text = stat.nlikes.ToString();
			this.dislikes.text = stat.dislikes.ToString();
			this.report0.text = stat.reportcount0.ToString();
			this.report1.text = stat.reportcount1.ToString();
			this.report2.text = stat.reportcount2.ToString();
			this.report3.text = stat.reportcount3.ToString();
			// Same report labels as the main dashboard row; unlisted ids show NO.
			switch (stat.reportid)
			{
			default:
				this.report_actual.text = "NO";
				break;
			case 0:
				this.report_actual.text = "CONTENT";
				break;
			case 1:
				this.report_actual.text = "EXPLOIT";
				break;
			case 2:
				this.report_actual.text = "EXIT";
				break;
			case 3:
				this.report_actual.text = "POINTLESS";
				break;
			case 10:
				this.report_actual.text = "IN REVIEW";
				break;
			}
			if (stat.likes > stat.dislikes)
			{
				this.likes.color = Color.green;
			}
			else if (stat.likes < stat.dislikes)
			{
				this.dislikes.color = Color.red;
			}
			this.adventureID = stat.aid;
			// Reactivates the row, since an earlier null may have hidden it.
			base.gameObject.SetActive(true);
		}
		else
		{
			base.gameObject.SetActive(false);
			this.adventureID = null;
		}
	}
	
	/// <summary>
	/// Same clamped mm:ss format as the main row: 75 seconds gives 01:15.
	/// </summary>
	public string FormatTime(float time)
	{
		int minutes = Mathf.Clamp(Mathf.FloorToInt(time / 60f), 0, 59);
		int seconds = Mathf.Clamp(Mathf.FloorToInt(time - (float)(minutes * 60)), 0, 59);
		return string.Format("{0:00}:{1:00}", minutes, seconds);
	}
	
	public void OnClick()
	{
		if (this.cachedStat != null)
		{
			UICreatorDashboard.inst.ShowCampaignAdventureDetails(this.cachedStat, this.key);
		}
	}
	
	/// <summary>
	/// Slot 0 is at y -62 and each slot is 24 lower.
	/// </summary>
	public void Position(int slot)
	{
		base.transform.localPosition = new Vector3(0f, (float)(-62 + slot * -24), 0f);
	}
}
