using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// Job 6: the hub's interactive objects, used as the player's use button uses them
// (CharController.ProcessInteractiveObject on the nearest object), with their gates.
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

	// What each hub object opens or does when used.
	static bool Opened(InteractiveObject.InteractiveObjectType t, CharController cc)
	{
		switch (t)
		{
			case InteractiveObject.InteractiveObjectType.NoticeBoard: return UIAchievementPanel.inst._root.activeSelf;
			case InteractiveObject.InteractiveObjectType.MenuGraveyard: return UIGraveyard.inst._root.activeSelf;
			case InteractiveObject.InteractiveObjectType.MenuCustomise: return UICustomiseCharacter.inst.isOpen;
			case InteractiveObject.InteractiveObjectType.LootShrinePillar: return UILootShrine.inst.open;
			case InteractiveObject.InteractiveObjectType.LoadoutBook: return (bool)typeof(UILoadout).GetField("open", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(UILoadout.inst);
			case InteractiveObject.InteractiveObjectType.InventoryBag: return UICharacterPanel.characterPanels[0].isVisible;
			case InteractiveObject.InteractiveObjectType.MenuOnline: return UIOnlineServerListV3.inst.isOpen;
			case InteractiveObject.InteractiveObjectType.MenuAdventure: return CameraManager.inst.overHeadMode;
			case InteractiveObject.InteractiveObjectType.MenuSwitchCharacter: return CharacterClassSelect.inst.switching;
			case InteractiveObject.InteractiveObjectType.MenuEditor: return Host.RunUntil(() => Application.loadedLevelName == "_Adventure", 200);
			default: return Host.RunUntil(() => Application.loadedLevelName == "_DragonLair", 200);
		}
	}

	[Theory]
	[InlineData(InteractiveObject.InteractiveObjectType.NoticeBoard)]
	[InlineData(InteractiveObject.InteractiveObjectType.MenuGraveyard)]
	[InlineData(InteractiveObject.InteractiveObjectType.MenuCustomise)]
	[InlineData(InteractiveObject.InteractiveObjectType.LootShrinePillar)]
	[InlineData(InteractiveObject.InteractiveObjectType.LoadoutBook)]
	[InlineData(InteractiveObject.InteractiveObjectType.InventoryBag)]
	[InlineData(InteractiveObject.InteractiveObjectType.MenuOnline)]
	[InlineData(InteractiveObject.InteractiveObjectType.MenuAdventure)]
	[InlineData(InteractiveObject.InteractiveObjectType.MenuSwitchCharacter)]
	[InlineData(InteractiveObject.InteractiveObjectType.MenuEditor)]
	[InlineData(InteractiveObject.InteractiveObjectType.MenuDragon)]
	public void A_hub_object_opens_its_panel(InteractiveObject.InteractiveObjectType type)
	{
		CharController cc = Hub(5);
		UserManager.master.s.dragonTickets = 1;
		Use(cc, type);
		Assert.True(Opened(type, cc));
	}

	[Fact]
	public void Gates_keep_hub_objects_shut()
	{
		CharController cc = Hub(4);
		Use(cc, InteractiveObject.InteractiveObjectType.LoadoutBook);
		Assert.False(Opened(InteractiveObject.InteractiveObjectType.LoadoutBook, cc));
		Assert.Contains("LEVEL 5 OR HIGHER", UIEditorErrorPanel.inst.errorLabel.text);

		UserManager.master.s.dragonTickets = 0;
		Use(cc, InteractiveObject.InteractiveObjectType.MenuDragon);
		Assert.Contains("NEED A DRAGON TICKET", UIEditorErrorPanel.inst.errorLabel.text);

		// Split screen: no editor, dragon or character switch; a shared menu waits while the other player is in one.
		CameraManager.inst.isSplitscreen = true;
		UserManager.master.s.dragonTickets = 1;
		Use(cc, InteractiveObject.InteractiveObjectType.MenuEditor);
		Use(cc, InteractiveObject.InteractiveObjectType.MenuDragon);
		Use(cc, InteractiveObject.InteractiveObjectType.MenuSwitchCharacter);
		Assert.False(CharacterClassSelect.inst.switching);
		GM.inst.SetPlayersMenuState(1, true);
		Use(cc, InteractiveObject.InteractiveObjectType.NoticeBoard);
		Assert.False(UIAchievementPanel.inst._root.activeSelf);
		Engine.RunFrames(60);
		Assert.Equal("_Menu", Application.loadedLevelName);
		Assert.Equal(GameState.Menu, GM.inst.state);
	}

	// The hut's backpack and loadout book come out with the hero only from home level 1 (the book also needs a level 5 hero).
	[Theory]
	[InlineData(0, 5, false, false)]
	[InlineData(1, 4, true, false)]
	[InlineData(1, 5, true, true)]
	public void Hut_objects_follow_the_home_level(int homeLevel, int heroLevel, bool bag, bool book)
	{
		Hub(heroLevel);
		UserManager.master.s.currentHomeLevel = homeLevel;
		MenuManager.inst.playerHutBackpack.SetActive(false);
		MenuManager.inst.playerHutLoadoutBook.SetActive(false);
		MenuManager.inst.ShowPosts();
		Engine.RunFrames(60);
		Assert.Equal(bag, MenuManager.inst.playerHutBackpack.activeSelf);
		Assert.Equal(book, MenuManager.inst.playerHutLoadoutBook.activeSelf);
	}

	// Job 17: the notice board shows every achievement and awards those the stats have reached.
	[Fact]
	public void The_notice_board_awards_what_the_stats_reached_and_saves_it()
	{
		CharController cc = Hub(1);
		UserManager.master.s.globalStats.adventuresComplete = 50;
		UserManager.master.s.globalStats.gold = 1999;
		Use(cc, InteractiveObject.InteractiveObjectType.NoticeBoard);
		int all = UserManager.master.achievements.Count;
		Assert.Equal(all, UIAchievementPanel.inst.achievementParent.childCount);
		Assert.Equal("UNLOCKED 1/" + all, UIAchievementPanel.inst.completeLabel.text);

		User again = new User(UserManager.master.identifier);
		again.LoadSettings();
		Assert.True(again.Awarded("TRAVELLED"));
		Assert.False(again.Awarded("MTRTRAVELLER"));
		Assert.False(again.Awarded("CASHEDUP"));
	}
}
