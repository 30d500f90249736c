using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;
using Xunit;

// Starts an adventure the way the game does: the booted menu, the master's hero (a fighter on the mouse and
// keyboard, as SPACE at the prompt leaves it), a saved adventure on the map, loaded through the map's own
// call, the loading screen's continue pressed, and frames run until the hero stands at the player spawn.
// The prefabs and inspector data are the host's part: made here, blank but for the scripts the code uses.
public static class Play
{
	// A data folder a user could have, copied from start/jobs/NAME as the README copies it; gives the copy.
	public static string Data(string name)
	{
		string dir = AppContext.BaseDirectory, data = Host.NewWorld();
		while (!Directory.Exists(Path.Combine(dir, "start", "jobs"))) dir = Path.GetDirectoryName(dir);
		foreach (string f in Directory.GetFiles(Path.Combine(dir, "start", "jobs", name))) File.Copy(f, Path.Combine(data, Path.GetFileName(f)));
		return data;
	}

	// A level: a row of ground tiles along x (one unit apart, tops at y = 1), the player spawn on the first.
	public static AdventureData Level(int length)
	{
		AdventureData d = new AdventureData();
		for (int i = 0; i < length; i++)
		{
			TileData t = new TileData { id = i, cB = new Vector3(i, 0f, 0f), cT = new Vector3(i, 1f, 0f) };
			for (int n = 0; n < 8; n++) t.nIDs[n] = -1;
			if (i > 0) t.nIDs[6] = i - 1;
			if (i < length - 1) t.nIDs[2] = i + 1;
			d.tiledata.Add(t);
		}
		d.markerData.Add(new MarkerData { t = "PlayerSpawn", tID = 0 });
		return d;
	}

	// A prop of the level on tile tID, as the editor saves it.
	public static void Put(AdventureData d, string prop, PropType type, int tID)
	{
		d.propdata.Add(new PropData { a = prop, t = (int)type, tID = tID, p = d.tiledata[tID].cT });
	}

	// A prop template of the boot scene's prop catalogue: the prop, its block area and the given scripts.
	public static Prop PropTemplate(string name, PropType type, params Type[] scripts)
	{
		Prop p = Prefab(name, typeof(Prop)).GetComponent<Prop>();
		foreach (Type t in scripts) Parts(p.gameObject.AddComponent(t));
		p.type = type;
		p.tileBlockArea = p.gameObject.AddComponent<Renderer>();
		if (!PropManager.inst._allPropObjects.ContainsKey(type.ToString())) PropManager.inst._allPropObjects[type.ToString()] = new List<Prop>();
		PropManager.inst._allPropObjects[type.ToString()].Add(p);
		return p;
	}

	// An enemy of the boot scene's enemy catalogue: its marker template and the networked prefab it spawns.
	public static EnemyController EnemyTemplate(string name, EnemyType type)
	{
		EnemyController e = ResourcePrefab<EnemyController>(name);
		e.gameObject.tag = "Enemy";
		EnemyMarker m = Prefab(name + "Marker", typeof(EnemyMarker)).GetComponent<EnemyMarker>();
		m.name = name;
		m.enemyType = type;
		m.enemyPrefab = e;
		Parts(m);
		if (!EnemyManager.inst._allEnemies.ContainsKey(type.ToString())) EnemyManager.inst._allEnemies[type.ToString()] = new List<EnemyMarker>();
		EnemyManager.inst._allEnemies[type.ToString()].Add(m);
		return e;
	}

	// The engine's part of a contact: both sides hear that the hero's collider met the thing's trigger.
	public static void Touch(CharController hero, Component thing)
	{
		Collider mine = hero.GetComponent<Collider>(), its = thing.GetComponent<Collider>();
		thing.SendMessage("OnTriggerEnter", mine, SendMessageOptions.DontRequireReceiver);
		if (its != null) hero.SendMessage("OnTriggerEnter", its, SendMessageOptions.DontRequireReceiver);
	}

	// A key pressed for one frame, then released.
	public static void Press(KeyCode k)
	{
		Input.SetKey(k, true);
		Engine.RunFrame();
		Input.SetKey(k, false);
		Engine.RunFrames(2);
	}

	// The game at its menu, the hero made and claimed.
	public static void Menu()
	{
		PhotonNetwork.offlineMode = false;
		PhotonNetwork.networkingPeer.State = PeerState.PeerCreated;
		GM.isQuitting = false;
		Host.Boot();
		Assert.True(Host.RunUntil(() => MenuManager.inst != null && MenuManager.inst.menuLoaded));
		foreach (Classes c in Enum.GetValues(typeof(Classes)))
			ItemProgressManager.inst.unlockSequences.Add(new AbilityUnlockSequence { targetClass = c, upgrades = { new AbilityUnlockSequence.Upgrade() } });
		// The inspector's curves: the editor defaults the game's Reset gives, and flat ones where it gives none.
		typeof(ItemProgressManager).GetMethod("Reset", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ItemProgressManager.inst, null);
		foreach (FieldInfo f in typeof(ItemProgressManager).GetFields())
			if (f.FieldType == typeof(AnimationCurve) && (f.GetValue(ItemProgressManager.inst) == null || ((AnimationCurve)f.GetValue(ItemProgressManager.inst)).keys.Length == 0))
				f.SetValue(ItemProgressManager.inst, new AnimationCurve(new Keyframe(0f, 20f), new Keyframe(100f, 20f)));
		ItemProgressManager.inst.difficultyCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(100f, 1f));
		ItemProgressManager.inst.itemRarityColors = ItemProgressManager.inst.itemRarityTextColors = new Color[5];
		foreach (FieldInfo f in typeof(SoundManager).GetFields())
			if (f.FieldType == typeof(AudioClip[])) f.SetValue(SoundManager.inst, Blanks<AudioClip>(16));
		Character hero = GM.theCharacter;
		hero.SetClass(Classes.Fighter);
		hero.name = "HERO";
		hero.inputMode = InputMode.Mouse;
		hero.controllerID = 0;
		IC.inst.masterID = 0;
		foreach (string visual in new[] { "SwordSteelShort", "ShieldWoodRound" })
			Item.loadedItemVisuals[visual] = Prefab(visual, typeof(ItemVisual)).GetComponent<ItemVisual>();
		// The sword's blade: the trigger that hurts what it meets.
		BoxCollider blade = Item.loadedItemVisuals["SwordSteelShort"].gameObject.AddComponent<BoxCollider>();
		blade.isTrigger = true;
		blade.gameObject.tag = "PlayerWeapon";
		PlayerPrefab(hero.prefabName);
		// The key an enemy drops (the red one), and the door it opens.
		GameObject key = Prefab("KeyRed", typeof(BoxCollider), typeof(InteractiveObject));
		key.GetComponent<BoxCollider>().isTrigger = true;
		key.GetComponent<InteractiveObject>().objectType = InteractiveObject.InteractiveObjectType.Key_Red;
		EnemyManager.inst.keyPrefabs = new[] { Prefab("NoKey"), key };
		Prop door = PropTemplate("DoorRed", PropType.DOOR, typeof(Door));
		door._door = door.GetComponent<Door>();
		door._door.requiresKey = (int)LockKeys.RED;
		door.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		PartArrays(door._door);
		Prop exit = PropTemplate("PlayerExit", PropType.HIDDEN, typeof(MarkerPlayerExit), typeof(InteractiveObject), typeof(BoxCollider));
		exit.GetComponent<InteractiveObject>().objectType = InteractiveObject.InteractiveObjectType.LevelExit;
		exit.GetComponent<BoxCollider>().isTrigger = true;
	}

	// Saves the level as a downloaded adventure is saved and puts it on the map list.
	public static Adventure Save(AdventureData data, string id = "a1b2c3d4e5f6a7b8-a1b2c3d4e5f6a7b8", string name = "THE CAVE")
	{
		data.id = id;
		StringBuilder sb = new StringBuilder();
		new JsonWriter(sb).Write(data);
		FileIO.SaveAdventureDataDualLoaction_User(UserManager.master, id + ".bytes", ZipHelper.CompressString(sb.ToString()));
		Adventure a = new Adventure { id = id, name = name, creatorid = "someone", reported = -1, musicid = -1 };
		AdventureManager.inst.adventuresMap.Add(a);
		// The download left the server's ratings entry, which the map links to the adventure.
		a.rating = new AdventureRatings { id = id };
		AdventureManager.inst.ratings.Add(a.rating);
		return a;
	}

	// The map's occupied tile: the file check, then the adventure scene; continue is pressed on the loading screen.
	public static CharController Start(Adventure a)
	{
		FileIO.CheckAdventureDataExists_User(UserManager.master, a.id, MenuManager.inst.LoadAdventure_Complete);
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "_Adventure" && LevelManager.inst != null, 300));
		LevelParts();
		Assert.True(Host.RunUntil(() => GM.inst.state == GameState.Game && GM.inst.waitForInput, 600));
		Input.SetKey(KeyCode.Space, true);
		Engine.RunFrame();
		Input.SetKey(KeyCode.Space, false);
		Assert.True(Host.RunUntil(() => GM.theCharacter.controller != null && GM.theCharacter.controller.isReady, 200));
		return GM.theCharacter.controller;
	}

	// The adventure scene's prefabs, which the scene's managers hold.
	static void LevelParts()
	{
		LevelManager lm = LevelManager.inst;
		lm.tilePrefab = TilePrefab();
		lm.spawnEffect = Prefab("SpawnEffect").transform;
		PoolManager.inst.numberPrefab = Prefab("Number", typeof(Multiplier)).GetComponent<Multiplier>();
		Engine.FillSerializedFields(PoolManager.inst.numberPrefab);
		UIManager.inst.playerDisplayPrefab = Prefab("PlayerDisplay", typeof(UIPlayerDisplay));
		Engine.FillSerializedFields(UIManager.inst.playerDisplayPrefab.GetComponent<UIPlayerDisplay>());
		UIManager.inst.enemyDisplayPrefab = Prefab("EnemyDisplay", typeof(UIEnemyDisplay));
		Parts(UIManager.inst.enemyDisplayPrefab.GetComponent<UIEnemyDisplay>());
		PartArrays(UIManager.inst.enemyDisplayPrefab.GetComponent<UIEnemyDisplay>());
		Blood blood = Prefab("Blood", typeof(Blood)).GetComponent<Blood>();
		Parts(blood);
		PoolManager.inst.bloodTypes = new[] { blood };
	}

	static T[] Blanks<T>(int n) where T : new()
	{
		T[] a = new T[n];
		for (int i = 0; i < n; i++) a[i] = new T();
		return a;
	}

	// A prefab: an asset outside the scene that Instantiate copies.
	public static GameObject Prefab(string name, params Type[] scripts)
	{
		var g = (GameObject)Resources.Load("prefab/" + Guid.NewGuid().ToString("N") + "/" + name, typeof(GameObject));
		foreach (Type t in scripts) g.AddComponent(t);
		return g;
	}

	// A ground tile: the tile, its collider and its navpoint.
	static GameObject TilePrefab()
	{
		Tile t = Prefab("Tile", typeof(BoxCollider), typeof(Tile)).GetComponent<Tile>();
		t.gameObject.tag = "Tile";
		t._mask = t.gameObject.AddComponent<Renderer>();
		t._collider = t.GetComponent<BoxCollider>();
		t._navpoint = new GameObject("Navpoint").transform;
		t._navpoint.parent = t.transform;
		t._meshMaterial = new MeshMaterial { blocks = new List<Block> { new Block() } };
		return t.gameObject;
	}

	// A networked prefab that PhotonNetwork.Instantiate loads from Resources by name, made afresh: the body and
	// its script's own parts (each unset Transform or GameObject field a child).
	public static T ResourcePrefab<T>(string name) where T : Component
	{
		Resources.UnloadAsset(Resources.Load(name, typeof(GameObject)));
		GameObject g = (GameObject)Resources.Load(name, typeof(GameObject));
		g.AddComponent<Rigidbody>();
		g.AddComponent<CapsuleCollider>();
		PhotonView view = g.AddComponent<PhotonView>();
		T c = g.AddComponent<T>();
		FieldInfo pv = typeof(T).GetField("_pview");
		if (pv != null) pv.SetValue(c, view);
		Parts(c);
		return c;
	}

	// A prefab's own parts: each unset Transform or GameObject field a child, each of the given game scripts a child holding it.
	public static void Parts(Component c, params Type[] scripts)
	{
		foreach (FieldInfo f in c.GetType().GetFields())
			if (f.GetValue(c) == null && (f.FieldType == typeof(Transform) || f.FieldType == typeof(GameObject) || Array.IndexOf(scripts, f.FieldType) >= 0))
			{
				GameObject part = Prefab(f.Name);
				part.transform.parent = c.transform;
				Component s = f.FieldType == typeof(Transform) || f.FieldType == typeof(GameObject) ? null : part.AddComponent(f.FieldType);
				if (s != null) Engine.FillSerializedFields(s);
				f.SetValue(c, s ?? (f.FieldType == typeof(Transform) ? (object)part.transform : part));
			}
		Engine.FillSerializedFields(c);
	}

	// A prefab's arrays of parts: two each (one per player view).
	public static void PartArrays(Component c)
	{
		foreach (FieldInfo f in c.GetType().GetFields())
			if (f.FieldType.IsArray && (typeof(Component).IsAssignableFrom(f.FieldType.GetElementType()) || f.FieldType.GetElementType() == typeof(GameObject)) && ((Array)f.GetValue(c)).Length == 0)
			{
				Type e = f.FieldType.GetElementType();
				Array a = Array.CreateInstance(e, 2);
				for (int i = 0; i < 2; i++)
				{
					GameObject part = Prefab(f.Name + i);
					part.transform.parent = c.transform;
					object v = e == typeof(GameObject) ? part : e == typeof(Transform) ? (object)part.transform : part.AddComponent(e);
					if (v is MonoBehaviour) Engine.FillSerializedFields((Component)v);
					a.SetValue(v, i);
				}
				f.SetValue(c, a);
			}
	}

	static void PlayerPrefab(string name)
	{
		CharController c = ResourcePrefab<CharController>(name);
		Parts(c, typeof(WaterSplash));
		c.gameObject.tag = "Player";
		c._renderer = c.gameObject.AddComponent<Renderer>();
		c.fireSwordActive = false;
	}
}
