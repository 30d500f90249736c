// The start's scene table and prefabs: the host's part of each scene, in the plainest form (see README, "Start").
using System.Collections.Generic;

public static partial class Program
{
	// A scene is only a table: scene name -> the game's scripts on its root objects, one entry a line.
	public static readonly Dictionary<string, string[]> scenes = new Dictionary<string, string[]>
	{
		{ "__Boot", new[] {
			"SteamManager",
			"UserManager",
			"GM controllerSwitcher=-:UIControllerSwitch",
			"GM/UIOnlineServerListV3",
			"UIOnlineServerListV3/UIOnlineServerButton+UIControllerKeys",
			"GM/GamepadManager",
			"GM/UIInputErrorMessage",
			"GM/UIControllerInfo",
			"LoadingIcon isMaster=true",
			"NM+PhotonView",
			"IC",
			"PropManager propColors=4 _cachedStatic=@PlayerSpawn,@PlayerExit,@HealingPortal,@Crate,@DoorRed,@SpikeTrap,@TeleporterInstant,@TeleporterSlow,@ChestGold,@Runes,@Fire,@BridgeWood,@StepsStone,@EnemySpawner",
			"EnemyManager _cachedMarkers=@Card_Rat,@Card_Ogre",
			"SoundManager menuSfxClips=7 sfxClips=17",
			"MusicManager musicTracks=3 musicThemes=2",
			"ThemeManager themes=1 themes.meshMaterials=3 themes.meshMaterials.blocks=1 themes.meshMaterials.0.def=true themes.meshMaterials.material=@Paint",
			"HintManager",
			"ItemProgressManager _cachedItems=@SwordSteelShort,@ShieldWoodRound,@SwordFireLord,@Axe,@Club,@Crossbow,@Bow,@Helmet,@Chest,@Shoulders,@Boots,@Gloves,@Hammer,@Spear,@Greatsword,@FireStaff,@FrostStaff,@Daggers,@ShortSwords,@Hatchet,@DragonRing,@Shuriken,@Crystal,@Wand,@Tome unlockSequences=5 unlockSequences.upgrades=1 unlockSequences.1.targetClass=Fighter unlockSequences.1.upgrades.0.unlockedAbility=ShieldPush unlockSequences.2.targetClass=FireLord unlockSequences.3.targetClass=IceWizard unlockSequences.4.targetClass=Rogue",
			"AdventureManager+AdventureTools",
			"CoroutineHandler",
			"CampaignManager",
			"CustomisationManager",
			"AnalyticsManager analyticsPathMaterials=@Path0,@Path1,@Path2,@Path3 popupPrefab=@AnalyticsPopup",
			"MeshBuilder",
			"FeatherPath",
		} },
		{ "__Setup03", new string[0] },
		{ "_Menu", new[] {
			"MenuManager startSoundsFighter=2 startSoundsRogue=2 tilePrefab=@Tile playerHut=@/Door,CharacterMenu,BackPack,Loadout signAdventure=@SignAdventure signCustomise=@SignCustomise signCreate=@SignCreate signOnline=@SignOnline signDragon=@SignDragon signSparring=@SignSparring signShrine=@SignShrine dragonTelerporter=@DragonTeleporter lootShrine=@LootShrine",
			"MapManager",
			"CameraManager _transform=1 targetTransform=1 playerTargets=1 cameraRotate=1 cameraPitch=1 cameraPosition=1 cameraPivot=1 cameraPivotXdelta=1 actualCamera=1 theCameras=1 theCameras.tag=MainCamera cameraAA=1 cameraV=1 ao=1 inventoryLight=1 maskCameras=1 rotationDelta=1 positionDelta=1 positionDeltaMenu=1 lastFocusTime=1",
			"DayNightManager",
			"CharacterClassSelect charButtons=4 classStats=4 keys=4 profilePics=4 genderSelectedCheckmarks=2 nameInput=:UIInputData nameInput.uiType=CharacterName _container=:UIContainer",
			"UIControllerDisplay id=0",
			"UIAdvancedSearch searchOrder=6",
			"UISettingsDisplay",
			"UICharacterPanelMenu id=0",
			"UICharacterPanelMenu id=1",
			"UIHintManager",
		} },
		{ "_Adventure", new[] {
			"LevelManager sculptInfoOption=3 marquee=:Renderer indicator=:Rigidbody,Renderer _groundMesh=:MeshFilter,Renderer,BoxCollider _groundMesh.tag=Ground _groundMesh.mesh.vertices=-0.5;0;-0.5,0.5;0;0.5 _groundMesh.transform.localScale=40;1;40 _groundMesh.size=1;0;1 _groundMesh.gameObject.layer=9 selectionMaskCraft=512 tilePrefab=@Tile tileWaterPrefab=@TileWater tileLavaPrefab=@TileLava pastePreview=-:MeshFilter pasteScaler=:MeshFilter^pastePreview pasteRenderer=:MeshFilter,Renderer^pasteScaler pasteRenderer.mesh.vertices=-0.5;-0.5;-0.5,0.5;0.5;0.5",
			"UIManager editorStatusPanel=:UITogglePanel editorNameDisplayPrefab=@EditorNameDisplay playerDisplayPrefab=@PlayerDisplay timeOfDaySlider=:UISlider timeOfDaySlider.onChange=>UIManager.OnSetTimeOfDayFromSlider timeMoveSlider=:UISlider timeMoveSlider.onChange=>UIManager.OnSetTimeMoveSider",
			"LevelTriggerManager",
			"MarkerManager",
			"NPCManager _cachedMarkers=@NPC_Sign_Post,@NPC_Male_01",
			"PoolManager",
			"FileIOManager saveInputField=:UIInput,UIInputData saveInputField.uiType=AdventureName saveInputField.uiInput.onChange=>UIInputData.OnInputChanged screenShotSystem=-:ScreenshotEffect,ScreenshotMaker",
			Mode + "name=Sculpt editMode=Design subMode=Sculpt",
			Mode + "name=Water editMode=Design subMode=SculptWater",
			Mode + "name=Lava editMode=Design subMode=SculptLava",
			Mode + "name=Paint editMode=Design subMode=Paint",
			Mode + "name=Spawn editMode=Markers subMode=MarkerPlayer",
			Mode + "name=Exit editMode=Markers subMode=MarkerEnd",
			Mode + "name=Checkpoint editMode=Markers subMode=MarkerSave",
			Mode + "name=SignPost editMode=Markers subMode=MarkerSignPost",
			Mode + "name=NPC editMode=Markers subMode=MarkerNPC",
			Mode + "name=Test editMode=Test subMode=None",
			Mode + "name=Analytics editMode=Analytics subMode=AnalyticsPlaythrough",
			Mode + "name=Campaigns editMode=CampaignMain subMode=None",
			Mode + "name=Environment editMode=TimeOfDay subMode=TOD",
			Mode + "name=Static editMode=Props subMode=PropStatic",
			Mode + "name=Interactive editMode=Props subMode=PropInteractive",
			Mode + "name=Destructible editMode=Props subMode=PropDestructible",
			Mode + "name=Loot editMode=Props subMode=PropLoot",
			Mode + "name=Decals editMode=Props subMode=Decals",
			Mode + "name=Effects editMode=Props subMode=Effects",
			Mode + "name=Bridges editMode=Props subMode=PropBridge",
			Mode + "name=Steps editMode=Props subMode=PropSteps",
			Mode + "name=Spawners editMode=Props subMode=Spawners",
			Mode + "name=Enemies editMode=Markers subMode=Enemies",
			"UIToolbarEnemies+UIContainer type=Enemy cachedTabItem=none cachedPropSample=none cachedEnemySample=none cachedTextureSample=none cachedProp=none tabsList=2 tabsList.type=Enemy tabsList.0.name=EnemyTab0 tabsList.1.name=EnemyTab1 samples=3 samples.propType=Enemy",
			"UIToolbarProps+UIContainer type=Prop cachedTabItem=none cachedPropSample=none cachedEnemySample=none cachedTextureSample=none cachedProp=none tabsList=6 tabsList.type=Prop samples=4 samples.propType=Prop",
			"UIButtonFX name=Rain effectID=Rain effectAmount=:UISlider",
			"UIMusicManager",
			"FileIOPublish+UIContainer difficultyColors=5 diffButtons=4 adventureNameField=:UIInputData playerNameField=:UIInputData adventureDescField=:UIInputData",
			"CameraManager _transform=1 targetTransform=1 playerTargets=2 cameraRotate=2^_transform cameraPitch=2^cameraRotate cameraPosition=2^cameraPitch cameraPivot=2^cameraPosition cameraPivotXdelta=2 actualCamera=2^cameraPivot theCameras=2^actualCamera theCameras.tag=MainCamera cameraPivot.localPosition=0;0;-12 cameraAA=2 cameraV=2 ao=2 inventoryLight=2 maskCameras=2 rotationDelta=50;0;0,50;0;0 positionDelta=2 positionDeltaMenu=2 zoomPositionDelta=2 zoomRotationDelta=2 lastFocusTime=2",
			"DayNightManager",
			"UIEditorStats",
			"UIControllerDisplay id=0",
			"UIPanelPlayerStatsDetails magicOverlays=4",
			"UICharacterPanel",
			"UIItemDisplay widgetInfo=2",
			"UIItemPickupPanel",
			"UIPlayerInfo",
			"UICharacterDamageBorder",
			"UISecondaryAttack",
			"UIHintManager",
			"UIKeyManager _keys=5 keyColorsOff=5",
			"UIDropInMessage",
			"UIPlayerArrow id=0",
			"UIPlayerArrow id=1",
			"UIAlertBox container=:UIContainer buttonCancel=:UIControllerKeys,UIAlertBoxOptions buttonConfirm=:UIControllerKeys,UIAlertBoxOptions buttonConfirm.alertResponseType=OK buttonCancelLabel=:UILabel^buttonCancel buttonOKLabel=:UILabel^buttonConfirm",
			"UICreatorDashboard+UIContainer returnContainer=:UIContainer adventureDetails=:UIAdventureDetails adventureDetails.loadingResults=3 _campaigns=1 _campaigns.adventures=5 firstHelpKey=:UIControllerKeys firstHelpKey.onClick=>UICreatorDashboard.CloseFirstHelp",
			"UIACKError+UIContainer",
			"UIControlPosition",
			"UIToolbarPaint+UIContainer type=Paint cachedTabItem=none cachedPropSample=none cachedEnemySample=none cachedTextureSample=none cachedProp=none tabsList=1 tabsList.type=Paint tabsList.name=PaintTab samples=3 samples.propType=Paint",
			"UIEnemySpawnManager+UIContainer root=-:UIPanel",
			"UITriggerInspector+UIContainer root=-:UIPanel",
			"UIBlockerInspector+UIContainer root=-:UIPanel",
			"UILogicBlockInspector+UIContainer root=-:UIPanel",
			"UILogicSwitchInspector+UIContainer root=-:UIPanel",
			"UIPropControlManager+UIContainer root=-:UIPanel teleporterKeys=:UIControllerKeys teleporterKeys.onClick=>UIPropControlManager.OnSelectTeleporterConnection",
			"UIEnemyControlManager+UIContainer root=-:UIPanel visColor=:UIColorSwatchController visColor.swatches=4 visColor.colors=4",
			"UIContextMenu+UIContainer root=-:UIPanel buttons=6",
			"UINPCInspector+UIContainer root=-:UIPanel",
			"UIEventActionPicker+UIContainer _root=-:UIPanel",
			"UISignPostInspector+UIContainer textInput=:UIInput,UIInputData editKeys=:UIControllerKeys editKeys.onClick=>UISignPostInspector.OnClickedEdit",
			"UIBookInspector+UIContainer root=-:UIPanel",
			"UINotificationInspector+UIContainer",
			"UILogicRandomInspector+UIContainer root=-:UIPanel",
			"UILogicCameraShakeInspector+UIContainer root=-:UIPanel",
			"UILogicAudioClipInspector+UIContainer",
			"UILogicVFXInspector+UIContainer root=-:UIPanel",
			"UIEditorErrorPanel",
			"UIGameOverPanel container=:UIContainer characterStats=4 characterStatsTotal=:UIGameOverCharacterStat ugcInfo=2 table=:UITableCentre closeButtonKey=:UIControllerKeys rateGood=:UIControllerKeys rateBad=:UIControllerKeys rateNeutral=:UIControllerKeys rateReport=:UIControllerKeys rateComment=:UIControllerKeys buttonFavourites=:UIControllerKeys buttonFavouriteAdventure=:UIControllerKeys buttonTags=:UIControllerKeys",
			"UITagManager _containter=:UIContainer tags=3 selectedTags=3",
			"UICommentAdventure container=:UIContainer reportDescField=:UIInputData reportItems=4 downRouteKeys=2",
			"UIReportAdventure container=:UIContainer reportDescField=:UIInputData reportItems=4 reportDefinitions=4",
			"UICheckpoint root=2 rootT=2 healthBars=2 healthAmount=2 healthRoot=2 healthMessage=2",
			"+UIManager" + CampaignMenu,
		} },
		{ "_DragonLair", new[] {
			"DragonController+UnityEngine.Animator roarClips=3",
			"LevelManager marquee=:Renderer indicator=:Rigidbody,Renderer _groundMesh=:MeshFilter,Renderer",
			"UIManager editorStatusPanel=:UITogglePanel",
			"LevelTriggerManager",
			"MarkerManager",
			"NPCManager",
			"PoolManager",
			"CameraManager _transform=1 targetTransform=1 playerTargets=2 cameraRotate=2 cameraPitch=2 cameraPosition=2 cameraPivot=2 cameraPivotXdelta=2 actualCamera=2 theCameras=2 theCameras.tag=MainCamera cameraAA=2 cameraV=2 ao=2 inventoryLight=2 maskCameras=2 rotationDelta=2 positionDelta=2 positionDeltaMenu=2 zoomPositionDelta=2 zoomRotationDelta=2 lastFocusTime=2",
			"DayNightManager",
			"UIControllerDisplay id=0",
			"UIPanelPlayerStatsDetails magicOverlays=4",
			"UICharacterPanel",
			"UIItemDisplay widgetInfo=2",
			"UIItemPickupPanel",
			"UIPlayerInfo",
			"UICharacterDamageBorder",
			"UISecondaryAttack",
			"UIHintManager",
			"UIKeyManager _keys=5 keyColorsOff=5",
			"UIDropInMessage",
			"UIPlayerArrow id=0",
			"UIAlertBox container=:UIContainer buttonCancel=:UIControllerKeys buttonConfirm=:UIControllerKeys buttonCancelLabel=:UILabel^buttonCancel buttonOKLabel=:UILabel^buttonConfirm",
			"UIDragonDisplay",
			"UIDragonGameOver",
			"UIDragonComplete",
		} },
		{ "_EndFrame", new string[0] },
	};

	// The prefabs that the game loads or instantiates by name (Resources.Load, PhotonNetwork.Instantiate): path -> an
	// entry "Script[+Script...] [field=value ...]" as a scene's (tag=T sets the object's tag), art and audio blank.
	public static readonly Dictionary<string, string> prefabs = new Dictionary<string, string>
	{
		{ "SignAdventure", Use + "MenuAdventure" }, { "SignCustomise", Use + "MenuCustomise" }, { "SignCreate", Use + "MenuEditor" }, { "SignOnline", Use + "MenuOnline" },
		{ "SignDragon", "Animation" }, { "SignSparring", "Animation" }, { "SignShrine", "Animation" }, { "DragonTeleporter", Use + "MenuDragon" }, { "LootShrine", Use + "LootShrinePillar" },
		{ "playerHut/CharacterMenu", Use + "MenuSwitchCharacter" }, { "playerHut/BackPack", Use + "InventoryBag" }, { "playerHut/Loadout", Use + "LoadoutBook" },
		{ "AnalyticsPopup", "AnalyticsPopup" },
		{ "Tile", "Tile+BoxCollider tag=Tile layer=Tile center=0;0.5;0" }, { "TileWater", "Tile+BoxCollider tag=Tile layer=Tile center=0;0.5;0 _Type=Water" }, { "TileLava", "Tile+BoxCollider tag=Tile layer=Tile center=0;0.5;0 _Type=Lava" },
		{ "EditorNameDisplay", "UIEditorNameDisplay" }, { "PlayerDisplay", "UIPlayerDisplay" },
		{ "PlayerSpawn", "Prop+MarkerPlayerSpawn isPlayerSpawn=true arrows=2" + Marker }, { "PlayerExit", "Prop+MarkerPlayerExit+InteractiveObject+BoxCollider isTrigger=true objectType=LevelExit" + Marker },
		{ "Crate", "Prop+Breakable+BoxCollider type=CRATES category=Destructible" + Item }, { "DoorRed", "Prop+Door+BoxCollider type=DOOR category=Interactive isTrigger=true requiresKey=1 doorRoots=2 doorColliders=2" + Item },
		{ "SpikeTrap", "Prop+TrapSpinning+BoxCollider type=TRAP category=Interactive isTrigger=true" + Item }, { "ChestGold", "Prop+Chest+BoxCollider type=LOOT category=Chests chestType=Gold" + Item },
		{ "TeleporterInstant", "Prop+Teleporter+BoxCollider type=TELEPORTER category=Interactive isTrigger=true teleportType=Instant" + Item }, { "TeleporterSlow", "Prop+Teleporter+BoxCollider type=TELEPORTER category=Interactive isTrigger=true teleportType=Lerp" + Item },
		{ "Runes", "Prop type=GROUNDDECAL category=Decals" + Item }, { "Fire", "Prop type=EFFECTS category=Effects" + Item }, { "BridgeWood", "Prop type=BRIDGE category=Bridges" + Item }, { "StepsStone", "Prop+Steps type=STEPS category=Steps" + Item },
		{ "EnemySpawner", "Prop+EnemySpawner type=SPAWNER category=Spawner availableEnemies=@Rat,@Rat" + Item },
		{ "Card_Rat", "EnemyMarker enemyType=MELEE enemyName=RAT enemyPrefab=@Rat card=:Renderer card.sharedMaterial.mainTexture=@RatCard" }, { "Rat", Enemy + "enemyName=RAT" },
		{ "Card_Ogre", "EnemyMarker enemyType=MINIBOSS enemyName=OGRE requiredPoints=4000 enemyPrefab=@Ogre card=:Renderer card.sharedMaterial.mainTexture=@OgreCard" }, { "Ogre", Enemy + "enemyName=OGRE" },
		{ "Markers/PlayerExit", "MarkerPlayerExit" }, { "HealingPortal", "Prop+MarkerHealerSpawn+HealingPortal+BoxCollider isTrigger=true ringRenderers=2 arrows=2 arrowsT=2" + Marker },
		{ "NPC_Sign_Post", "NPCMarker+BoxCollider isTrigger=true npcType=-1" }, { "NPC_Male_01", "NPCMarker+BoxCollider isTrigger=true npcPrefabs=@NPCStub animatorControllers=@Talk" }, { "NPCStub", "NPCStub+Animator" },
		{ "Player_Fighter", Hero }, { "Player_Fighter_Female", Hero }, { "Player_FireLord", Hero }, { "Player_FireLord_Female", Hero },
		{ "Player_IceWizard", Hero }, { "Player_IceWizard_Female", Hero }, { "Player_Rogue", Hero }, { "Player_Rogue_Female", Hero },
		{ "SwordSteelShort", "ItemVisual itemType=Sword" + Look }, { "ShieldWoodRound", "ItemVisual itemType=Shield" + Look }, { "SwordFireLord", "ItemVisual itemType=Sword" }, { "Axe", "ItemVisual itemType=Axe" + Look }, { "Club", "ItemVisual itemType=Club" + Look },
		{ "Crossbow", "ItemVisual itemType=Crossbow" + Look }, { "Bow", "ItemVisual itemType=Bow" + Look }, { "Helmet", "ItemVisual itemType=Helmet" + Look }, { "Chest", "ItemVisual itemType=Chest" + Look },
		{ "Shoulders", "ItemVisual itemType=Shoulders" + Look }, { "Boots", "ItemVisual itemType=Boots" + Look }, { "Gloves", "ItemVisual itemType=Gloves" + Look }, { "Hammer", "ItemVisual itemType=Hammer" + Look },
		{ "Spear", "ItemVisual itemType=Spear" + Look }, { "Greatsword", "ItemVisual itemType=Greatsword" + Look }, { "FireStaff", "ItemVisual itemType=FireStaff" + Look }, { "FrostStaff", "ItemVisual itemType=FrostStaff" + Look },
		{ "Daggers", "ItemVisual itemType=Daggers" + Look }, { "ShortSwords", "ItemVisual itemType=ShortSwords" + Look }, { "Hatchet", "ItemVisual itemType=Hatchet" + Look }, { "DragonRing", "ItemVisual itemType=DragonRing" + Look },
		{ "Shuriken", "ItemVisual itemType=Shuriken" + Look }, { "Crystal", "ItemVisual itemType=Crystal" + Look }, { "Wand", "ItemVisual itemType=Wand" + Look }, { "Tome", "ItemVisual itemType=Tome" + Look },
	};

	// The editor's campaign menu (UIManager's campaignManager, shown in the campaign mode; made last): its keys and text fields
	// (each checks its value type on each change), the rows of the campaign list and of a campaign's adventures, the difficulty
	// checkmarks, the adventure picker and its rows.
	const string CampaignMenu = " campaignManager=-:UIContainer,UIPanelLoadCampaignMenu campaignManager.stackLevel=1 campaignManager.campaignButtons=1 campaignManager.campaignAdventureList=5"
		+ " campaignManager.difficultyCheckmarks=4 campaignManager.adventurePicker=-:UIContainer,UIAdventurePicker campaignManager.adventurePicker.stackLevel=2 campaignManager.adventurePicker.rows=3"
		+ " campaignManager.publishButton=:UIControllerKeys campaignManager.publishButton.onClick=>UIPanelLoadCampaignMenu.PublishCampaign campaignManager.publishButtonLabel=:UILabel^publishButton"
		+ " campaignManager.addAdventureButton=:UIControllerKeys campaignManager.addAdventureButton.onClick=>UIPanelLoadCampaignMenu.ShowAdventurePicker"
		+ " campaignManager.rootAddCampaignKey=:UIControllerKeys campaignManager.rootAddCampaignKey.onClick=>UIPanelLoadCampaignMenu.ShowAddNewCampaign"
		+ " campaignManager.firstPlayKey=:UIControllerKeys campaignManager.firstPlayKey.onClick=>UIPanelLoadCampaignMenu.OnClickedContinue"
		+ " campaignManager.rootCapaignNameKey=:UIControllerKeys campaignManager.campaignDetailsNameKey=:UIControllerKeys"
		+ " campaignManager.campaignAddName=:UIInput,UIInputData campaignManager.campaignAddName.uiType=CampaignName campaignManager.campaignAddName.uiInput.onChange=>UIInputData.OnInputChanged"
		+ " campaignManager.campaignDetailsName=:UIInput,UIInputData campaignManager.campaignDetailsName.uiType=CampaignName campaignManager.campaignDetailsName.uiInput.onChange=>UIInputData.OnInputChanged"
		+ " campaignManager.campaignDetailsAuthor=:UIInput,UIInputData campaignManager.campaignDetailsAuthor.uiType=AdventureAuthor campaignManager.campaignDetailsAuthor.uiInput.onChange=>UIInputData.OnInputChanged"
		+ " campaignManager.campaignDetailsDescription=:UIInput,UIInputData campaignManager.campaignDetailsDescription.uiType=CampaignDescription campaignManager.campaignDetailsDescription.uiInput.onChange=>UIInputData.OnInputChanged";

	// An editor mode key: its click switches the editor to the mode and sub-mode it is tagged with.
	const string Mode = "UIControllerKeys+UIControllerEditMode onClick=>LevelManager.SetCurrentEditMode(editMode,subMode) ";

	// A prop of the editor's catalogue: no colour of the palette, the area it blocks on its tile.
	const string Item = " colorLookup=-1 tileBlockArea=:Renderer";

	// A marker the editor places as a hidden prop on a tile.
	const string Marker = " type=HIDDEN category=Hidden" + Item;

	// A hub object: what the hero uses (F) while he stands in its reach.
	const string Use = "Animation+BoxCollider+InteractiveObject isTrigger=true size=3;3;3 checkNoPlayerInMenu=true objectType=";

	// An item's look, one for each item type, good for every rarity (the game picks a look by type and rarity).
	const string Look = " validRarities=Junk,Common,Rare,Extraordinary,Legendary";

	// An enemy's body: the networked enemy, its collider and body.
	const string Enemy = "Rigidbody+CapsuleCollider+PhotonView+EnemyController tag=Enemy ";

	// A hero's body: the networked character, its collider and body, its own parts (hands, splash) blank.
	const string Hero = "Rigidbody+CapsuleCollider+PhotonView+CharController tag=Player isGroundedMask=513 fireSwordActive=false _splash=:WaterSplash";
}
