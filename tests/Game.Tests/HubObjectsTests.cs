using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// Job 6: the hub's objects, used from the start (start/jobs/06-hub-objects.txt).
// Hub, Part, Fill and Use below still build the hub for the tests of other jobs (MapTests, EditorTests,
// DragonCampaignDungeonTests) until those run from the start; job 6 does not use them.
public class HubObjectsTests
{
	// The booted home world, the panels its scene holds, and the master's hero standing in it.
	internal static CharController Hub(int level = 1)
	{
		Host.Boot();
		Assert.True(Host.RunUntil(() => MenuManager.inst != null && MenuManager.inst.menuLoaded));
		foreach (Type t in new[] { typeof(UIAchievementPanel), typeof(UIGraveyard), typeof(UICustomiseCharacter), typeof(UILootShrine), typeof(UILoadout),
			typeof(UIEditorErrorPanel), typeof(UIAlertBox), typeof(GamepadManager), typeof(UISettingsDisplay), typeof(UIAdvancedSearch), typeof(UIDropInMessage), typeof(UIHintManager), typeof(UICheckpoint), typeof(UIProgressIndicator) })
			Part(t);
		foreach (Type t in new[] { typeof(UICharacterPanel), typeof(UICharacterPanelMenu), typeof(UIItemPickupPanel), typeof(UIControllerDisplay), typeof(UIItemDisplay), typeof(UIPlayerInfo) })
			for (int id = 0; id < 2; id++) Part(t, id);
		Fill(CameraManager.inst);
		Fill(UIOnlineServerListV3.inst);
		UILootShrine.inst.inventoryIcons = (UILootShrineInventoryIcon[])Pair(typeof(UILootShrineInventoryIcon), UILootShrine.inst.gameObject, 1, 36);
		UILootShrine.inst.rewardStageText = UILootShrine.inst.noBagRewardStageText = new[] { "NONE", "BRONZE", "SILVER", "GOLD", "PLATINUM" };
		SoundManager.inst.menuSfxClips = new AudioClip[Enum.GetValues(typeof(MenuSFX)).Length];
		UIAchievementPanel.inst.widgetPrefab = Engine.Place<UIAchievementWidget>("Widget");
		UIAlertBox.inst.buttonCancelLabel.transform.parent = UIAlertBox.inst.buttonCancel.transform;
		UIAlertBox.inst.buttonOKLabel.transform.parent = UIAlertBox.inst.buttonConfirm.transform;
		UIAchievementPanel.inst._root.SetActive(false);
		UIGraveyard.inst._root.SetActive(false);
		// A real hero: a fighter in her default looks (the boot scene's built-in items and class unlocks),
		// holding the sword and shield her body equips at spawn.
		foreach (Classes k in Enum.GetValues(typeof(Classes)))
			ItemProgressManager.inst.unlockSequences.Add(new AbilityUnlockSequence { targetClass = k, upgrades = { new AbilityUnlockSequence.Upgrade() } });
		ItemProgressManager ipm = ItemProgressManager.inst;
		ipm.itemRarityColors = ipm.itemRarityTextColors = ipm.itemRarityDisabledColors = ipm.itemRarityGlowColors = new Color[5];
		CharacterClassSelect cs = CharacterClassSelect.inst;
		cs.thumbnailCamera.AddComponent<Camera>();
		cs.colorEmpty = cs.colorClassFighter = cs.colorClassFiremage = cs.colorClassIceWizzard = cs.colorClassRogue = new Color[3];
		Engine.FillSerializedFields(CharMannequin.GetPrefab(Classes.Fighter, Gender.FEMALE));
		CustomisationManager.inst.defaultShaders = new Shader[Enum.GetValues(typeof(CustomShader)).Length];
		Character c = UserManager.master.characters[0];
		c.name = "BRAVE BO";
		c.SetGender(Gender.FEMALE);
		c.SetClass(Classes.Fighter);
		c.GetDefaultVisualItems();
		CustomisationItemType[] looks = { CustomisationItemType.BodySkin, CustomisationItemType.Head, CustomisationItemType.Hair };
		string[] ids = { c._skinid, c._headid, c._hairid };
		for (int i = 0; i < 3; i++)
			CustomisationManager.inst.items.Add(new CustomisationItem { id = ids[i], type = looks[i], forclass = Classes.Fighter, forgender = Gender.FEMALE, isDefault = true });
		c.GetEquippedItem(EquipmentSlot.RightHand);
		c.GetEquippedItem(EquipmentSlot.LeftHand);
		c.level = level;
		c.isLocal = true;
		GM.theCharacters.Clear();
		GM.theCharacters.Add(c);
		CharController cc = Engine.Place("Player", typeof(Rigidbody), typeof(CapsuleCollider), typeof(PhotonView), typeof(CharController)).GetComponent<CharController>();
		cc.rpgCharacter = c;
		c.controller = cc;
		return cc;
	}

	// A part of the scene (one per player slot when id is given), its fields filled as the scene loader fills them; kept if the scene already holds it.
	internal static Component Part(Type t, int id = -1)
	{
		Component found = id < 0 ? UnityEngine.Object.FindObjectOfType(t) as Component : null;
		if (found != null && t.IsInstanceOfType(found)) { Fill(found); return found; }
		GameObject g = new GameObject(t.Name + (id < 0 ? "" : id.ToString()));
		g.SetActive(false);
		Component c = g.AddComponent(t);
		Fill(c);
		if (id >= 0) t.GetField("id").SetValue(c, id);
		g.SetActive(true);
		return c;
	}

	// A scene object's fields as the scene holds them: references blank UI parts (never a manager), arrays and lists of six parts.
	internal static void Fill(Component c, int depth = 0)
	{
		Engine.FillSerializedFields(c);
		foreach (FieldInfo f in c.GetType().GetFields())
		{
			if (depth < 2 && f.GetValue(c) == null && typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && !f.IsStatic && f.FieldType.Name.StartsWith("UI") && f.FieldType.GetField("inst") == null)
			{
				GameObject part = new GameObject(f.Name);
				part.transform.parent = c.transform;
				Component made = part.AddComponent(f.FieldType);
				Fill(made, depth + 1);
				f.SetValue(c, made);
			}
			Type e = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>) ? f.FieldType.GetGenericArguments()[0] : null;
			if (e == null || !typeof(UnityEngine.Object).IsAssignableFrom(e) || ((System.Collections.ICollection)f.GetValue(c)).Count > 0) continue;
			Array a = Pair(e, c.gameObject, depth);
			f.SetValue(c, f.FieldType.IsArray ? a : Activator.CreateInstance(f.FieldType, a));
		}
	}

	// A prefab's array of parts, six blank ones unless told.
	static Array Pair(Type e, GameObject g, int depth, int n = 6)
	{
		Array a = Array.CreateInstance(e, n);
		for (int i = 0; i < n; i++)
		{
			GameObject child = new GameObject(e.Name + i);
			child.transform.parent = g.transform;
			object v = e == typeof(GameObject) ? child : e == typeof(Transform) ? child.transform : typeof(Component).IsAssignableFrom(e) ? child.AddComponent(e) : Activator.CreateInstance(e, true);
			if (v is MonoBehaviour && depth < 2) Fill((Component)v, depth + 1);
			a.SetValue(v, i);
		}
		return a;
	}

	// The use button on an object of this type, as CharController.Update calls it.
	internal static InteractiveObject Use(CharController cc, InteractiveObject.InteractiveObjectType type)
	{
		InteractiveObject io = Engine.Place(type.ToString(), typeof(BoxCollider), typeof(InteractiveObject)).GetComponent<InteractiveObject>();
		io.objectType = type;
		io.checkNoPlayerInMenu = true;
		cc.inMenu = false;
		cc.nearbyInteractiveObjects.Clear();
		cc.nearbyInteractiveObjects.Add(io);
		typeof(CharController).GetMethod("ProcessInteractiveObject", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cc, null);
		Engine.RunFrames(5);
		return io;
	}

	// Output printed while the job runs (the screen lines and log lines a user reads).
	internal static string Printed(Action run)
	{
		System.IO.TextWriter was = Console.Out;
		System.IO.StringWriter o = new System.IO.StringWriter();
		Console.SetOut(o);
		try { run(); } finally { Console.SetOut(was); }
		return o.ToString();
	}

	// A copy of start/jobs/hub-data, the data folder of a player further on (home level 2, a level-5 hero).
	internal static string HubData()
	{
		string dir = AppContext.BaseDirectory;
		while (!System.IO.Directory.Exists(System.IO.Path.Combine(dir, "start", "jobs"))) dir = System.IO.Path.GetDirectoryName(dir);
		string copy = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "GameTests", Guid.NewGuid().ToString("N"));
		System.IO.Directory.CreateDirectory(copy);
		foreach (string f in System.IO.Directory.GetFiles(System.IO.Path.Combine(dir, "start", "jobs", "hub-data")))
			System.IO.File.Copy(f, System.IO.Path.Combine(copy, System.IO.Path.GetFileName(f)));
		return copy;
	}

	// The hero walks to each object the hub places and uses it (F): each opens its panel or scene.
	[Fact]
	public void The_hero_uses_each_hub_object_it_walks_to()
	{
		string screen = Printed(() => Host.Run("06-hub-objects.txt"));
		Assert.Contains("screen mapAdventuresCount: ADVENTURES", screen);
		Assert.Contains("screen completeLabel: UNLOCKED 0/56", screen);
		Assert.Contains("screen charName: BRAVE BO", screen);
		Assert.Contains("screen pingStatus: [FF0000]UNABLE TO PING SERVERS!", screen);
		Assert.Contains("screen headerLabel: WELCOME BACK ADVENTURER!", screen);
		Assert.Contains("screen message: YOU NEED TO ENTER SOME TEXT!", screen);
		Assert.Equal("_Adventure", Application.loadedLevelName);
	}

	// Further on, the dragon teleporter refuses a player with no ticket and the loadout book a hero below level 5.
	[Fact]
	public void The_dragon_needs_a_ticket_and_the_loadout_book_level_5()
	{
		string screen = Printed(() => Host.Run("06-hub-gates.txt", HubData()));
		Assert.Contains("screen errorLabel: NEED A DRAGON TICKET!", screen);
		Assert.Contains("YOU NEED TO BE LEVEL 5 OR HIGHER TO OPEN THE LOADOUT SYSTEM", screen);
		Assert.Contains("screen currentTierLabel: [999999]CURRENT TIER [ffffff]NONE", screen);
	}

	// Job 17: the notice board awards what the stats have reached (50 adventures finished) and the achievements file holds it.
	[Fact]
	public void The_notice_board_awards_what_the_stats_reached_and_saves_it()
	{
		string screen = Printed(() => Host.Run("17-notice-board.txt", HubData()));
		Assert.Contains("screen completeLabel: UNLOCKED 1/56", screen);
		User again = new User(UserManager.master.identifier);
		again.LoadSettings();
		Assert.True(again.Awarded("TRAVELLED"));
		Assert.False(again.Awarded("MTRTRAVELLER"));
	}
}
