/*
 * Counts play events: each Add method bumps one field or one dictionary entry, and no method here
 * lowers a count. Per-key tallies go through Count, which starts a new key at zero.
 * TotalEnemyKills sums enemyKills unless overrideEnemyKillCount is set, and SyncStats prints a few
 * totals to the log. The [JsonIgnore] members stay out of the JSON form.
 */
using UnityEngine;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

/// <summary>
/// Play statistics, kept per character (run and lifetime) and for the whole user (Settings.globalStats).
/// Kill and death counts by enemy and by weapon are keyed by the EnemyAnalyticsKey or ItemType value.
/// </summary>
public class PlayerStats
{
	public float timePlayed;
	public int gold;
	public int xpEarned;
	public int levelup;
	public int playerDeaths;
	public int chestsOpened;
	public int lootPickedup;
	public int barrelsPickedUp;
	public int checkpointsActivated;
	public int dragonscrolls;
	public int dungeonkeys;
	public int adventuresComplete;
	public int campaignsComplete;
	public int itemsSold;
	public int bronzes;
	public int silvers;
	public int golds;
	public int platinums;
	public int npcsSpokenTo;
	public int switchesPulled;
	public int healthPotionsConsumed;
	public int manaPotionsConsumed;
	public int jumps;
	public int shortClimbs;
	public int highClimbs;
	public int primaryAttacks;
	public int secondaryAttacks;
	public int specialAttacks;
	public float timeSprinting;
	public float timeInLava;
	public float damageDealt;
	public float damageReceived;

	/// <summary>
	/// Each cause counter is bumped apart from playerDeaths, so AddPlayerDeath must be called as
	/// well for the overall total to move.
	/// </summary>
	public int deathsViaDragon;
	public int deathsViaEnemy;
	public int deathsViaFall;
	public int deathsViaLava;
	public int deathsViaSelf;
	public int deathsViaTrap;
	public int deathsViaWater;

	// Kills made while playing each class.
	public int fKills;
	public int flKills;
	public int iwKills;
	public int rKills;

	/// <summary>
	/// Every AddEnemyKill call bumps enemyKills and itemTypeKills by one each, so their sums grow
	/// together.
	/// </summary>
	public Dictionary<int, int> enemyKills = new Dictionary<int, int>();
	public Dictionary<int, int> itemTypeKills = new Dictionary<int, int>();
	/// <summary>
	/// AddKilledBy touches only killedBy, while AddDeathViaEnemy bumps deathsByEnemy and
	/// deathsViaEnemy together.
	/// </summary>
	public Dictionary<int, int> killedBy = new Dictionary<int, int>();
	public Dictionary<int, int> deathsByEnemy = new Dictionary<int, int>();

	/// <summary>
	/// A remote player's run sends only its kill total, which then stands in for the per-enemy counts.
	/// </summary>
	[JsonIgnore]
	public int overrideEnemyKillCount = -1;

	[JsonIgnore]
	public int TotalEnemyKills
	{
		get
		{
			// -1 means unset. Any value from 0 up replaces the sum, so an override of 0 reports no
			// kills even when enemyKills has entries.
			if (overrideEnemyKillCount > -1)
			{
				return overrideEnemyKillCount;
			}
			// Without an override, enemyKills {3: 2, 7: 5} gives 7.
			int total = 0;
			foreach (int n in enemyKills.Values)
			{
				total += n;
			}
			return total;
		}
	}

	/// <summary>
	/// TryGetValue leaves n at 0 for a new key, so the first call stores 1, and counting key 4
	/// twice gives {4: 2}.
	/// </summary>
	static void Count(Dictionary<int, int> d, int key)
	{
		int n;
		d.TryGetValue(key, out n);
		d[key] = n + 1;
	}

	/// <summary>
	/// A type with no recorded kills returns 0, since TryGetValue leaves n at its default.
	/// </summary>
	public int GetKillsWithItemType(ItemType type)
	{
		int n;
		itemTypeKills.TryGetValue((int)type, out n);
		return n;
	}

	public void AddEnemyKill(EnemyAnalyticsKey enemy, ItemType weapon, Classes playerClass)
	{
		Count(enemyKills, (int)enemy);
		Count(itemTypeKills, (int)weapon);
		// Values outside these four, such as Classes.None, change no class counter, though the
		// enemy and weapon counts above are still taken.
		switch (playerClass)
		{
			case Classes.Fighter: fKills++; break;
			case Classes.FireLord: flKills++; break;
			case Classes.IceWizard: iwKills++; break;
			case Classes.Rogue: rKills++; break;
		}
	}

	public void AddKilledBy(EnemyAnalyticsKey enemy) { Count(killedBy, (int)enemy); }
	public void AddDeathViaEnemy(EnemyAnalyticsKey enemy) { deathsViaEnemy++; Count(deathsByEnemy, (int)enemy); }
	public void AddDeathViaDragon() { deathsViaDragon++; }
	public void AddDeathViaFall() { deathsViaFall++; }
	public void AddDeathViaLava() { deathsViaLava++; }
	public void AddDeathViaSelf() { deathsViaSelf++; }
	public void AddDeathViaTrap() { deathsViaTrap++; }
	public void AddDeathViaWater() { deathsViaWater++; }
	public void AddPlayerDeath() { playerDeaths++; }

	public void IncrementPlayTime(float time) { timePlayed += time; }
	public void AddXPEarned(int amount) { xpEarned += amount; }
	public void AddLevelUp() { levelup++; }
	public void AddGoldCollected(int amount) { gold += amount; }
	public void AddLootPickup(int amount) { lootPickedup += amount; }
	public void AddDragonScrollCollected(int amount) { dragonscrolls += amount; }
	public void AddChestOpened() { chestsOpened++; }
	public void AddBarrelPickedUp() { barrelsPickedUp++; }
	public void AddCheckpointActivated() { checkpointsActivated++; }
	public void AddNPCSpokenTo() { npcsSpokenTo++; }
	public void AddSwitchPulled() { switchesPulled++; }
	public void AddHealthPotionConsumed() { healthPotionsConsumed++; }
	public void AddManaPotionConsumed() { manaPotionsConsumed++; }
	public void AddJump() { jumps++; }
	public void AddShortClimb() { shortClimbs++; }
	public void AddHighClimb() { highClimbs++; }
	public void AddPrimaryAttack() { primaryAttacks++; }
	public void AddSecondaryAttack() { secondaryAttacks++; }
	public void AddSpecialAttack() { specialAttacks++; }
	public void AddTimeSprinting(float time) { timeSprinting += time; }
	public void AddTimeInLava(float time) { timeInLava += time; }
	public void AddDamageDealt(float amount) { damageDealt += amount; }
	public void AddDamageReceived(float amount) { damageReceived += amount; }

	/// <summary>
	/// Hands the lifetime totals to the platform's stats. The stand-ins have no stats service, so the
	/// totals are only logged.
	/// </summary>
	public void SyncStats()
	{
		// The kill figure goes through TotalEnemyKills, so an override shows here. The {4:0}
		// format prints timePlayed rounded to a whole number.
		Debug.Log(string.Format("STATS: adventures {0}, kills {1}, deaths {2}, items sold {3}, time {4:0}", adventuresComplete, TotalEnemyKills, playerDeaths, itemsSold, timePlayed));
	}
}
