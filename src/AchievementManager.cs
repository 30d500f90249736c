/*
 * Defines every achievement once, as rows of id, display name and description, and derives from
 * that table both the id list in display order and a fresh dictionary of achievements for a new
 * user. GetPercentage turns an id into a progress fraction. It reads counters either from the
 * character itself (level, class, characters talked to) or from its user's global stats, and falls
 * back to the master user when the character has no user. Part and ClassLevel hold the arithmetic
 * the cases share.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The achievement list (id, name, description, in display order) and the progress towards each.
/// </summary>
public static class AchievementManager
{
	/// <summary>
	/// Each row is id, display name, description, and row order is display order. Ids must be
	/// unique, because CreateAchievements inserts them with Dictionary.Add, which throws on a
	/// repeated key. The descriptions are display text only; the targets GetPercentage uses are
	/// written separately in its cases, so editing one does not change the other.
	/// </summary>
	static readonly string[,] table = {
		{ "NAILEDIT", "NAILED IT", "COMPLETE AN ADVENTURE" },
		{ "TRAVELLED", "WELL TRAVELLED", "COMPLETE 50 ADVENTURES" },
		{ "MTRTRAVELLER", "MASTER TRAVELLER", "COMPLETE 500 ADVENTURES" },
		{ "FLAWLESS", "FLAWLESS", "COMPLETE AN ADVENTURE WITHOUT DYING" },
		{ "SAFETYNO", "SAFETY IN NUMBERS", "COMPLETE AN ADVENTURE WITH 4 PLAYERS" },
		{ "COUCHBUDS", "COUCH BUDDIES", "COMPLETE AN ADVENTURE WITH 2 LOCAL PLAYERS" },
		{ "CAMPAIGNER", "CAMPAIGNER", "COMPLETE A CAMPAIGN" },
		{ "TESTDUMMY", "TEST DUMMY", "TEST ONE OF YOUR OWN ADVENTURES TO THE END" },
		{ "DEVIOUS", "DEVIOUS", "SPRING A TRAP WHILE TESTING YOUR ADVENTURE" },
		{ "AMBUSH", "AMBUSH", "TRIGGER AN ENEMY AMBUSH WHILE TESTING YOUR ADVENTURE" },
		{ "DGNSLAYER", "DRAGON SLAYER", "SLAY THE DRAGON" },
		{ "FIRSTMANY", "THE FIRST OF MANY", "FINISH A FIGHT IN THE DRAGON ARENA" },
		{ "APRFIGHTER", "APPRENTICE FIGHTER", "REACH LEVEL 5 AS A FIGHTER" },
		{ "APRFLORD", "APPRENTICE FIRE LORD", "REACH LEVEL 5 AS A FIRE LORD" },
		{ "APRWIZ", "APPRENTICE ICE WIZARD", "REACH LEVEL 5 AS AN ICE WIZARD" },
		{ "APRROGUE", "APPRENTICE ROGUE", "REACH LEVEL 5 AS A ROGUE" },
		{ "NOVICE", "NOVICE", "REACH LEVEL 10" },
		{ "EXPFIGHTER", "EXPERT FIGHTER", "REACH LEVEL 10 AS A FIGHTER" },
		{ "EXPFLORD", "EXPERT FIRE LORD", "REACH LEVEL 10 AS A FIRE LORD" },
		{ "EXPWIZ", "EXPERT ICE WIZARD", "REACH LEVEL 10 AS AN ICE WIZARD" },
		{ "EXPROGUE", "EXPERT ROGUE", "REACH LEVEL 10 AS A ROGUE" },
		{ "MTRFIGHTER", "MASTER FIGHTER", "REACH LEVEL 15 AS A FIGHTER" },
		{ "MTRFLORD", "MASTER FIRE LORD", "REACH LEVEL 15 AS A FIRE LORD" },
		{ "MTRWIZ", "MASTER ICE WIZARD", "REACH LEVEL 15 AS AN ICE WIZARD" },
		{ "MTRROGUE", "MASTER ROGUE", "REACH LEVEL 15 AS A ROGUE" },
		{ "PRACTISED", "PRACTISED", "REACH LEVEL 20" },
		{ "PERSISTENT", "PERSISTENT", "REACH LEVEL 30" },
		{ "SEASONED", "SEASONED", "REACH LEVEL 40" },
		{ "EXPERIENCED", "EXPERIENCED", "REACH LEVEL 50" },
		{ "LEGENDARY", "LEGENDARY", "REACH LEVEL 60" },
		{ "HAMMERTIME", "HAMMER TIME", "DEFEAT 300 ENEMIES WITH HAMMERS" },
		{ "SHARP", "LOOKING SHARP", "DEFEAT 300 ENEMIES WITH SWORDS" },
		{ "KEEPDIST", "KEEP YOUR DISTANCE", "DEFEAT 300 ENEMIES WITH SPEARS" },
		{ "STABSTAB", "STAB STAB", "DEFEAT 300 ENEMIES WITH DAGGERS" },
		{ "WIZARDWARS", "WIZARD WARS", "DEFEAT 300 ENEMIES WITH FIRE OR FROST STAFFS" },
		{ "AXING", "AXING QUESTIONS", "DEFEAT 300 ENEMIES WITH AXES" },
		{ "LUMBERJACK", "LUMBERJACK", "DEFEAT 300 ENEMIES WITH HATCHETS" },
		{ "NINJA", "NINJA", "DEFEAT 300 ENEMIES WITH SHURIKEN" },
		{ "BULLSEYE", "BULLSEYE", "DEFEAT 300 ENEMIES WITH CROSSBOWS" },
		{ "DOUBLEFUN", "DOUBLE THE FUN", "DEFEAT 300 ENEMIES WITH SHORT SWORDS" },
		{ "CRYSTALLINE", "CRYSTALLINE", "DEFEAT 300 ENEMIES WITH CRYSTALS" },
		{ "PRESTO", "PRESTO", "DEFEAT 300 ENEMIES WITH WANDS" },
		{ "BOOKWORM", "BOOKWORM", "DEFEAT 50 ENEMIES WITH TOMES" },
		{ "FAVOURITES", "FAVOURITES", "DEFEAT 300 ENEMIES WITH ONE WEAPON" },
		{ "BRAWLER", "BRAWLER", "DEFEAT 500 FIGHTERS" },
		{ "PYROMANIAC", "PYROMANIAC", "DEFEAT 500 FIRE LORDS" },
		{ "COLDSHOULDER", "COLD SHOULDER", "DEFEAT 500 ICE WIZARDS" },
		{ "STABDARK", "STAB IN THE DARK", "DEFEAT 500 ROGUES" },
		{ "WELLDRESSED", "WELL DRESSED", "FILL EVERY EQUIPMENT SLOT" },
		{ "SOSHINY", "SO SHINY", "EQUIP A LEGENDARY ITEM" },
		{ "PACKRAT", "PACK RAT", "FILL YOUR BACKPACK" },
		{ "ULTIPACKRAT", "ULTIMATE PACK RAT", "FILL A FULLY UPGRADED BACKPACK" },
		{ "CASHEDUP", "CASHED UP", "COLLECT 2000 GOLD" },
		{ "HIGHERPOWER", "A HIGHER POWER", "DONATE 50 ITEMS AT THE LOOT SHRINE" },
		{ "SAVETHAT", "SAVE THAT FOR LATER", "PUT A GIFT IN YOUR STASH" },
		{ "GIFTGAB", "GIFT OF THE GAB", "TALK TO 200 CHARACTERS" },
	};

	/// <summary>
	/// Built during static initialisation. The table is declared above this field, so its
	/// initializer runs first; moving this field above the table would make Ids read a null array.
	/// </summary>
	public static List<string> achievementsSorted = Ids();

	static List<string> Ids()
	{
		List<string> ids = new List<string>();
		// GetLength(0) is the number of rows, and column 0 of each row is the id.
		for (int i = 0; i < table.GetLength(0); i++)
			ids.Add(table[i, 0]);
		return ids;
	}

	/// <summary>
	/// A fresh, uncompleted set for a new user, keyed by id.
	/// </summary>
	public static Dictionary<string, Achievement> CreateAchievements()
	{
		// New Achievement objects are made on every call, so each user's set is separate, and
		// complete starts false.
		Dictionary<string, Achievement> all = new Dictionary<string, Achievement>();
		for (int i = 0; i < table.GetLength(0); i++)
			all.Add(table[i, 0], new Achievement { id = table[i, 0], name = table[i, 1], description = table[i, 2] });
		return all;
	}

	/// <summary>
	/// Progress 0-1 towards the achievement, measured as the awarding code measures it; -1 when it
	/// has no progress to show.
	/// </summary>
	public static float GetPercentage(string id, Character c)
	{
		// Account-wide counters come from the character's own user, or from the master user when
		// none is attached.
		PlayerStats g = c._user != null ? c._user.s.globalStats : UserManager.master.s.globalStats;
		switch (id)
		{
			// Part takes floats, so 25 adventures gives 25/50 = 0.5 rather than the 0 that integer
			// division would give.
			case "TRAVELLED": return Part(g.adventuresComplete, 50);
			case "MTRTRAVELLER": return Part(g.adventuresComplete, 500);
			// ClassLevel hides progress for other classes: a level 7 Rogue gets -1 here, but 1 for
			// APRROGUE, since 7/5 is clamped.
			case "APRFIGHTER": return ClassLevel(c, Classes.Fighter, 5);
			case "APRFLORD": return ClassLevel(c, Classes.FireLord, 5);
			case "APRWIZ": return ClassLevel(c, Classes.IceWizard, 5);
			case "APRROGUE": return ClassLevel(c, Classes.Rogue, 5);
			case "EXPFIGHTER": return ClassLevel(c, Classes.Fighter, 10);
			case "EXPFLORD": return ClassLevel(c, Classes.FireLord, 10);
			case "EXPWIZ": return ClassLevel(c, Classes.IceWizard, 10);
			case "EXPROGUE": return ClassLevel(c, Classes.Rogue, 10);
			case "MTRFIGHTER": return ClassLevel(c, Classes.Fighter, 15);
			case "MTRFLORD": return ClassLevel(c, Classes.FireLord, 15);
			case "MTRWIZ": return ClassLevel(c, Classes.IceWizard, 15);
			case "MTRROGUE": return ClassLevel(c, Classes.Rogue, 15);
			// Plain level targets read the character's level whatever its class.
			case "NOVICE": return Part(c.level, 10);
			case "PRACTISED": return Part(c.level, 20);
			case "PERSISTENT": return Part(c.level, 30);
			case "SEASONED": return Part(c.level, 40);
			case "EXPERIENCED": return Part(c.level, 50);
			// The target is Character.LEVELCAP rather than a literal like the other level cases.
			case "LEGENDARY": return Part(c.level, Character.LEVELCAP);
			case "HAMMERTIME": return Part(g.GetKillsWithItemType(ItemType.Hammer), 300);
			case "SHARP": return Part(g.GetKillsWithItemType(ItemType.Sword), 300);
			case "KEEPDIST": return Part(g.GetKillsWithItemType(ItemType.Spear), 300);
			case "STABSTAB": return Part(g.GetKillsWithItemType(ItemType.Daggers), 300);
			// Both staff kinds count towards one total: 120 fire plus 90 frost kills gives 210/300
			// = 0.7.
			case "WIZARDWARS": return Part(g.GetKillsWithItemType(ItemType.FireStaff) + g.GetKillsWithItemType(ItemType.FrostStaff), 300);
			case "AXING": return Part(g.GetKillsWithItemType(ItemType.Axe), 300);
			case "LUMBERJACK": return Part(g.GetKillsWithItemType(ItemType.Hatchet), 300);
			case "NINJA": return Part(g.GetKillsWithItemType(ItemType.Shuriken), 300);
			case "BULLSEYE": return Part(g.GetKillsWithItemType(ItemType.Crossbow), 300);
			case "DOUBLEFUN": return Part(g.GetKillsWithItemType(ItemType.ShortSwords), 300);
			case "CRYSTALLINE": return Part(g.GetKillsWithItemType(ItemType.Crystal), 300);
			case "PRESTO": return Part(g.GetKillsWithItemType(ItemType.Wand), 300);
			case "BOOKWORM": return Part(g.GetKillsWithItemType(ItemType.Tome), 50);
			case "BRAWLER": return Part(g.fKills, 500);
			case "PYROMANIAC": return Part(g.flKills, 500);
			case "COLDSHOULDER": return Part(g.iwKills, 500);
			case "STABDARK": return Part(g.rKills, 500);
			case "CASHEDUP": return Part(g.gold, 2000);
			case "HIGHERPOWER": return Part(g.itemsSold, 50);
			// Unlike the kill counts, this reads the character's own stats, not the user's global
			// ones.
			case "GIFTGAB": return Part(c.playerStats.npcsSpokenTo, 200);
		}
		// Ids with no case here, such as NAILEDIT or FAVOURITES, and ids not in the table at all,
		// get -1.
		return -1f;
	}

	static float Part(float value, float target)
	{
		// Clamp01 caps overshoot and floors negatives: 600 adventures against 500 gives 1, not
		// 1.2.
		return Mathf.Clamp01(value / target);
	}

	static float ClassLevel(Character c, Classes cls, int level)
	{
		// The class check comes before any arithmetic, so a character of another class never shows
		// a fraction.
		return c.charClass == cls ? Part(c.level, level) : -1f;
	}
}
