/// <summary>
/// One creator's row of the server's creator leaderboard.
/// </summary>
public class CreatorLeaderboard
{
	public string creator = string.Empty;
	public int adventures;
	public int plays;
	public int likes;
	public int nlikes;
	public int dislikes;
	public int rank;
}
