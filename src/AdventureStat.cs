/// <summary>
/// A creator's statistics for one published adventure as the server sends them (totals over every
/// play; time, t_min and t_max in seconds). The dashboard and campaigns also sum them into a total.
/// </summary>
public class AdventureStat
{
	public string aid = string.Empty;
	public string aname = string.Empty;
	public string campaignID = string.Empty;
	public AdventureState state;
	public int diff;
	public int plays;
	public int complete;
	public int quits;
	public int likes;
	public int nlikes;
	public int dislikes;
	public float time;
	public float t_min;
	public float t_max;
	public int death;
	public int kills;
	public int chests;
	public int gold;
	public int loot;
	public int levels;
	public int xp;
	public int commentcount;
	public int tagcount;
	public int reportcount0;
	public int reportcount1;
	public int reportcount2;
	public int reportcount3;
	// -1 when the adventure is not under a report.
	public int reportid = -1;
	public int score;
	public int counter;
}
