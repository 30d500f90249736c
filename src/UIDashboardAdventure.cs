/*
 * Shows one adventure's stats as a dashboard row, or the totals row when index is -1, and opens
 * that adventure's details when clicked. Hidden adventures show dashes and HIDDEN, and a null stat
 * deactivates the row.
 */
using System;
using UnityEngine;

public class UIDashboardAdventure : MonoBehaviour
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
	/// <summary>
	/// Set by Populate and cleared on null; OnClick passes it to the dashboard.
	/// </summary>
	private string adventureID;
	
	public void Populate(int index, AdventureStat stat)
	{
		if (stat != null)
		{
			if (index > -1)
			{
				// Listed rows start at y 22 and step 26 down per index, so row 2 goes to y -30.
				this._transform.localPosition = new Vector3(-480f, (float)(22 - index * 26), 0f);
				base.name = string.Format("stat_row_{0}", index);
				this.aname.text = stat.aname;
				if (stat.state != AdventureState.HIDDEN)
				{
					// Average time per play, shown as mm:ss.
					this.t_agv.text = this.FormatTime(stat.time / (float)stat.plays);
					this.arank.text = string.Format("#{0:0}", stat.score);
				}
				else
				{
					this.t_agv.text = "-";
					this.arank.text = "-";
				}
			}
			else
			{
				// The totals label counts every creator stat when ackDashboardAll is set;
				// otherwise it counts only the stats summed into counter.
				if (UserManager.master.s.ackDashboardAll)
				{
					this.aname.text = string.Format("{0} ADVENTURES", AdventureManager.inst.creatorStats.Count);
				}
				else
				{
					this.aname.text = string.Format("{0} ADVENTURES", stat.counter);
				}
				// For the totals row, the average is total time divided by total plays.
				this.t_agv.text = this.FormatTime(stat.time / (float)stat.plays);
			}
			// Hidden rows replace every count with a dash so no numbers are shown.
			if (stat.state == AdventureState.HIDDEN)
			{
				this.plays.text = "-";
				this.completes.text = "-";
				this.death.text = "-";
				this.kills.text = "-";
				this.loot.text = "-";
				this.gold.text = "-";
				this.levels.text = "-";
				this.xp.text = "-";
				this.tags.text = "-";
				this.comments.text = "-";
				this.likes.text = "-";
				this.nlikes.text = "-";
				this.dislikes.text = "-";
				this.report0.text = "-";
				this.report1.text = "-";
				this.report2.text = "-";
				this.report3.text = "-";
				this.report_actual.text = "HIDDEN";
			}
			else
			{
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
				// reportid picks the label; any id not listed, such as 4 through 9, shows NO.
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
				// Only one label is recoloured, and equal counts change neither colour.
				if (stat.likes > stat.dislikes)
				{
					this.likes.color = Color.green;
				}
				else if (stat.likes < stat.dislikes)
				{
					this.dislikes.color = Color.red;
				}
			}
			this.adventureID = stat.aid;
		}
		else
		{
			base.gameObject.SetActive(false);
			this.adventureID = null;
		}
	}
	
	/// <summary>
	/// Splits seconds into minutes and seconds, each clamped to 0..59. For example, 125.7 gives
	/// 02:05, and anything from 3600 up gives 59:59.
	/// </summary>
	public string FormatTime(float time)
	{
		int minutes = Mathf.Clamp(Mathf.FloorToInt(time / 60f), 0, 59);
		int seconds = Mathf.Clamp(Mathf.FloorToInt(time - (float)(minutes * 60)), 0, 59);
		return string.Format("{0:00}:{1:00}", minutes, seconds);
	}
	
	public void OnClick()
	{
		UICreatorDashboard.inst.ShowAdventureDetails(this.adventureID, this.key);
	}
	
	/// <summary>
	/// Slot 0 is at y -62 and each slot is 24 lower, so slot 3 is at -134.
	/// </summary>
	public void Position(int slot)
	{
		base.transform.localPosition = new Vector3(0f, (float)(-62 + slot * -24), 0f);
	}
}
