using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Short info lines for one player's view (pickups, kills, warnings). The newest line is on top;
/// each line stays for showTime seconds of real time, so it also fades while the game is paused.
/// </summary>
public class UIPlayerInfo : MonoBehaviour
{
	static UIPlayerInfo[] infos = new UIPlayerInfo[2];

	public int id;
	public UILabel infoLabel;
	public int maxLines = 4;
	public float showTime = 4f;

	private List<string> lines = new List<string>();
	private List<float> endTimes = new List<float>();

	void Awake()
	{
		UIPlayerInfo.infos[this.id] = this;
	}

	/// <summary>
	/// Ids outside the two views (a remote character reports -1) use the first view.
	/// </summary>
	public static UIPlayerInfo inst(int id)
	{
		return UIPlayerInfo.infos[(id > 0 && id < UIPlayerInfo.infos.Length) ? id : 0];
	}

	public void AddInfo(string info)
	{
		this.lines.Insert(0, info);
		this.endTimes.Insert(0, RealTime.time + this.showTime);
		if (this.lines.Count > this.maxLines)
		{
			this.lines.RemoveAt(this.maxLines);
			this.endTimes.RemoveAt(this.maxLines);
		}
		this.Refresh();
	}

	void Update()
	{
		int last = this.lines.Count - 1;
		if (last >= 0 && this.endTimes[last] < RealTime.time)
		{
			this.lines.RemoveAt(last);
			this.endTimes.RemoveAt(last);
			this.Refresh();
		}
	}

	void Refresh()
	{
		this.infoLabel.text = string.Join("\n", this.lines.ToArray());
		NGUITools.SetActive(this.infoLabel.gameObject, this.lines.Count > 0);
	}
}
