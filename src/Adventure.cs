using UnityEngine;
using Pathfinding.Serialization.JsonFx;

/// <summary>
/// One adventure in a catalogue list ({uid}_IA/_MA/_SA/_DA/_CA). The level itself (data) travels in
/// its own {id}.bytes file, and the rating and thumbnail are looked up at run time, so none of the
/// three is written with the list.
/// </summary>
public class Adventure
{
	public string id = string.Empty;
	public string name = string.Empty;
	public string description = string.Empty;
	public string creator = string.Empty;
	public string creatorid = string.Empty;
	public string campaignID = string.Empty;

	public int themeid;
	// -1 picks a random track.
	public int musicid = -1;
	public float timeOfDay = 12f;
	public float timeOfDayCached = 12f;
	public int timeCycles;
	public float timeCyclesFloat;
	public float timeCyclesFloatCached;
	public int envEffect;
	public float envEffectAmount;

	public int diff = -1;
	public int userdiff = -1;
	public int actualDiff = -1;

	public int state;
	public int version;
	public int internalVersion;
	public float gameversion;
	// -1 means not reported.
	public int reported = -1;
	public int complete;
	public bool rewards;
	public bool isNew;
	public bool demo;
	public int displayOrder;
	public bool playableFromChange;
	public bool unsaved;
	public bool hasErrors;
	public bool isDungeon;

	public int mod1;
	public int mod2;
	public int mod3;

	// The effect and intensity in force for each camera (local player); reset from envEffect by
	// CacheEnvironmentalEffects when play starts.
	[JsonIgnore]
	public int[] cachedEffectType = new int[4];
	[JsonIgnore]
	public float[] cachedEffectIntensity = new float[4];

	[JsonIgnore]
	public AdventureRatings rating;
	[JsonIgnore]
	public Texture2D thumbnail;
	[JsonIgnore]
	public AdventureData data;

	public void CacheEnvironmentalEffects()
	{
		for (int i = 0; i < cachedEffectType.Length; i++)
		{
			cachedEffectType[i] = envEffect;
			cachedEffectIntensity[i] = envEffectAmount;
		}
	}

	/// <summary>
	/// Takes the published details of a newer copy (a server entry); the local progress (complete,
	/// rewards, isNew, displayOrder) is kept.
	/// </summary>
	public void CopyFrom(Adventure a)
	{
		id = a.id;
		name = a.name;
		description = a.description;
		creator = a.creator;
		creatorid = a.creatorid;
		campaignID = a.campaignID;
		themeid = a.themeid;
		musicid = a.musicid;
		timeOfDay = a.timeOfDay;
		timeOfDayCached = a.timeOfDayCached;
		timeCycles = a.timeCycles;
		timeCyclesFloat = a.timeCyclesFloat;
		timeCyclesFloatCached = a.timeCyclesFloatCached;
		envEffect = a.envEffect;
		envEffectAmount = a.envEffectAmount;
		diff = a.diff;
		userdiff = a.userdiff;
		actualDiff = a.actualDiff;
		state = a.state;
		version = a.version;
		internalVersion = a.internalVersion;
		gameversion = a.gameversion;
		demo = a.demo;
		isDungeon = a.isDungeon;
		mod1 = a.mod1;
		mod2 = a.mod2;
		mod3 = a.mod3;
	}

	/// <summary>
	/// CopyFrom, plus the flags the publisher sets on its own copy and the level data when it is held.
	/// </summary>
	public void UpdateFrom(Adventure a)
	{
		CopyFrom(a);
		isNew = a.isNew;
		playableFromChange = a.playableFromChange;
		reported = a.reported;
		if (a.data != null)
		{
			data = a.data;
		}
	}

	/// <summary>
	/// Records the player's vote (1 good, -1 bad, -2 neutral) and moves the local counts from the old
	/// vote to the new one. A creator's vote on their own adventure is kept but not counted.
	/// </summary>
	public void SetLevelRating(int like, bool own)
	{
		if (rating == null)
		{
			return;
		}
		if (!own)
		{
			Count(rating.current_like, -1);
			Count(like, 1);
		}
		rating.current_like = like;
	}

	void Count(int like, int amount)
	{
		if (like == 1)
		{
			rating.likes = Mathf.Max(0, rating.likes + amount);
		}
		else if (like == -1)
		{
			rating.dislikes = Mathf.Max(0, rating.dislikes + amount);
		}
		else if (like == -2)
		{
			rating.nlikes = Mathf.Max(0, rating.nlikes + amount);
		}
	}
}
