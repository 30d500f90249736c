using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using XInputDotNetPure;

// The player's hub jobs 2-5: claim the input, make and pick characters, dress one, author a workshop item.
// Each starts as the start does (Program.Boot) and builds the few UI objects the scenes and prefabs would hold.
public class HubJobsTests : IDisposable
{
	public void Dispose()
	{
		for (int i = 0; i < 4; i++) GamePad.SetState((PlayerIndex)i, new GamePadState());
		SteamManager.overlayActive = false;
	}

	// A UI panel of the boot scene's GM tree, with its prefab parts.
	static T Panel<T>(bool active = true, Action<T> set = null) where T : Component
	{
		GameObject g = new GameObject(typeof(T).Name);
		g.SetActive(false);
		g.transform.parent = GM.inst.transform;
		T c = Prefab(g.AddComponent<T>());
		if (set != null) set(c);
		g.SetActive(active);
		return c;
	}

	// A prefab's own parts: each component it references is made for it (a singleton is the scene's); then the
	// rest is what the loader gives.
	static T Prefab<T>(T c, int depth = 0) where T : Component
	{
		foreach (FieldInfo f in c.GetType().GetFields())
			if (depth < 2 && !f.IsStatic && f.GetValue(c) == null && typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.FieldType.GetField("inst") == null)
				f.SetValue(c, Part(f.FieldType, f.Name, depth + 1));
		Engine.FillSerializedFields(c);
		return c;
	}

	static Component Part(Type t, string name, int depth = 0)
	{
		GameObject g = new GameObject(name);
		g.SetActive(false);
		Component c = Prefab(g.AddComponent(t), depth);
		g.SetActive(true);
		return c;
	}

	static T[] Parts<T>(int n) where T : Component
	{
		T[] a = new T[n];
		for (int i = 0; i < n; i++) a[i] = (T)Part(typeof(T), typeof(T).Name + i);
		return a;
	}

	static GameObject[] Objects(int n) { return Array.ConvertAll(Parts<Transform>(n), t => t.gameObject); }

	static void Press(KeyCode k) { Input.SetKey(k, true); Engine.RunFrame(); Input.SetKey(k, false); Engine.RunFrames(2); }

	static void PressStart(PlayerIndex pad)
	{
		ButtonState p = ButtonState.Pressed, r = ButtonState.Released;
		GamePad.SetState(pad, new GamePadState(true, new GamePadButtons(p, r, r, r, r, r, r, r, r, r), new GamePadDPad(r, r, r, r), new GamePadThumbSticks(), new GamePadTriggers()));
	}

	// The start's boot, up to the menu's prompt "PRESS START ... OR PRESS SPACE".
	static UIControllerInfo BootToPrompt()
	{
		Host.Boot();
		GM.inst.controllerSwitcher = Panel<UIControllerSwitch>(false).gameObject;
		UIControllerInfo info = Panel<UIControllerInfo>();
		info.root.SetActive(false);
		Assert.True(Host.RunUntil(() => info.root.activeSelf, 600));
		return info;
	}

	[Fact]
	public void Space_claims_mouse_then_switching_gives_the_master_to_the_pad_pressing_start()
	{
		UIControllerInfo prompt = BootToPrompt();
		Press(KeyCode.Space);
		Assert.Equal(0, IC.inst.masterID);
		Assert.Equal(InputMode.Mouse, GM.theCharacter.inputMode);
		Assert.False(prompt.root.activeSelf);

		Panel<UISettingsDisplay_Desktop>().OnSwitchedInput();
		Assert.Equal(-1, IC.inst.masterID);
		PressStart(PlayerIndex.Two);
		Engine.RunFrames(3);
		Assert.Equal(2, IC.inst.masterID);
		Assert.Equal(InputMode.Controller, GM.theCharacter.inputMode);
		Assert.Equal(2, GM.theCharacter.controllerID);
		Assert.False(GM.inst.controllerSwitcher.activeSelf);
	}

	[Fact]
	public void Start_on_a_pad_claims_it_but_not_while_the_steam_overlay_is_up()
	{
		BootToPrompt();
		SteamManager.overlayActive = true;
		PressStart(PlayerIndex.One);
		Engine.RunFrames(5);
		Assert.Equal(-1, IC.inst.masterID);
		SteamManager.overlayActive = false;
		Engine.RunFrames(2);
		Assert.Equal(1, IC.inst.masterID);
		Assert.Equal(InputMode.Controller, GM.theCharacter.inputMode);
		Assert.False(IC.inst.availableIDs[1]);
	}

	// Space at the prompt; the first spawn opens the class screen (the start's) on the master's empty character.
	static CharacterClassSelect OpenClassScreen()
	{
		BootToPrompt();
		// The menu's UI singletons, where the start's scene lacks them.
		if (GamepadManager.inst == null) Panel<GamepadManager>();
		for (int i = 0; i < 2; i++) if (UICharacterPanelMenu.characterPanelsMenu[i] == null) Panel<UICharacterPanelMenu>(true, p => p.id = i);
		if (UIControllerDisplay.displays[0] == null) Panel<UIControllerDisplay>();
		if (UIInputErrorMessage.inst == null) Panel<UIInputErrorMessage>();
		CharacterClassSelect cs = CharacterClassSelect.inst;
		cs._root.SetActive(false);
		cs.charButtons = Parts<Transform>(4);
		cs.keys = Array.ConvertAll(cs.charButtons, b => (Collider)b.gameObject.AddComponent<BoxCollider>());
		cs.classStats = Objects(4);
		cs.profilePics = Parts<UITexture>(4);
		cs.genderSelectedCheckmarks = Objects(2);
		Prefab(cs).nameInput.uiType = InputValueType.CharacterName;
		// The boot scene's inspector data: the Fighter's first unlock.
		var fighter = new AbilityUnlockSequence { targetClass = Classes.Fighter };
		fighter.upgrades.Add(new AbilityUnlockSequence.Upgrade { unlockedAbility = AbilityType.ShieldPush });
		ItemProgressManager.inst.unlockSequences.Add(fighter);
		Press(KeyCode.Space);
		Assert.True(Host.RunUntil(() => cs.currentUser != null && cs._root.activeSelf, 600));
		return cs;
	}

	static void Make(CharacterClassSelect cs, string name)
	{
		cs.Select_Fighter();
		cs.Select_Female();
		cs.nameInput.uiInput.value = name;
		cs.Begin();
		Engine.RunFrames(60);
	}

	static User Saved() { User u = new User(UserManager.master.identifier); u.LoadSettings(); return u; }

	[Fact]
	public void Create_two_characters_switch_between_them_and_delete_one()
	{
		CharacterClassSelect cs = OpenClassScreen();
		Make(cs, " brave bo ");
		Assert.False(cs._root.activeSelf);
		Character first = Saved().characters[0];
		Assert.Equal(Classes.Fighter, first.charClass);
		Assert.Equal(Gender.FEMALE, first.charGender);
		Assert.Equal("BRAVE BO", first.name);

		cs.switching = true;
		cs.ShowUser(true, 0, UserManager.master);
		cs.CreateNewCharacter();
		Make(cs, "second");
		Assert.Equal(new[] { "BRAVE BO", "SECOND" }, Saved().characters.ConvertAll(c => c.name));
		Assert.Equal("SECOND", GM.theCharacter.name);

		cs.ShowUser(true, 0, UserManager.master);
		cs.SelectCharacterToLoad(0);
		Assert.Equal("BRAVE BO", GM.theCharacter.name);
		Assert.Equal(InputMode.Mouse, GM.theCharacter.inputMode);
		cs.DeleteCharacter(1);
		Assert.Single(UserManager.master.characters);
		Assert.Equal(0, UserManager.master.s.defaultCharacterID);
	}

	[Fact]
	public void A_name_with_a_banned_word_is_refused_and_nothing_is_saved()
	{
		CharacterClassSelect cs = OpenClassScreen();
		Make(cs, "bitchface");
		Assert.Contains("BANNED", UIInputErrorMessage.inst.message.text);
		Assert.True(cs._root.activeSelf);
		Assert.Equal(Classes.None, GM.theCharacter.charClass);
		Assert.Empty(Saved().characters);
	}

	static void Item(string id, CustomisationItemType type, bool isDefault)
	{
		CustomisationManager.inst.items.Add(new CustomisationItem { id = id, type = type, forclass = Classes.Fighter, forgender = Gender.FEMALE, isDefault = isDefault, canAdjustTone = type == CustomisationItemType.BodySkin });
	}

	// A female fighter in the hub and the customise panel open. Her body (a prefab the host lacks) would register her
	// and fill her default looks at spawn: the test makes those two calls.
	static UICustomiseCharacter OpenCustomise()
	{
		Make(OpenClassScreen(), "brave bo");
		GM.inst.GetNextPlayer(IC.inst.masterID).GetDefaultVisualItems();
		// The boot scene's built-in items for her (the game's default ids) and one more head; the mannequin prefab.
		Item("6d02103980e4cf1d-ca330242d7992776", CustomisationItemType.Head, true);
		Item("8cf5f82c862542c3-4e01e6cb97790b66", CustomisationItemType.Hair, true);
		Item("e8198dda8727be30-2d380e5c9c0c03cf", CustomisationItemType.BodySkin, true);
		Item("head-2", CustomisationItemType.Head, false);
		CustomisationManager.inst.defaultShaders = new Shader[Enum.GetValues(typeof(CustomShader)).Length];
		Engine.FillSerializedFields(CharMannequin.GetPrefab(Classes.Fighter, Gender.FEMALE));
		Panel<UIItemDisplay>();
		Panel<UIAlertBox>(true, b => {
			b.buttonCancelLabel.transform.parent = new GameObject("cancel").transform;
			b.buttonOKLabel.transform.parent = new GameObject("ok").transform;
		});
		UICustomiseCharacter ui = Panel<UICustomiseCharacter>(true, u => {
			u.mods = Parts<UICurrentCharacterMod>(3);
			u.paletteMods = new System.Collections.Generic.List<UICharacterMod>(Parts<UICharacterMod>(2));
			u.charSelectionButtons = Objects(2);
			u.workshopButons = Objects(2);
			u.charSelectionIcons = Parts<UIGamepadIconSwitcherForce>(2);
			u.triggerButtons = Parts<UIGamepadIconSwitcherForce>(2);
			u.nameChangeInput.uiType = InputValueType.CharacterName;
		});
		ui.Toggle(true, 0);
		Engine.RunFrames(30);
		return ui;
	}

	[Fact]
	public void Dress_a_character_pick_a_head_tone_the_skin_show_armour_and_rename_saved_on_close()
	{
		UICustomiseCharacter ui = OpenCustomise();
		ui.mods[1].OnClick();
		ui.paletteMods[1].OnClick();
		ui.colorPicker.swatch.color = new Color(0.5f, 0.3f, 0.2f);
		ui.OnChangedColor();
		ui.ToggleArmour();
		Assert.Contains("ON", ui.armourState.text);
		ui.OnChangeCharacterName();
		ui.nameChangeInput.uiInput.value = " lady bo";
		ui.OnChangeNameCommit();
		Assert.Equal("LADY BO", ui.charName.text);

		ui.OnClickedClose();
		Engine.RunFrames(30);
		Character saved = Saved().characters[0];
		Assert.Equal("LADY BO", saved.name);
		Assert.Equal("head-2", saved._headid);
		Assert.Equal("8cf5f82c862542c3-4e01e6cb97790b66", saved._hairid);
		Assert.Equal(new Color(0.5f, 0.3f, 0.2f, 0f), saved.skinTone);
	}

	[Fact]
	public void A_banned_rename_is_refused_and_the_old_name_kept()
	{
		UICustomiseCharacter ui = OpenCustomise();
		ui.OnChangeCharacterName();
		ui.nameChangeInput.uiInput.value = "shithead";
		ui.OnChangeNameCommit();
		Assert.Contains("BANNED", UIInputErrorMessage.inst.message.text);
		Assert.True(ui.rootEdit.activeSelf);
		Assert.Equal("BRAVE BO", GM.theCharacter.name);
	}

	// A .dae of n triangles over three corners.
	static string Dae(int n)
	{
		return "<?xml version=\"1.0\"?><COLLADA xmlns=\"http://www.collada.org/2005/11/COLLADASchema\" version=\"1.4.1\"><library_geometries><geometry id=\"g\"><mesh>"
			+ "<source id=\"p\"><float_array id=\"pa\" count=\"9\">0 0 0 1 0 0 0 1 0</float_array><technique_common><accessor source=\"#pa\" count=\"3\" stride=\"3\"/></technique_common></source>"
			+ "<vertices id=\"v\"><input semantic=\"POSITION\" source=\"#p\"/></vertices><triangles count=\"" + n + "\"><input semantic=\"VERTEX\" source=\"#v\" offset=\"0\"/><p>"
			+ string.Join(" ", new string[n].Select(_ => "0 1 2")) + "</p></triangles></mesh></geometry></library_geometries></COLLADA>";
	}

	// The upload folder, named as UIFileImportPanel.Populate names it (the format string it loads first), with these files.
	static void Upload(string png, int pngSize, string dae, int triangles)
	{
		MethodInfo m = typeof(UIFileImportPanel).GetMethod("Populate");
		byte[] il = m.GetMethodBody().GetILAsByteArray();
		string folder = Directory.CreateDirectory(string.Format(m.Module.ResolveString(BitConverter.ToInt32(il, Array.IndexOf(il, (byte)0x72) + 1)), Application.dataPath)).FullName;
		File.WriteAllBytes(Path.Combine(folder, png), new Texture2D(pngSize, pngSize).EncodeToPNG());
		File.WriteAllText(Path.Combine(folder, dae), Dae(triangles));
	}

	static void Type(UIInputData field, string text) { field.uiInput.value = text; field.OnInputChanged(); }

	// From the customise panel: the workshop menu (with a row), a new item named there, opened in the item editor.
	static UIAddCustomItem NewWorkshopItem(UICustomiseCharacter ui, string name)
	{
		Panel<UIProgressIndicator>();
		UIWorkshopManager ws = Panel<UIWorkshopManager>(true, w => {
			w.itemsList.Add((UIButtonLoadWorkshopItem)Part(typeof(UIButtonLoadWorkshopItem), "row"));
			w.wsAddName.uiType = InputValueType.WorkshopItemName;
		});
		UIAddCustomItem add = Panel<UIAddCustomItem>(true, a => {
			a.fileImportPanel.fileItems.Add((UIFileImport)Part(typeof(UIFileImport), "file"));
			a.workshopRoot.SetActive(false);
			a.itemName.uiType = InputValueType.WorkshopItemName;
			a.itemDesciption.uiType = InputValueType.WorkshopDescription;
			a.meshFilter = Parts<MeshFilter>(3);
			a.meshRenderer = Parts<Renderer>(3);
			a.meshTransform = Parts<Transform>(3);
			a.classBodyMeshesMale = new Mesh[4];
			a.classBodyMeshesFemale = new Mesh[4];
			a.rotateTransforms = Parts<Transform>(2);
			a.itemTypeCheckmarks = Objects(3);
			a.itemGenderCheckmarks = Objects(2);
			a.itemClassCheckmarks = Objects(4);
			a.itemShaderCheckmarks = Objects(3);
			foreach (FieldInfo f in typeof(UIAddCustomItem).GetFields())
				if (f.FieldType == typeof(UIControllerKeys[])) f.SetValue(a, Parts<UIControllerKeys>(4));
		});
		ui.OnClickAddItem();
		Engine.RunFrames(5);
		ws.ShowAddNewWSItem();
		Type(ws.wsAddName, name);
		ws.AddNewWSItem();
		ws.EditWSItem(CustomisationManager.inst.userWorkshopItemsMeta[0]);
		Engine.RunFrames(5);
		add.OnClickedType_Head();
		return add;
	}

	static void Import(UIAddCustomItem add)
	{
		add.OnClickedAddMesh();
		add.fileImportPanel.fileItems[0].OnClick();
		add.OnClickedAddTexture();
		add.fileImportPanel.fileItems[0].OnClick();
	}

	[Fact]
	public void Author_a_head_from_the_upload_folder_save_it_and_publishing_reports_the_workshop_unreachable()
	{
		UICustomiseCharacter ui = OpenCustomise();
		Upload("hat.png", 512, "hat.dae", 1);
		UIAddCustomItem add = NewWorkshopItem(ui, "cool hat");
		Import(add);
		Assert.Equal(new[] { 0, 1, 2 }, add.newItem.mesh.triangles);
		Assert.Equal(512, add.newItem.texture.width);
		UIWorkshopManager.inst.OnSaveAndCloseItem();
		Engine.RunFrames(30);

		CustomisationManager.inst.userWorkshopItemsMeta.Clear();
		CustomisationManager.inst.LoadUserWorkshopItems();
		SerialisedWorkshopMeta meta = CustomisationManager.inst.userWorkshopItemsMeta[0];
		SerialisedWorkshopItem saved = CustomisationManager.inst.LoadUserWorkshopItem_Individual(meta);
		Assert.Equal("COOL HAT", saved.itemName);
		Assert.Equal(CustomisationItemType.Head, (CustomisationItemType)saved.type);
		Assert.EndsWith("hat.dae", saved.meshFN);
		Assert.EndsWith("hat.png", saved.textFN);

		UIWorkshopManager.inst.EditWSItem(meta);
		Engine.RunFrames(5);
		add.PublishItem();
		UIAlertBox.inst.ReturnChoice(true);
		Assert.True(Host.RunUntil(() => GM.inst.messageLabel.text.Contains("UPLOADING WORKSHOP ITEM FAILED"), 300));
		Assert.False(SteamManager.inst.LastPublishSuccess);
		Assert.Equal(0ul, UIWorkshopManager.inst.current.publishedFileID);
	}

	[Fact]
	public void A_texture_not_512_square_and_a_mesh_over_500_triangles_are_refused()
	{
		UICustomiseCharacter ui = OpenCustomise();
		Upload("small.png", 256, "big.dae", 501);
		UIAddCustomItem add = NewWorkshopItem(ui, "big hat");
		Import(add);
		Assert.Null(add.newItem.mesh);
		Assert.Equal("MESH HAS TOO MANY TRIANGLES", add.meshName.text);
		Assert.Null(add.newItem.texture);
		Assert.Equal("INVALID TESTURE SIZE", add.textureName.text);
	}
}
