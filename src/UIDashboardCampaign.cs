/*
 * Fills one campaign block on the dashboard: the name, a blocked notice, up to five adventure rows
 * from the campaign's stats, and a totals row placed right after the last filled row. Passing null
 * hides the whole block.
 */
using System;
using UnityEngine;

public class UIDashboardCampaign : MonoBehaviour
{
	public Transform _transform;
	public UILabel campaignName;
	public UILabel campaignBlocked;
	public UIWidget headerBack;
	public GameObject campaignHighlight;
	public UIDashboardCampaignAdventure totals;
	private Campaign camp;
	public Color normalColor;
	public Color blockedColor;
	public UIDashboardCampaignAdventure[] adventures = new UIDashboardCampaignAdventure[5];
	
	public void Populate(Campaign c)
	{
		if (c != null)
		{
			this.camp = c;
			this.campaignName.text = c.name.ToUpper();
			// A value of -1 or less means not blocked; 0, 1 and 2 choose a reason, and any other
			// value shows the notice with its previous text and the blocked colour.
			if (c.reported > -1)
			{
				if (c.reported == 0)
				{
					this.campaignBlocked.text = "[bbbbbb]BLOCKED [ffffff]OFFENSIVE CONTENT";
				}
				else if (c.reported == 1)
				{
					this.campaignBlocked.text = "[bbbbbb]BLOCKED [ffffff]EXPLOIT / GRIND";
				}
				else if (c.reported == 2)
				{
					this.campaignBlocked.text = "[bbbbbb]BLOCKED [ffffff]CANNOT COMPLETE";
				}
				this.campaignBlocked.cachedGameObject.SetActive(true);
				this.headerBack.color = this.blockedColor;
			}
			else
			{
				this.campaignBlocked.cachedGameObject.SetActive(false);
				this.headerBack.color = this.normalColor;
			}
			int filledRows = 0;
			// Stats beyond the number of rows are skipped.
			foreach (AdventureStat stat in this.camp.stats)
			{
				if (filledRows < this.adventures.Length)
				{
					this.adventures[filledRows].Populate(filledRows, stat);
					filledRows++;
				}
			}
			// Rows past the last shown stat are cleared.
			if (filledRows < this.adventures.Length)
			{
				for (int i = filledRows; i < this.adventures.Length; i++)
				{
					this.adventures[i].Populate(filledRows, null);
				}
			}
			// The totals row takes the slot after the last filled row: three stats put it in slot
			// 3, at y -134.
			this.totals.Position(filledRows);
			this.totals.Populate(-1, this.camp.statsTotal);
			base.gameObject.SetActive(true);
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}
}
