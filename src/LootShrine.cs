/*
 * Tracks a loot shrine's gold progress, reward stage, stash and per-type gift counts. The two
 * counters are held as ObscuredUint behind plain uint properties.
 */
using UnityEngine;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using CodeStage.AntiCheat.ObscuredTypes;

public class LootShrine
{
	public const int MAX_LOOTSHRINELEVEL = 50;

	/// <summary>
	/// JsonIgnore keeps the obscured fields out of JSON, which leaves the uint properties as the
	/// serialized form.
	/// </summary>
	[JsonIgnore]
	public ObscuredUint _goldProgress;

	public Container		stash;
	[JsonIgnore]
	public ObscuredUint _rewardStage;

	public Dictionary<int,int>	pastGifts;



	public LootShrine ()
	{
		goldProgress = 0;
		stash = new Container (28);

		rewardStage = 0;

		pastGifts = new Dictionary<int, int> ();
	}

	public uint goldProgress {
		get{
			return (uint)_goldProgress;
		}
		set{
			_goldProgress = (ObscuredUint)value;
		}
	}

	public uint rewardStage {
		get{return (uint)_rewardStage;}
		set{
			_rewardStage = (ObscuredUint)value;
		}
	}


	public void IncrementGift(GiftType type)
	{
		if (pastGifts.ContainsKey ((int)type)) {
			pastGifts [(int)type]++;
		} else {
			pastGifts.Add((int)type,1);
		}
	}

	public int GetGiftCount(GiftType type)
	{
		if (pastGifts.ContainsKey ((int)type)) {
			return pastGifts [(int)type];
		}
		return 0;
	}

	public void IncrementRewardStage()
	{
		rewardStage++;
		// The stage never exceeds MAX_LOOTSHRINELEVEL: at 50, the increment gives 51 and the clamp
		// brings it back to 50.
		rewardStage = (uint)Mathf.Clamp ((int)rewardStage, 0, MAX_LOOTSHRINELEVEL);
	}


}
