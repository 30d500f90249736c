using System.Collections.Generic;

/// <summary>
/// The player's record for one adventure, kept in {uid}_AdventureRatings.bytes and refreshed with the
/// server's counts. current_like is 1 good, -1 bad, -2 neutral, 0 not yet rated; current_report is
/// the report reason sent, -1 for none; lastWeek/lastMonth the period a rating was last sent for.
/// </summary>
public class AdventureRatings
{
	public string id = string.Empty;
	public int likes;
	public int nlikes;
	public int dislikes;
	public int plays;
	public List<string> tags = new List<string>();
	public int lastWeek = -1;
	public int lastMonth = -1;
	public int current_like;
	public int current_report = -1;
	public string comment = string.Empty;
	public int commentID;
}
