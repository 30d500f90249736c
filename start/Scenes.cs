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
			"PropManager propColors=8 _cachedStatic=@PlayerSpawn,@PlayerExit,@DoorRed,@HealingPortal,@ChestGold",
			"EnemyManager _cachedMarkers=@Ogre keyPrefabs=@NoKey,@KeyRed",
			"SoundManager menuSfxClips=7 sfxClips=17 sfxSwooshSmall=1 mPain=1 fPain=1 sfxDeathClipsFemale=1 sfxDeathClipsMale=1 fighterSpecialAttackSounds=4 fighterSpecialAttackSoundsFemale=4",
			"MusicManager musicTracks=3 musicThemes=2",
			"ThemeManager themes=1 themes.meshMaterials=3 themes.meshMaterials.blocks=1",
			"HintManager",
			"ItemProgressManager _cachedItems=@SwordSteelShort,@ShieldWoodRound,@SwordFireLord,@Axe,@Club,@Crossbow,@Bow,@Helmet,@Chest,@Shoulders,@Boots,@Gloves,@Hammer,@Spear,@Greatsword,@FireStaff,@FrostStaff,@Daggers,@ShortSwords,@Hatchet,@DragonRing,@Shuriken,@Crystal,@Wand,@Tome itemRarityColors=5 itemRarityTextColors=5 difficultyCurve=0:1,50:1 strengthCurve=0:0,50:100 defenseCurve=0:0,50:100 luckCurve=0:0,50:100 enduranceCurve=0:0,50:100 damageCurve=0:2,50:100 requirementCurve=0:1,50:100 enemyHealthCurveLow=0:5,50:500 enemyHealthCurveMedium=0:10,50:1000 enemyHealthCurveHigh=0:20,50:2000 enemyDamageCurveLow=0:2,50:100 enemyDamageCurveMedium=0:4,50:200 enemyDamageCurveHigh=0:6,50:300 shrineGoldThresholds=0:1000,50:1000 rewardStages=1 rewardStages.stage=Bronze rewardStages.gifts=StatPoint,HealthIncrease,ThreeDragonTickets rewardStages.chances=100,100,100 unlockSequences=5 unlockSequences.upgrades=1 unlockSequences.1.targetClass=Fighter unlockSequences.1.upgrades.0.unlockedAbility=ShieldPush unlockSequences.1.upgrades.0.abilityPrefab=@ShieldPush unlockSequences.2.targetClass=FireLord unlockSequences.3.targetClass=IceWizard unlockSequences.4.targetClass=Rogue",
			"AdventureManager+AdventureTools",
			"CoroutineHandler",
			"CampaignManager",
			"CustomisationManager",
			"AnalyticsManager",
			"MeshBuilder",
			"FeatherPath",
		} },
		{ "__Setup03", new string[0] },
		{ "_Menu", new[] {
			"MenuManager startSoundsFighter=2 startSoundsRogue=2 tilePrefab=@Tile playerHut=@/Door,CharacterMenu,BackPack,Loadout signAdventure=@SignAdventure signCustomise=@SignCustomise signCreate=@SignCreate signOnline=@SignOnline signDragon=@SignDragon signSparring=@SignSparring signShrine=@SignShrine dragonTelerporter=@DragonTeleporter lootShrine=@LootShrine",
			"MapManager",
			"CameraManager _transform=1 targetTransform=1 playerTargets=1 cameraRotate=1 cameraPitch=1 cameraPosition=1 cameraPivot=1 cameraPivotXdelta=1 actualCamera=1 theCameras=1 theCameras.tag=MainCamera cameraAA=1 cameraV=1 ao=1 inventoryLight=1 maskCameras=1 rotationDelta=1 positionDelta=1 positionDeltaMenu=1 lastFocusTime=1",
			"DayNightManager",
			"CharacterClassSelect thumbnailCamera=:Camera colorClassFighter=2 colorClassFiremage=2 colorClassIceWizzard=2 colorClassRogue=2 charButtons=4 classStats=4 keys=4 profilePics=4 genderSelectedCheckmarks=2 nameInput=:UIInputData nameInput.uiType=CharacterName _container=:UIContainer",
			"UIControllerDisplay id=0",
			"UIAdvancedSearch searchOrder=6",
			"UISettingsDisplay",
			"UICharacterPanelMenu id=0",
			"UICharacterPanelMenu id=1",
			"UIHintManager",
			"UIEditorErrorPanel",
			"UIItemDisplay widgetInfo=2 helpInfo=2",
			"UIItemPickupPanel",
			"UIAlertBox container=:UIContainer buttonCancel=:UIControllerKeys buttonConfirm=:UIControllerKeys buttonCancelLabel=:UILabel^buttonCancel buttonOKLabel=:UILabel^buttonConfirm",
			"UILootShrine inventoryContainer=:UIContainer stashContainer=:UIContainer giftContainer=:UIContainer inventoryIcons=20 stashIcons=28 giftIcons=3 inventoryLines=2 inventoryCards=2 rewardInfoLabels=4 attributeLabel=4 optionButtonRoots=3 optionLabels=2 cycleCharacterButtons=4 inventoryCards.roots=2 rewardStageText=NONE,BRONZE,SILVER,GOLD,PLATINUM noBagRewardStageText=NONE,BRONZE,SILVER,GOLD,PLATINUM",
			"UILoadout _slots=4 _slots.1.slotID=1 _slots.2.slotID=2 _slots.3.slotID=3 _attacks=4",
		} },
		{ "_Adventure", new[] {
			"LevelManager marquee=:Renderer indicator=:Rigidbody,Renderer _groundMesh=:MeshFilter,Renderer tilePrefab=@Tile tileLavaPrefab=@Tile",
			"UIManager editorStatusPanel=:UITogglePanel playerDisplayPrefab=@UIPlayerDisplay enemyDisplayPrefab=@EnemyDisplay",
			"LevelTriggerManager",
			"MarkerManager",
			"NPCManager",
			"PoolManager numberPrefab=@Multiplier bloodTypes=@Blood",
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
			"UISecondaryAttack _attackItems=4 _attackItems.infoIcons=2",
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
			"UILevelupInfo",
		} },
		{ "_DragonLair", new[] {
			"DragonController+UnityEngine.Animator+UnityEngine.SphereCollider roarClips=3 target=none isTrigger=true radius=4",
			"LevelManager marquee=:Renderer indicator=:Rigidbody,Renderer _groundMesh=:MeshFilter,Renderer tilePrefab=@Tile",
			"UIManager editorStatusPanel=:UITogglePanel playerDisplayPrefab=@UIPlayerDisplay",
			"LevelTriggerManager",
			"MarkerManager",
			"NPCManager",
			"PoolManager numberPrefab=@Multiplier bloodTypes=@Blood",
			"CameraManager _transform=1 targetTransform=1 playerTargets=2 cameraRotate=2 cameraPitch=2 cameraPosition=2 cameraPivot=2 cameraPivotXdelta=2 actualCamera=2 theCameras=2 theCameras.tag=MainCamera cameraAA=2 cameraV=2 ao=2 inventoryLight=2 maskCameras=2 rotationDelta=2 positionDelta=2 positionDeltaMenu=2 zoomPositionDelta=2 zoomRotationDelta=2 lastFocusTime=2",
			"DayNightManager",
			"UIControllerDisplay id=0",
			"UIPanelPlayerStatsDetails magicOverlays=4",
			"UICharacterPanel",
			"UIItemDisplay widgetInfo=2",
			"UIItemPickupPanel",
			"UIPlayerInfo",
			"UICharacterDamageBorder",
			"UISecondaryAttack _attackItems=4 _attackItems.infoIcons=2",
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
	// entry "Script[+Script...] [field=value ...]" as a scene's (tag=T, layer=N set the object's), art and audio blank.
	public static readonly Dictionary<string, string> prefabs = new Dictionary<string, string>
	{
		{ "SignAdventure", Use + "MenuAdventure" }, { "SignCustomise", Use + "MenuCustomise" }, { "SignCreate", Use + "MenuEditor" }, { "SignOnline", Use + "MenuOnline" },
		{ "SignDragon", "Animation" }, { "SignSparring", "Animation" }, { "SignShrine", "Animation" }, { "DragonTeleporter", Use + "MenuDragon" }, { "LootShrine", Use + "LootShrinePillar" },
		{ "playerHut/CharacterMenu", Use + "MenuSwitchCharacter" }, { "playerHut/BackPack", Use + "InventoryBag" }, { "playerHut/Loadout", Use + "LoadoutBook" },
		{ "Player_Fighter", Hero }, { "Player_Fighter_Female", Hero }, { "Player_FireLord", Hero }, { "Player_FireLord_Female", Hero },
		{ "Player_IceWizard", Hero }, { "Player_IceWizard_Female", Hero }, { "Player_Rogue", Hero }, { "Player_Rogue_Female", Hero },
		{ "SwordSteelShort", "ItemVisual itemType=Sword colliderBoundsSize=0.2;0.2;1 colliderBoundsCenter=0;0;0.5" + Look }, { "ShieldWoodRound", "ItemVisual itemType=Shield" + Look }, { "SwordFireLord", "ItemVisual itemType=Sword" }, { "Axe", "ItemVisual itemType=Axe" + Look }, { "Club", "ItemVisual itemType=Club" + Look },
		{ "Crossbow", "ItemVisual itemType=Crossbow" + Look }, { "Bow", "ItemVisual itemType=Bow" + Look }, { "Helmet", "ItemVisual itemType=Helmet" + Look }, { "Chest", "ItemVisual itemType=Chest" + Look },
		{ "Shoulders", "ItemVisual itemType=Shoulders" + Look }, { "Boots", "ItemVisual itemType=Boots" + Look }, { "Gloves", "ItemVisual itemType=Gloves" + Look }, { "Hammer", "ItemVisual itemType=Hammer" + Look },
		{ "Spear", "ItemVisual itemType=Spear" + Look }, { "Greatsword", "ItemVisual itemType=Greatsword" + Look }, { "FireStaff", "ItemVisual itemType=FireStaff" + Look }, { "FrostStaff", "ItemVisual itemType=FrostStaff" + Look },
		{ "Daggers", "ItemVisual itemType=Daggers" + Look }, { "ShortSwords", "ItemVisual itemType=ShortSwords" + Look }, { "Hatchet", "ItemVisual itemType=Hatchet" + Look }, { "DragonRing", "ItemVisual itemType=DragonRing" + Look },
		{ "Shuriken", "ItemVisual itemType=Shuriken" + Look }, { "Crystal", "ItemVisual itemType=Crystal" + Look }, { "Wand", "ItemVisual itemType=Wand" + Look }, { "Tome", "ItemVisual itemType=Tome" + Look },
		{ "Tile", "Tile+BoxCollider tag=Tile layer=9" },
		{ "PlayerSpawn", "Prop+MarkerPlayerSpawn type=HIDDEN category=Hidden isPlayerSpawn=true arrows=2" }, { "PlayerExit", "Prop+MarkerPlayerExit+InteractiveObject+BoxCollider type=HIDDEN category=Hidden objectType=LevelExit isTrigger=true size=3;3;3" },
		{ "DoorRed", "Prop+Door+BoxCollider type=DOOR category=Interactive isTrigger=true doorRoots=2 doorColliders=2" }, { "HealingPortal", "Prop+MarkerHealerSpawn+HealingPortal+BoxCollider type=HIDDEN category=Hidden isTrigger=true ringRenderers=2 arrows=2 arrowsT=2" },
		{ "ChestGold", "Prop+Chest+InteractiveObject+BoxCollider type=LOOT category=Chests chestType=Gold numberOfItems=2 objectType=Chest isTrigger=true size=3;3;3" },
		{ "Ogre", "EnemyMarker enemyType=MINIBOSS enemyPrefab=@OgreBody card=:Renderer" }, { "OgreBody", "Rigidbody+CapsuleCollider+PhotonView+EnemyController tag=Enemy enemyName=OGRE xpMultiplier=14 awakeCollider=:SphereCollider awakeCollider.isTrigger=true awakeCollider.radius=3 _animator=:Animator,EnemyEventForwarder" },
		{ "EnemyDisplay", "UIEnemyDisplay moveRoot=2 healthSlider=2 label=2 gameNames=2 panel=2 enemyDiffLevelUp=2 enemyDiffLevelDown=2" },
		{ "ShieldPush", "CA_ShieldPush abilityType=ShieldPush manaCost=25 shieldPushEffect=@HeatWaveEffect" },
		{ "Mannequins/Mannequin_Fighter_FEMALE", "CharMannequin" },
		{ "NoKey", "Transform" }, { "KeyRed", "BoxCollider+InteractiveObject isTrigger=true size=2;2;2 objectType=Key_Red" },
	};

	// The animation clips' events that the game's code waits for (the motion itself is art): state -> "time Function [argument],...".
	public static readonly Dictionary<string, string> clips = new Dictionary<string, string>
	{
		{ "Special Attacks.SpecialForcePush", "0.3 TriggerForcePush,0.8 CompletedForcePush" },
		{ "Attack1", Swing("Attack1") }, { "Attack2", Swing("Attack2") }, { "Attack3", Swing("Attack3") },
	};

	// A light attack of the chain: the blade's hit box is on while it swings, then the hero may attack again.
	static string Swing(string a) { return "0 OnAttackStart " + a + ",0.1 ToggleWeaponTrail 1,0.3 ToggleWeaponTrail 0,0.35 OnAttackEnd " + a + ",0.4 EnableAttack"; }

	// A hub object: what the hero uses (F) while he stands in its reach.
	const string Use = "Animation+BoxCollider+InteractiveObject isTrigger=true size=3;3;3 checkNoPlayerInMenu=true objectType=";

	// An item's look, one for each item type, good for every rarity (the game picks a look by type and rarity).
	const string Look = " validRarities=Junk,Common,Rare,Extraordinary,Legendary";

	// A hero's body: the networked character, its collider and body, its own parts (hands, splash) blank.
	const string Hero = "Rigidbody+CapsuleCollider+PhotonView+CharController tag=Player fireSwordActive=false _splash=:WaterSplash _animator=:Animator,CharacterEventForwarder isGroundedMask=513 clickMovementLayerMask=512 defaultCombatAnimationSet.attackStage1=Attack1 defaultCombatAnimationSet.attackStage2=Attack2 defaultCombatAnimationSet.attackStage3=Attack3";
}
