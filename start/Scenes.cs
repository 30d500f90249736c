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
			"GM/UIOnlineServerListV3 container=:UIContainer find_Back_Key=:UIControllerKeys listFilter=3 listFilterKeys=3 localConnectButton=:UIControllerKeys ipAddress=:UIInput,UIInputData ipAddress.uiType=IPAddress ipAddress.uiInput.onChange=UIInputData.OnInputChanged",
			"UIOnlineServerListV3/UIOnlineServerButton+UIControllerKeys",
			"GM/GamepadManager",
			"GM/UIInputErrorMessage",
			"GM/UIControllerInfo",
			"LoadingIcon isMaster=true",
			"NM+PhotonView",
			"IC",
			"PropManager",
			"EnemyManager",
			"SoundManager menuSfxClips=7 sfxClips=17",
			"MusicManager musicTracks=3",
			"ThemeManager themes=1 themes.meshMaterials=3 themes.meshMaterials.blocks=1",
			"HintManager",
			"ItemProgressManager _cachedItems=@SwordSteelShort,@ShieldWoodRound,@SwordFireLord,@Axe,@Club,@Crossbow,@Bow,@Helmet,@Chest,@Shoulders,@Boots,@Gloves,@Hammer,@Spear,@Greatsword,@FireStaff,@FrostStaff,@Daggers,@ShortSwords,@Hatchet,@DragonRing,@Shuriken,@Crystal,@Wand,@Tome unlockSequences=5 unlockSequences.upgrades=1 unlockSequences.1.targetClass=Fighter unlockSequences.1.upgrades.0.unlockedAbility=ShieldPush unlockSequences.2.targetClass=FireLord unlockSequences.3.targetClass=IceWizard unlockSequences.4.targetClass=Rogue",
			"AdventureManager+AdventureTools",
			"CoroutineHandler",
			"CampaignManager",
			"CustomisationManager defaultShaders=3 items=5 items.forclass=Fighter items.forgender=FEMALE items.isDefault=true items.0.id=e8198dda8727be30-2d380e5c9c0c03cf items.0.type=BodySkin items.0.canAdjustTone=true items.1.id=6d02103980e4cf1d-ca330242d7992776 items.1.type=Head items.2.id=8cf5f82c862542c3-4e01e6cb97790b66 items.2.type=Hair items.3.id=fighter-female-head-2 items.3.type=Head items.4.id=fighter-female-hair-2 items.4.type=Hair",
			"AnalyticsManager",
			"MeshBuilder",
			"FeatherPath",
		} },
		{ "__Setup03", new string[0] },
		{ "_Menu", new[] {
			"MenuManager startSoundsFighter=2 startSoundsRogue=2 tilePrefab=@Tile playerHut=@/Door,CharacterMenu,BackPack,Loadout signAdventure=@SignAdventure signCustomise=@SignCustomise signCreate=@SignCreate signOnline=@SignOnline signDragon=@SignDragon signSparring=@SignSparring signShrine=@SignShrine dragonTelerporter=@DragonTeleporter lootShrine=@LootShrine",
			"MapManager prefabLand=@MapLand prefabWater=@MapWater prefabEmpty=@MapEmpty",
			"CameraManager _transform=1 targetTransform=1 playerTargets=1 cameraRotate=1 cameraPitch=1 cameraPosition=1 cameraPivot=1 cameraPivotXdelta=1 actualCamera=1 theCameras=1 theCameras.tag=MainCamera cameraAA=1 cameraV=1 ao=1 inventoryLight=1 maskCameras=1 rotationDelta=1 positionDelta=1 positionDeltaMenu=1 lastFocusTime=1",
			"DayNightManager",
			"CharacterClassSelect charButtons=4 classStats=4 keys=4 profilePics=4 genderSelectedCheckmarks=2 nameInput=:UIInputData nameInput.uiType=CharacterName _container=:UIContainer characterWidgets=6 characterWidgets.key=:UIControllerKeys^ characterWidgets.1.id=1 characterWidgets.2.id=2 characterWidgets.3.id=3 characterWidgets.4.id=4 characterWidgets.5.id=5 colorEmpty=3 colorClassFighter=3 colorClassFiremage=3 colorClassIceWizzard=3 colorClassRogue=3 thumbnailCamera=:Camera",
			"UIControllerDisplay id=0",
			"UIAdvancedSearch searchOrder=6 searchOrder.group=1 searchOrder.onChange=UIAdvancedSearch.OnToggle_Setorder",
			"UISettingsDisplay_Desktop roots=6 keys=6 mouseInputGuides=2",
			"UICharacterPanelMenu id=0",
			"UICharacterPanelMenu id=1",
			"UIHintManager",
			"UIItemPickupPanel",
			"UICheckpoint root=2 rootT=2 healthBars=2 healthAmount=2 healthRoot=2 healthMessage=2",
			"UIItemDisplay widgetInfo=2 helpInfo=2 dragonMessageTop=2",
			"UILootShrine root=-:UIPanel",
			"UICustomiseCharacter mods=3 paletteMods=2 charSelectionButtons=2 charSelectionIcons=2 triggerButtons=3 workshopButons=2 nameChangeInput=:UIInputData nameChangeInput.uiType=CharacterName root=-:UIPanel colorRoot=:UIWidget^root colorPicker=:UIColorPicker^colorRoot colorPicker.sliderR=:UISlider^ colorPicker.sliderR.onChange=UIColorPicker.OnAdjustedR colorPicker.onColorChange=UICustomiseCharacter.OnChangedColor",
			"UIAlertBox container=:UIContainer buttonCancel=:UIControllerKeys buttonConfirm=:UIControllerKeys buttonCancelLabel=:UILabel^buttonCancel buttonOKLabel=:UILabel^buttonConfirm",
			"UIWorkshopManager itemsList=1 wsAddName=:UIInput,UIInputData wsAddName.uiType=WorkshopItemName wsAddName.uiInput.onChange=UIInputData.OnInputChanged",
			"UIAddCustomItem root=-:UIPanel workshopRoot=:UIWidget^root container=:UIContainer^root fileImportPanel=:UIFileImportPanel^container fileImportPanel.fileItems=1 fileImportPanel.fileItems.key=:UIControllerKeys^ theCollider=:BoxCollider meshTransform=3 meshFilter=3 meshRenderer=3 classBodyMeshesMale=4 classBodyMeshesFemale=4 itemType=3 itemTypeCheckmarks=3 itemClass=4 itemClassCheckmarks=4 itemGender=2 itemGenderCheckmarks=2 itemShader=3 itemShaderCheckmarks=3 rgbKeys=2 meshKeys=2 alphaKeys=2 adjustmentKeys=2 rotateTransforms=2 itemName=:UIInput,UIInputData itemName.uiType=WorkshopItemName itemName.uiInput.onChange=UIInputData.OnInputChanged itemDesciption=:UIInput,UIInputData itemDesciption.uiType=WorkshopDescription itemDesciption.uiInput.onChange=UIInputData.OnInputChanged itemColorPicker=:UIColorPicker submitButton=:UIControllerKeys submitButton.onClick=UIAddCustomItem.PublishItem",
			"UIProgressIndicator",
			"UIDropInMessage",
			"UIGalleryAdventure root=-:UIPanel searchResultInfo=:UILabel^root mainResultInfo=:UILabel^root stubs=3 stubs.aName=:UILabel^ stubs.aCreator=:UILabel^ stubs.aDiff=:UILabel^ stubs.rankNumber=:UILabel^ stubs.tabHeading=:UILabel^ stubs.stats=3 switchCheckMarks=2 paginationButtonBlockers=2 diffColours=4 searchTerm=:UIInput,UIInputData searchTerm.uiType=SearchTerm searchTerm.uiInput.onChange=UIInputData.OnInputChanged localButton=:UIControllerKeys localButton.onClick=UIGalleryAdventure.OnClicked_Local",
			"UIDifficultySettings _root=-:UIPanel totalLabel=:UILabel^_root options=3 options.0.difficultyType=LivesOnStart options.1.difficultyType=CheckPointLives options.2.difficultyType=CheckpointHealing options.nameLabel=-:UILabel^ options.descriptionLabel=-:UILabel^ options.cycleLabel=-:UILabel^ options.percentageLabel=-:UILabel^",
			"UIMapInfo panels=3 input=2 inputGallery=2 playAdventureLabels=2 galleryUI=2 tagGO=3 tags=3 ugcBadge=3 rating=3 icons=2",
		} },
		{ "_Adventure", new[] {
			"LevelManager marquee=:Renderer indicator=:Rigidbody,Renderer _groundMesh=:MeshFilter,Renderer",
			"UIManager editorStatusPanel=:UITogglePanel",
			"LevelTriggerManager",
			"MarkerManager",
			"NPCManager",
			"PoolManager",
			"FileIOManager",
			"FileIOPublish+UIContainer difficultyColors=5 diffButtons=4 adventureNameField=:UIInputData playerNameField=:UIInputData adventureDescField=:UIInputData",
			"CameraManager _transform=1 targetTransform=1 playerTargets=2 cameraRotate=2 cameraPitch=2 cameraPosition=2 cameraPivot=2 cameraPivotXdelta=2 actualCamera=2 theCameras=2 theCameras.tag=MainCamera cameraAA=2 cameraV=2 ao=2 inventoryLight=2 maskCameras=2 rotationDelta=2 positionDelta=2 positionDeltaMenu=2 zoomPositionDelta=2 zoomRotationDelta=2 lastFocusTime=2",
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
			"UIAlertBox container=:UIContainer buttonCancel=:UIControllerKeys buttonConfirm=:UIControllerKeys buttonCancelLabel=:UILabel^buttonCancel buttonOKLabel=:UILabel^buttonConfirm",
			"UIGameOverPanel container=:UIContainer characterStats=4 characterStatsTotal=:UIGameOverCharacterStat ugcInfo=2 table=:UITableCentre closeButtonKey=:UIControllerKeys rateGood=:UIControllerKeys rateBad=:UIControllerKeys rateNeutral=:UIControllerKeys rateReport=:UIControllerKeys rateComment=:UIControllerKeys buttonFavourites=:UIControllerKeys buttonFavouriteAdventure=:UIControllerKeys buttonTags=:UIControllerKeys",
			"UITagManager _containter=:UIContainer tags=3 selectedTags=3",
			"UICommentAdventure container=:UIContainer reportDescField=:UIInputData reportItems=4 downRouteKeys=2",
			"UIReportAdventure container=:UIContainer reportDescField=:UIInputData reportItems=4 reportDefinitions=4",
			"UICheckpoint root=2 rootT=2 healthBars=2 healthAmount=2 healthRoot=2 healthMessage=2",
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
		{ "Tile", "BoxCollider+Tile tag=Tile center=0;0.5;0" },
		{ "SignAdventure", Use + "MenuAdventure" }, { "SignCustomise", Use + "MenuCustomise" }, { "SignCreate", Use + "MenuEditor" }, { "SignOnline", Use + "MenuOnline" },
		{ "SignDragon", "Animation" }, { "SignSparring", "Animation" }, { "SignShrine", "Animation" }, { "DragonTeleporter", Use + "MenuDragon" }, { "LootShrine", Use + "LootShrinePillar" },
		{ "MapLand", MapTile }, { "MapWater", MapTile }, { "MapEmpty", MapTile + " isEmpty=true" },
		{ "playerHut/CharacterMenu", Use + "MenuSwitchCharacter" }, { "playerHut/BackPack", Use + "InventoryBag" }, { "playerHut/Loadout", Use + "LoadoutBook" },
		{ "Player_Fighter", Hero }, { "Player_Fighter_Female", Hero }, { "Player_FireLord", Hero }, { "Player_FireLord_Female", Hero },
		{ "Player_IceWizard", Hero }, { "Player_IceWizard_Female", Hero }, { "Player_Rogue", Hero }, { "Player_Rogue_Female", Hero },
		{ "Mannequins/Mannequin_Fighter_MALE", "CharMannequin" }, { "Mannequins/Mannequin_Fighter_FEMALE", "CharMannequin" }, { "Mannequins/Mannequin_FireLord_MALE", "CharMannequin" }, { "Mannequins/Mannequin_FireLord_FEMALE", "CharMannequin" },
		{ "Mannequins/Mannequin_IceWizard_MALE", "CharMannequin" }, { "Mannequins/Mannequin_IceWizard_FEMALE", "CharMannequin" }, { "Mannequins/Mannequin_Rogue_MALE", "CharMannequin" }, { "Mannequins/Mannequin_Rogue_FEMALE", "CharMannequin" },
		{ "SwordSteelShort", "ItemVisual itemType=Sword" + Look }, { "ShieldWoodRound", "ItemVisual itemType=Shield" + Look }, { "SwordFireLord", "ItemVisual itemType=Sword" }, { "Axe", "ItemVisual itemType=Axe" + Look }, { "Club", "ItemVisual itemType=Club" + Look },
		{ "Crossbow", "ItemVisual itemType=Crossbow" + Look }, { "Bow", "ItemVisual itemType=Bow" + Look }, { "Helmet", "ItemVisual itemType=Helmet" + Look }, { "Chest", "ItemVisual itemType=Chest" + Look },
		{ "Shoulders", "ItemVisual itemType=Shoulders" + Look }, { "Boots", "ItemVisual itemType=Boots" + Look }, { "Gloves", "ItemVisual itemType=Gloves" + Look }, { "Hammer", "ItemVisual itemType=Hammer" + Look },
		{ "Spear", "ItemVisual itemType=Spear" + Look }, { "Greatsword", "ItemVisual itemType=Greatsword" + Look }, { "FireStaff", "ItemVisual itemType=FireStaff" + Look }, { "FrostStaff", "ItemVisual itemType=FrostStaff" + Look },
		{ "Daggers", "ItemVisual itemType=Daggers" + Look }, { "ShortSwords", "ItemVisual itemType=ShortSwords" + Look }, { "Hatchet", "ItemVisual itemType=Hatchet" + Look }, { "DragonRing", "ItemVisual itemType=DragonRing" + Look },
		{ "Shuriken", "ItemVisual itemType=Shuriken" + Look }, { "Crystal", "ItemVisual itemType=Crystal" + Look }, { "Wand", "ItemVisual itemType=Wand" + Look }, { "Tome", "ItemVisual itemType=Tome" + Look },
	};

	// A hub object: what the hero uses (F) while he stands in its reach.
	const string Use = "Animation+BoxCollider+InteractiveObject isTrigger=true size=3;3;3 checkNoPlayerInMenu=true objectType=";

	// An item's look, one for each item type, good for every rarity (the game picks a look by type and rarity).
	const string Look = " validRarities=Junk,Common,Rare,Extraordinary,Legendary";

	// A world map tile: what a click on the map meets (its collider), its map cube drawn by a renderer.
	const string MapTile = "BoxCollider+MapMarker size=9;1;9 mapCube=:Renderer";

	// A hero's body: the networked character, its collider and body, its own parts (hands, splash) blank.
	const string Hero = "Rigidbody+CapsuleCollider+PhotonView+CharController tag=Player fireSwordActive=false _splash=:WaterSplash isGroundedMask=-1";
}
