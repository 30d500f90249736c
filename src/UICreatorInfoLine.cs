/*
 * Fills one row of the adventure details feedback list or report list and stacks it below the row
 * before it; a null entry deactivates the row. Each row reads the row before it from
 * UICreatorDashboard.inst.adventureDetails, so rows must be populated in index order.
 */
using System;
using UnityEngine;

public class UICreatorInfoLine : MonoBehaviour
{
	public Transform _transform;
	public InfoLineType type;
	public UILabel date;
	public UILabel user;
	public UILabel reason;
	public UILabel info;
	public UILabel version;
	public UIWidget back;
	public GameObject currentIcon;
	
	public void Populate(int index, AdventureInfoLine stat, bool current = false)
	{
		if (stat != null)
		{
			base.name = string.Format("info_row_{0}", index);
			// Only the row flagged as current shows its icon.
			this.currentIcon.SetActive(current);
			this.date.text = stat.date;
			this.user.text = stat.user.ToUpper();
			// The dash stays when stat.id matches none of the cases below.
			this.reason.text = "-";
			this.info.text = stat.info.ToUpper();
			this.version.text = stat.version.ToString();
			if (this.type == InfoLineType.Feedback)
			{
				// Row 0 sits at y 200; each later row goes below the previous row by that row's
				// back height plus 10. For example, a previous row at y 150 with height 40 puts
				// this row at y 100.
				int yOffset = 0;
				int previousRowY = 200;
				if (index > 0)
				{
					previousRowY = Mathf.RoundToInt(UICreatorDashboard.inst.adventureDetails.feedbackLine[index - 1]._transform.localPosition.y);
					yOffset = UICreatorDashboard.inst.adventureDetails.feedbackLine[index - 1].back.height + 10;
				}
				this._transform.localPosition = new Vector3(-505f, (float)(previousRowY - yOffset), 0f);
				switch (stat.id)
				{
				case 0:
					this.reason.text = "WAS GREAT";
					break;
				case 1:
					this.reason.text = "NEEDS WORK";
					break;
				case 2:
					this.reason.text = "NOT ENJOY";
					break;
				}
			}
			else if (this.type == InfoLineType.Report)
			{
				// Same stacking as feedback, but read from reportLine.
				int yOffset = 0;
				int previousRowY = 200;
				if (index > 0)
				{
					previousRowY = Mathf.RoundToInt(UICreatorDashboard.inst.adventureDetails.reportLine[index - 1]._transform.localPosition.y);
					yOffset = UICreatorDashboard.inst.adventureDetails.reportLine[index - 1].back.height + 10;
				}
				this._transform.localPosition = new Vector3(-505f, (float)(previousRowY - yOffset), 0f);
				switch (stat.id)
				{
				case 0:
					this.reason.text = "CONTENT";
					break;
				case 1:
					this.reason.text = "EXPLOIT";
					break;
				case 2:
					this.reason.text = "COMPLETE";
					break;
				}
			}
		}
		else
		{
			NGUITools.SetActive(base.gameObject, false);
		}
	}
	
	public enum InfoLineType
	{
		Feedback,
		Report
	}
}
