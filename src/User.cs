using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

/// <summary>
/// One player's data: settings, characters, stash, dragon record and achievements. Each part is
/// its own compressed JSON file "{identifier}_{key}" saved locally and to Steam Cloud.
/// </summary>
public class User
{
	public string identifier;
	public Settings s = new Settings();
	public List<Character> characters = new List<Character>();
	public LootShrine stash = new LootShrine();
	public DragonRecord dragon = new DragonRecord();
	public Dictionary<string, Achievement> achievements = AchievementManager.CreateAchievements();
	public Dictionary<int, Texture2D> characterThumbs = new Dictionary<int, Texture2D>();
	public PS4User ps4User;
	public bool settingsLoaded;

	/// <summary>
	/// The dragon of the lair: its health carries over between fights until it is slain.
	/// </summary>
	public class DragonRecord
	{
		public const uint MAX_HEALTH = 1000000u;
		public uint health = MAX_HEALTH;
		public int kills;

		public void AddDragonKill()
		{
			kills++;
			health = MAX_HEALTH;
		}

		/// <summary>
		/// One arena further for every dragon slain, up to the last lair layout there is.
		/// </summary>
		public int GetDragonArenaLevel()
		{
			int level = kills;
			while (level > 0 && Resources.Load(string.Format("AdventureData/DragonLairDataNew{0:00}", level), typeof(TextAsset)) == null)
				level--;
			return level;
		}
	}

	public User(string id)
	{
		identifier = id;
	}

	public void SetAsMaster()
	{
		UserManager.master = this;
	}

	public void SetAsSlave()
	{
		UserManager.slave = this;
	}

	void Save(string key, object value)
	{
		StringBuilder sb = new StringBuilder();
		new JsonWriter(sb, UserManager.inst.writerSettings).Write(value);
		FileIO.SaveBytesDualLoaction_User(this, key, ZipHelper.CompressString(sb.ToString()));
	}

	object Load(string key, string token, Type type)
	{
		object result = null;
		FileIO.LoadBytesFromCloud_Validate_User(this, key, token, text => {
			if (text == null)
				return;
			// A file cut short can still hold the token; it counts as damaged too.
			try { result = new JsonReader(text, UserManager.inst.readerSettings).Deserialize(type); }
			catch (Exception e) { Debug.LogError(string.Format("DAMAGED {0}_{1}: {2}", identifier, key, e.Message)); }
		});
		return result;
	}

	public void SaveSettings()
	{
		Save("Settings.bytes", s);
	}

	public void Save_Characters()
	{
		Save("Characters.bytes", characters);
	}

	public void Save_Stash()
	{
		Save("Stash.bytes", stash);
	}

	public void Save_Dragon()
	{
		// A fight under way leaves its wounds on the master's dragon for the next one.
		if (this == UserManager.master && DragonController.inst != null && !DragonController.inst.dead)
			dragon.health = (uint)DragonController.inst.Health;
		Save("Dragon.bytes", dragon);
	}

	public void Save_Achievements()
	{
		Save("Achievements.bytes", new List<Achievement>(achievements.Values));
	}

	/// <summary>
	/// Loads all of the user's files; a missing or damaged file leaves that part new.
	/// </summary>
	public void LoadSettings()
	{
		Settings loaded = (Settings)Load("Settings.bytes", "playername", typeof(Settings));
		if (loaded != null)
			s = loaded;
		if (s.globalStats == null)
			s.globalStats = new PlayerStats();

		List<Character> chars = (List<Character>)Load("Characters.bytes", "charClass", typeof(List<Character>));
		if (chars != null)
			characters = chars;
		for (int i = 0; i < characters.Count; i++)
			characters[i]._user = this;

		LootShrine shrine = (LootShrine)Load("Stash.bytes", "stash", typeof(LootShrine));
		if (shrine != null)
			stash = shrine;

		DragonRecord d = (DragonRecord)Load("Dragon.bytes", "health", typeof(DragonRecord));
		if (d != null)
			dragon = d;

		List<Achievement> done = (List<Achievement>)Load("Achievements.bytes", "complete", typeof(List<Achievement>));
		if (done != null)
		{
			foreach (Achievement a in done)
			{
				if (a.id != null && achievements.ContainsKey(a.id))
					achievements[a.id].complete = a.complete;
			}
		}

		settingsLoaded = true;
	}

	public Character CreateCharacter()
	{
		Character c = new Character();
		c._user = this;
		characters.Add(c);
		return c;
	}

	/// <summary>
	/// Marks the achievement complete and saves; true only when it is newly awarded. The progress
	/// value is what the stat stood at when it was reached.
	/// </summary>
	public bool Award(string id, float progress = -1f)
	{
		Achievement a;
		if (!achievements.TryGetValue(id, out a) || a.complete)
			return false;
		a.complete = true;
		Debug.Log(string.Format("ACHIEVEMENT {0} ({1})", id, progress));
		Save_Achievements();
		return true;
	}

	public bool Awarded(string id)
	{
		Achievement a;
		return achievements.TryGetValue(id, out a) && a.complete;
	}

	public int CountAllAchievements()
	{
		int n = 0;
		foreach (Achievement a in achievements.Values)
		{
			if (a.complete)
				n++;
		}
		return n;
	}

	public void AddLastplayedAdventure(string id)
	{
		if (s.AddLastplayedAdventure(id))
			SaveSettings();
	}

	public void AddLastplayedCampaign(string id)
	{
		if (s.AddLastplayedCampaign(id))
			SaveSettings();
	}
}
