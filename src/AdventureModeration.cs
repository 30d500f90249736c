/// <summary>
/// A moderator's votes on one adventure, kept in {uid}_AdventureModeration.bytes.
/// </summary>
public class AdventureModeration
{
	public string id = string.Empty;
	public bool voteOK;
	public bool vote0;
	public bool vote1;
	public bool vote2;
	public bool vote3;
	public string voteDescription0 = string.Empty;
	public string voteDescription1 = string.Empty;
	public string voteDescription2 = string.Empty;
	public string voteDescription3 = string.Empty;
	public bool promoted;
}
