/*
 * Holds a lightweight summary of an adventure for gallery listings; CopyFromAdventure fills it
 * from a full Adventure and takes the like counts from its rating.
 */
using UnityEngine;
public class AdventureStub 
{
	public string id;
	public string name;
	public string creator;
	public string creatorid;
	public int diff;
	public int likes = 0;
	public int nlikes = 0;
	public int dislikes = 0;
	public string aid;
	public int acount;

	[Pathfinding.Serialization.JsonFx.JsonIgnore]
	public int sortorder;

	public AdventureStub()
	{
		id = string.Empty;
		name = string.Empty;
		creator = string.Empty;
		creatorid = string.Empty;
		diff = -1;
		likes = 0;
		nlikes = 0;
		dislikes = 0;
		aid = string.Empty;
		
		acount = 0;
		sortorder = 0;
	}

	public void CopyFromAdventure(Adventure a)
	{
		id = a.id;
		name = a.name;
		creator = a.creator;
		creatorid = a.creatorid;		
		diff = a.actualDiff;

		if (a.rating == null)
		{	
			// A missing rating is looked up by id and stored back on the adventure, so later
			// copies skip the search; if none matches, the three counts keep their previous
			// values.
			a.rating = AdventureManager.inst.ratings.Find(p => p.id == a.id);
		}
						
		if (a.rating != null)
		{	
			likes = a.rating.likes;
			nlikes = a.rating.nlikes;
			dislikes = a.rating.dislikes;
		}
	}
}
