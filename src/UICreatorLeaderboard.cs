/*
 * Fills one creator leaderboard row at a fixed 26-unit step and tints it when the row is the
 * current user; a null entry hides the row.
 */
using System;
using UnityEngine;

public class UICreatorLeaderboard : MonoBehaviour
{
	public Transform _transform;
	public UILabel rank;
	public UILabel creator;
	public UILabel adventures;
	public UILabel plays;
	public UILabel likes;
	public UILabel neutral;
	public UILabel dislikes;
	public UILabel total;
	public UISprite back;
	public Color colorYou;
	public Color colorNotYou;
	
	public void Populate(int index, CreatorLeaderboard stat, bool you)
	{
		if (stat != null)
		{
			// Row 0 sits at y 208; row 3 sits at 208 - 78 = 130.
			this._transform.localPosition = new Vector3(-507f, (float)(208 - index * 26), 0f);
			base.name = string.Format("leaderboard_row_{0}", index);
			this.back.color = ((!you) ? this.colorNotYou : this.colorYou);
			// The displayed rank is the one-based list position, while the total column shows
			// stat.rank.
			this.rank.text = (index + 1).ToString();
			this.creator.text = stat.creator.ToUpper();
			this.adventures.text = stat.adventures.ToString();
			this.plays.text = stat.plays.ToString();
			this.likes.text = stat.likes.ToString();
			this.neutral.text = stat.nlikes.ToString();
			this.dislikes.text = stat.dislikes.ToString();
			this.total.text = stat.rank.ToString();
		}
		else
		{
			NGUITools.SetActive(base.gameObject, false);
		}
	}
}
