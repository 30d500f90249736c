// The start's scene table and prefabs: the host's part of each scene, in the plainest form (see README, "Start").
using System.Collections.Generic;
using System.Linq;

public static partial class Program
{
	// The play screen's panels, which the adventure and the dragon's lair both hold.
	static readonly string[] Hud = {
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
	};

	// A scene is only a table: scene name -> the game's scripts on its root objects, one entry a line.
	public static readonly Dictionary<string, string[]> scenes = new Dictionary<string, string[]>
	{
		{ "__Boot", new[] {
			"SteamManager",
			"UserManager",
			"GM controllerSwitcher=-:UIControllerSwitch",
			"GM/UIOnlineServerListV3+UIContainer find_Back_Key=:UIControllerKeys listFilter=3 listFilterKeys=3 localConnectButton=:UIControllerKeys ipAddress=:UIInput,UIInputData ipAddress.uiType=IPAddress ipAddress.uiInput.onChange=>UIInputData.OnInputChanged",
			"UIOnlineServerListV3/UIOnlineServerButton+UIControllerKeys",
			"GM/GamepadManager",
			"GM/UIInputErrorMessage",
			"GM/UIControllerInfo",
			"GM/UICampaignLoader root=-:UIPanel container=:UIContainer^root campaignName=:UILabel^root campaignCreator=:UILabel^root campaignDescription=:UILabel^root adventureRows=3 adventureNames=3 adventureKeys=3 playButton=:UIControllerKeys^root closeButton=:UIControllerKeys^root downloadingMessage=:UILabel^root",
			"LoadingIcon isMaster=true",
			"NM+PhotonView",
			"IC",
			"PropManager propColors=8 _cachedStatic=@PlayerSpawn,@PlayerExit,@HealingPortal,@Crate,@DoorRed,@SpikeTrap,@TeleporterInstant,@TeleporterSlow,@ChestGold,@Runes,@Fire,@BridgeWood,@StepsStone,@EnemySpawner,@Gate01",
			"EnemyManager _cachedMarkers=@Card_Rat,@Ogre keyPrefabs=@NoKey,@KeyRed",
			"SoundManager menuSfxClips=7 sfxClips=17 logicClips=2 sfxSwooshSmall=1 mPain=1 fPain=1 sfxDeathClipsFemale=1 sfxDeathClipsMale=1 fighterSpecialAttackSounds=4 fighterSpecialAttackSoundsFemale=4",
			"MusicManager musicTracks=3 musicThemes=2",
			"ThemeManager themes=1 themes.meshMaterials=3 themes.meshMaterials.blocks=1 themes.meshMaterials.0.def=true themes.meshMaterials.material=@Paint",
			"HintManager",
			"ItemProgressManager itemRarityDisabledColors=5 itemRarityGlowColors=5 _cachedItems=@SwordSteelShort,@ShieldWoodRound,@SwordFireLord,@Axe,@Club,@Crossbow,@Bow,@Helmet,@Chest,@Shoulders,@Boots,@Gloves,@Hammer,@Spear,@Greatsword,@FireStaff,@FrostStaff,@Daggers,@ShortSwords,@Hatchet,@DragonRing,@Shuriken,@Crystal,@Wand,@Tome itemRarityColors=5 itemRarityTextColors=5 difficultyCurve=0:1,50:1 strengthCurve=0:0,50:100 defenseCurve=0:0,50:100 luckCurve=0:0,50:100 enduranceCurve=0:0,50:100 damageCurve=0:2,50:100 requirementCurve=0:1,50:100 enemyHealthCurveLow=0:5,50:500 enemyHealthCurveMedium=0:10,50:1000 enemyHealthCurveHigh=0:20,50:2000 enemyDamageCurveLow=0:2,50:100 enemyDamageCurveMedium=0:4,50:200 enemyDamageCurveHigh=0:6,50:300 shrineGoldThresholds=0:1000,50:1000 rewardStages=1 rewardStages.stage=Bronze rewardStages.gifts=StatPoint,HealthIncrease,ThreeDragonTickets rewardStages.chances=100,100,100 unlockSequences=5 unlockSequences.upgrades=1 unlockSequences.1.targetClass=Fighter unlockSequences.1.upgrades.0.unlockedAbility=ShieldPush unlockSequences.1.upgrades.0.abilityPrefab=@ShieldPush unlockSequences.2.targetClass=FireLord unlockSequences.3.targetClass=IceWizard unlockSequences.4.targetClass=Rogue",
			"AdventureManager+AdventureTools",
			"CoroutineHandler",
			"CampaignManager",
			"CustomisationManager defaultShaders=3 items=5 items.forclass=Fighter items.forgender=FEMALE items.isDefault=true items.0.id=e8198dda8727be30-2d380e5c9c0c03cf items.0.type=BodySkin items.0.canAdjustTone=true items.1.id=6d02103980e4cf1d-ca330242d7992776 items.1.type=Head items.2.id=8cf5f82c862542c3-4e01e6cb97790b66 items.2.type=Hair items.3.id=fighter-female-head-2 items.3.type=Head items.4.id=fighter-female-hair-2 items.4.type=Hair",
			"AnalyticsManager popupPrefab=@AnalyticsPopup analyticsPathMaterials=@Path0,@Path1,@Path2,@Path3",
			"MeshBuilder",
			"FeatherPath",
		} },
		{ "__Setup03", new string[0] },
		{ "_Menu", new[] {
			"MenuManager startSoundsFighter=2 startSoundsRogue=2 tilePrefab=@Tile playerHut=@/Door,-CharacterMenu,-BackPack,-Loadout signAdventure=@SignAdventure signCustomise=@SignCustomise signCreate=@SignCreate signOnline=@SignOnline signDragon=@SignDragon signSparring=@SignSparring signShrine=@SignShrine dragonTelerporter=@DragonTeleporter lootShrine=@LootShrine",
			"MapManager prefabLand=@MapLand prefabWater=@MapWater prefabEmpty=@MapEmpty",
			"CameraManager _transform=1 targetTransform=1 playerTargets=1 cameraRotate=1 cameraPitch=1 cameraPosition=1 cameraPivot=1 cameraPivotXdelta=1 actualCamera=1 theCameras=1 theCameras.tag=MainCamera cameraAA=1 cameraV=1 ao=1 inventoryLight=1 maskCameras=1 rotationDelta=1 positionDelta=1 positionDeltaMenu=1 lastFocusTime=1 cameraPrefab=@CameraConnector",
			"DayNightManager",
			"CharacterClassSelect charButtons=4 classStats=4 keys=4 profilePics=4 genderSelectedCheckmarks=2 nameInput=:UIInputData nameInput.uiType=CharacterName _container=:UIContainer characterWidgets=6 characterWidgets.key=:UIControllerKeys^ characterWidgets.1.id=1 characterWidgets.2.id=2 characterWidgets.3.id=3 characterWidgets.4.id=4 characterWidgets.5.id=5 colorEmpty=3 colorClassFighter=3 colorClassFiremage=3 colorClassIceWizzard=3 colorClassRogue=3 thumbnailCamera=:Camera",
			"UIControllerDisplay id=0",
			"UIControllerDisplay id=1",
			"UIAdvancedSearch searchOrder=6 searchOrder.group=1 searchOrder.onChange=>UIAdvancedSearch.OnToggle_Setorder",
			"UISettingsDisplay_Desktop+UIContainer root=-:UIPanel roots=6 keys=6 mouseInputGuides=2 resetUIContainer=-:UIContainer,UIResetData controllerLabel=:UILabel^root musicLabel=:UILabel^root sfxLabel=:UILabel^root bloodLabel=:UILabel^root enemyHUDlabel=:UILabel^root cameraSnapLabel=:UILabel^root confirmDonationLabel=:UILabel^root vibrateLabel=:UILabel^root camRotationLockLabel=:UILabel^root camShakeLabel=:UILabel^root potionAutoPickupLabel=:UILabel^root invertPitchLabel=:UILabel^root autopitchLabel=:UILabel^root moveLabel=:UILabel^root rotateLabel=:UILabel^root zoomLabel=:UILabel^root gammaLabel=:UILabel^root uiScaleLabel=:UILabel^root resLabel=:UILabel^root fullscreenLabel=:UILabel^root qualityLabel=:UILabel^root qualityDescription=:UILabel^root showKBBindingLabel=:UILabel^root mouseInputType=:UILabel^root mouseLockOn=:UILabel^root customCursorLabel=:UILabel^root lockCursorLabel=:UILabel^root useAALabel=:UILabel^root useVsyncLabel=:UILabel^root invertScrollLabel=:UILabel^root",
			"UIKeybindingManager root=-:UIPanel",
			"UILootShrine root=-:UIPanel inventoryContainer=:UIContainer stashContainer=:UIContainer giftContainer=:UIContainer inventoryIcons=36 stashIcons=28 giftIcons=4 inventoryLines=2 inventoryCards=2 rewardInfoLabels=5 attributeLabel=4 optionButtonRoots=4 optionLabels=4 cycleCharacterButtons=4 inventoryCards.roots=2 rewardStageText=NONE,BRONZE,SILVER,GOLD,PLATINUM noBagRewardStageText=NONE,BRONZE,SILVER,GOLD,PLATINUM",
			"UICharacterPanel id=0 root=-:UIPanel",
			"UICharacterPanelMenu id=0",
			"UICharacterPanelMenu id=1",
			"UIHintManager",
			"InteractiveObject+UnityEngine.BoxCollider name=NoticeBoard isTrigger=true size=1;3;1 center=0;1;1 checkNoPlayerInMenu=true objectType=NoticeBoard",
			"InteractiveObject+UnityEngine.BoxCollider name=Graveyard isTrigger=true size=1;3;1 center=3;1;-1 checkNoPlayerInMenu=true objectType=MenuGraveyard",
			"UIAchievementPanel _root=-:UIPanel achievementParent=:UIGrid^_root completeLabel=:UILabel^_root widgetPrefab=@UIAchievementWidget",
			"UIGraveyard _root=-:UIPanel",
			"UIItemDisplay id=0 widgetInfo=2 helpInfo=2 dragonMessageTop=2 dragonMessageBottom=2 dragonHelpInfo=2",
			"UIItemDisplay id=1 widgetInfo=2 helpInfo=2 dragonMessageTop=2 dragonMessageBottom=2 dragonHelpInfo=2",
			"UIItemPickupPanel id=0 spawnedWidgets=4",
			"UIItemPickupPanel id=1 spawnedWidgets=4",
			"UIDropInMessage",
			"UIEditorErrorPanel",
			"UIGalleryAdventure root=-:UIPanel searchResultInfo=:UILabel^root mainResultInfo=:UILabel^root stubs=3 stubs.aName=:UILabel^ stubs.aCreator=:UILabel^ stubs.aDiff=:UILabel^ stubs.rankNumber=:UILabel^ stubs.tabHeading=:UILabel^ stubs.stats=3 switchCheckMarks=2 paginationButtonBlockers=2 diffColours=4 searchTerm=:UIInput,UIInputData searchTerm.uiType=SearchTerm searchTerm.uiInput.onChange=>UIInputData.OnInputChanged localButton=:UIControllerKeys localButton.onClick=>UIGalleryAdventure.OnClicked_Local",
			"UICheckpoint root=2 rootT=2 healthBars=2 healthAmount=2 healthRoot=2 healthMessage=2",
			"UIAlertBox root=-:UIPanel heading=:UILabel^root message=:UILabel^root container=:UIContainer buttonCancel=:UIControllerKeys^root buttonConfirm=:UIControllerKeys^root buttonCancelLabel=:UILabel^buttonCancel buttonOKLabel=:UILabel^buttonConfirm",
			"UICustomiseCharacter mods=3 paletteMods=2 charSelectionButtons=2 charSelectionIcons=2 triggerButtons=3 workshopButons=2 nameChangeInput=:UIInputData nameChangeInput.uiType=CharacterName root=-:UIPanel colorRoot=:UIWidget^root colorPicker=:UIColorPicker^colorRoot colorPicker.sliderR=:UISlider^ colorPicker.sliderR.onChange=>UIColorPicker.OnAdjustedR colorPicker.onColorChange=>UICustomiseCharacter.OnChangedColor",
			"UIWorkshopManager itemsList=1 wsAddName=:UIInput,UIInputData wsAddName.uiType=WorkshopItemName wsAddName.uiInput.onChange=>UIInputData.OnInputChanged",
			"UIAddCustomItem root=-:UIPanel workshopRoot=:UIWidget^root container=:UIContainer^root fileImportPanel=:UIFileImportPanel^container fileImportPanel.fileItems=1 fileImportPanel.fileItems.key=:UIControllerKeys^ theCollider=:BoxCollider meshTransform=3 meshFilter=3 meshRenderer=3 classBodyMeshesMale=4 classBodyMeshesFemale=4 itemType=3 itemTypeCheckmarks=3 itemClass=4 itemClassCheckmarks=4 itemGender=2 itemGenderCheckmarks=2 itemShader=3 itemShaderCheckmarks=3 rgbKeys=2 meshKeys=2 alphaKeys=2 adjustmentKeys=2 rotateTransforms=2 itemName=:UIInput,UIInputData itemName.uiType=WorkshopItemName itemName.uiInput.onChange=>UIInputData.OnInputChanged itemDesciption=:UIInput,UIInputData itemDesciption.uiType=WorkshopDescription itemDesciption.uiInput.onChange=>UIInputData.OnInputChanged itemColorPicker=:UIColorPicker submitButton=:UIControllerKeys submitButton.onClick=>UIAddCustomItem.PublishItem",
			"UIProgressIndicator",
			"UIDifficultySettings _root=-:UIPanel totalLabel=:UILabel^_root options=3 options.0.difficultyType=LivesOnStart options.1.difficultyType=CheckPointLives options.2.difficultyType=CheckpointHealing options.nameLabel=-:UILabel^ options.descriptionLabel=-:UILabel^ options.cycleLabel=-:UILabel^ options.percentageLabel=-:UILabel^",
			"UIMapInfo panels=3 input=2 inputGallery=2 playAdventureLabels=2 galleryUI=2 tagGO=3 tags=3 ugcBadge=3 rating=3 icons=2",
			"UILoadout _slots=4 _slots.1.slotID=1 _slots.2.slotID=2 _slots.3.slotID=3 _attacks=4",
		} },
		{ "_Adventure", new[] {
			"LevelManager sculptInfoOption=3 marquee=:Renderer indicator=:Rigidbody,Renderer _groundMesh=:MeshFilter,Renderer,BoxCollider _groundMesh.tag=Ground _groundMesh.mesh.vertices=-0.5;0;-0.5,0.5;0;0.5 _groundMesh.transform.localScale=40;1;40 _groundMesh.size=1;0;1 _groundMesh.gameObject.layer=9 selectionMaskCraft=512 tilePrefab=@Tile tileWaterPrefab=@TileWater tileLavaPrefab=@TileLava _logicBlock=@LogicBlock _logicSwitch=@LogicSwitch _notificationNode=@NotificationNode _logicCameraShake=@LogicCameraShake _logicAudioClip=@LogicAudioClip _logicVFX=@LogicVFX pastePreview=-:MeshFilter pasteScaler=:MeshFilter^pastePreview pasteRenderer=:MeshFilter,Renderer^pasteScaler pasteRenderer.mesh.vertices=-0.5;-0.5;-0.5,0.5;0.5;0.5",
			"UIManager editorStatusPanel=:UITogglePanel editorNameDisplayPrefab=@EditorNameDisplay playerDisplayPrefab=@UIPlayerDisplay enemyDisplayPrefab=@EnemyDisplay campaignManager=-:UIPanelLoadCampaignMenu,UIContainer campaignManager.focusSetsActive=false campaignManager.campaignButtons=1 campaignManager.campaignAdventureList=5 campaignManager.difficultyCheckmarks=4 campaignManager.adventurePicker=:UIAdventurePicker,UIContainer campaignManager.adventurePicker.rows=3 campaignManager.campaignAddName=:UIInput,UIInputData campaignManager.campaignAddName.uiType=CampaignName campaignManager.campaignAddName.uiInput.onChange=>UIInputData.OnInputChanged campaignManager.campaignDetailsName=:UIInput,UIInputData campaignManager.campaignDetailsName.uiType=CampaignName campaignManager.campaignDetailsName.uiInput.onChange=>UIInputData.OnInputChanged campaignManager.campaignDetailsAuthor=:UIInput,UIInputData campaignManager.campaignDetailsAuthor.uiType=AdventureAuthor campaignManager.campaignDetailsAuthor.uiInput.onChange=>UIInputData.OnInputChanged campaignManager.campaignDetailsDescription=:UIInput,UIInputData campaignManager.campaignDetailsDescription.uiType=CampaignDescription campaignManager.campaignDetailsDescription.uiInput.onChange=>UIInputData.OnInputChanged enemyDisplayPrefab=@EnemyDisplay timeOfDaySlider=:UISlider timeOfDaySlider.onChange=>UIManager.OnSetTimeOfDayFromSlider timeMoveSlider=:UISlider timeMoveSlider.onChange=>UIManager.OnSetTimeMoveSider",
			"LevelTriggerManager triggerPrefab=@Trigger blockerPrefab=@Blocker",
			"MarkerManager",
			"NPCManager _cachedMarkers=@NPC_Sign_Post,@NPC_Male_01",
			"PoolManager numberPrefab=@Multiplier bloodTypes=@Blood",
			"FileIOManager screenShotSystem=-:ScreenshotMaker,ScreenshotEffect saveInputField=:UIInput,UIInputData saveInputField.uiType=AdventureName saveInputField.uiInput.onChange=>UIInputData.OnInputChanged",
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
			Mode + "name=Playthrough editMode=Analytics subMode=AnalyticsPlaythrough",
			Mode + "name=Campaigns editMode=CampaignMain subMode=None",
			Mode + "name=Publish editMode=PublishLevel subMode=None",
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
			Mode + "name=Trigger editMode=Logic subMode=TriggerPlacement",
			Mode + "name=LogicSwitch editMode=Logic subMode=LogicSwitchPlacement",
			Mode + "name=Blocker editMode=Logic subMode=BlockerPlacement",
			Mode + "name=LogicBlock editMode=Logic subMode=LogicBlockPlacement",
			Mode + "name=Notification editMode=Logic subMode=NotificationPlacement",
			Mode + "name=CameraShake editMode=Logic subMode=LogicCamShake",
			Mode + "name=AudioClip editMode=Logic subMode=LogicAudioClip",
			Mode + "name=VFX editMode=Logic subMode=LogicVFX",
			"UIToolbarEnemies+UIContainer type=Enemy cachedTabItem=none cachedPropSample=none cachedEnemySample=none cachedTextureSample=none cachedProp=none tabsList=2 tabsList.type=Enemy tabsList.0.name=EnemyTab0 tabsList.1.name=EnemyTab1 samples=3 samples.propType=Enemy",
			"UIToolbarProps+UIContainer type=Prop cachedTabItem=none cachedPropSample=none cachedEnemySample=none cachedTextureSample=none cachedProp=none tabsList=6 tabsList.type=Prop samples=4 samples.propType=Prop",
			"UIButtonFX name=Rain effectID=Rain effectAmount=:UISlider",
			"UIMusicManager",
			"UIFullscreenDialogueDisplay",
			"CameraManager _transform=1 targetTransform=1 playerTargets=2 cameraRotate=2^_transform cameraPitch=2^cameraRotate cameraPosition=2^cameraPitch cameraPivot=2^cameraPosition cameraPivotXdelta=2 actualCamera=2^cameraPivot theCameras=2^actualCamera theCameras.tag=MainCamera cameraPivot.localPosition=0;0;-12 cameraAA=2 cameraV=2 ao=2 inventoryLight=2 maskCameras=2 rotationDelta=50;0;0,50;0;0 positionDelta=2 positionDeltaMenu=2 zoomPositionDelta=2 zoomRotationDelta=2 lastFocusTime=2",
			"DayNightManager",
			"UIEditorStats",
			"UIControllerDisplay id=0",
		}.Concat(Hud).Concat(new[] {
			"UIPlayerArrow id=1",
			"UIAlertBox container=:UIContainer buttonCancel=:UIControllerKeys,UIAlertBoxOptions buttonConfirm=:UIControllerKeys,UIAlertBoxOptions buttonConfirm.alertResponseType=OK buttonCancelLabel=:UILabel^buttonCancel buttonOKLabel=:UILabel^buttonConfirm",
			"UICreatorDashboard+UIContainer returnContainer=:UIContainer adventureDetails=:UIAdventureDetails adventureDetails.loadingResults=3 _campaigns=1 _campaigns.adventures=5 firstHelpKey=:UIControllerKeys firstHelpKey.onClick=>UICreatorDashboard.CloseFirstHelp",
			"UIACKError+UIContainer",
			"UIControlPosition",
			"UIToolbarPaint+UIContainer type=Paint cachedTabItem=none cachedPropSample=none cachedEnemySample=none cachedTextureSample=none cachedProp=none tabsList=1 tabsList.type=Paint tabsList.name=PaintTab samples=3 samples.propType=Paint",
			"UIEnemySpawnManager+UIContainer root=-:UIPanel",
			"UITriggerInspector+UIContainer root=-:UIPanel",
			"UIBlockerInspector+UIContainer root=-:UIPanel nameInput=:UIInput,UIInputData nameInput.name=blockerName nameInput.uiType=SpecialCharName nameInput.uiInput.onChange=>UIInputData.OnInputChanged",
			"UILogicBlockInspector+UIContainer root=-:UIPanel",
			"UILogicSwitchInspector+UIContainer root=-:UIPanel",
			"UIPropControlManager+UIContainer root=-:UIPanel teleporterKeys=:UIControllerKeys teleporterKeys.onClick=>UIPropControlManager.OnSelectTeleporterConnection",
			"UIEnemyControlManager+UIContainer root=-:UIPanel visColor=:UIColorSwatchController visColor.swatches=4 visColor.colors=4",
			"UIContextMenu+UIContainer root=-:UIPanel buttons=6",
			"UINPCInspector+UIContainer root=-:UIPanel",
			"UIEventActionPicker+UIContainer _root=-:UIPanel availableButtonPrefab=@UIEventActionButton attachedButtonPrefab=@UIEventActionButton actionToggles=4",
			"UISignPostInspector+UIContainer textInput=:UIInput,UIInputData editKeys=:UIControllerKeys editKeys.onClick=>UISignPostInspector.OnClickedEdit",
			"UIBookInspector+UIContainer root=-:UIPanel",
			"UINotificationInspector+UIContainer textInput=:UIInput,UIInputData textInput.name=messageInput colorSwatch=:UIColorSwatchController colorSwatch.colors=4",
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
			"UILevelupInfo",
			"+UIManager" + PublishPanel,
		}).ToArray() },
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
		}.Concat(Hud).Concat(new[] {
			"UIAlertBox container=:UIContainer buttonCancel=:UIControllerKeys buttonConfirm=:UIControllerKeys buttonCancelLabel=:UILabel^buttonCancel buttonOKLabel=:UILabel^buttonConfirm",
			"UIDragonDisplay",
			"UIDragonGameOver",
			"UIDragonComplete",
		}).ToArray() },
		{ "_EndFrame", new string[0] },
	};

	// The prefabs that the game loads or instantiates by name (Resources.Load, PhotonNetwork.Instantiate): path -> an
	// entry "Script[+Script...] [field=value ...]" as a scene's (tag=T, layer=N set the object's), art and audio blank.
	public static readonly Dictionary<string, string> prefabs = new Dictionary<string, string>
	{
		{ "Tile", "BoxCollider+Tile tag=Tile layer=9 center=0;0.5;0" },
		{ "SignAdventure", Use + "MenuAdventure" }, { "SignCustomise", Use + "MenuCustomise" }, { "SignCreate", Use + "MenuEditor" }, { "SignOnline", Use + "MenuOnline" },
		{ "SignDragon", "Animation" }, { "SignSparring", "Animation" }, { "SignShrine", "Animation" }, { "DragonTeleporter", Use + "MenuDragon" }, { "LootShrine", Use + "LootShrinePillar" },
		{ "MapLand", MapTile }, { "MapWater", MapTile }, { "MapEmpty", MapTile + " isEmpty=true" },
		{ "playerHut/CharacterMenu", Use + "MenuSwitchCharacter center=0;0;-1" }, { "playerHut/BackPack", Use + "InventoryBag center=-1;0;0" }, { "playerHut/Loadout", Use + "LoadoutBook center=1;0;0" },
		{ "Mannequins/Mannequin_Fighter_MALE", "CharMannequin" }, { "Mannequins/Mannequin_Fighter_FEMALE", "CharMannequin" }, { "Mannequins/Mannequin_FireLord_MALE", "CharMannequin" }, { "Mannequins/Mannequin_FireLord_FEMALE", "CharMannequin" },
		{ "Mannequins/Mannequin_IceWizard_MALE", "CharMannequin" }, { "Mannequins/Mannequin_IceWizard_FEMALE", "CharMannequin" }, { "Mannequins/Mannequin_Rogue_MALE", "CharMannequin" }, { "Mannequins/Mannequin_Rogue_FEMALE", "CharMannequin" },
		{ "TileWater", "Tile+BoxCollider tag=Tile layer=Tile center=0;0.5;0 _Type=Water" }, { "TileLava", "Tile+BoxCollider tag=Tile layer=Tile center=0;0.5;0 _Type=Lava" },
		{ "EditorNameDisplay", "UIEditorNameDisplay" }, { "PlayerDisplay", "UIPlayerDisplay" },
		{ "PlayerSpawn", "Prop+MarkerPlayerSpawn isPlayerSpawn=true arrows=2" + Marker }, { "PlayerExit", "Prop+MarkerPlayerExit+InteractiveObject+BoxCollider objectType=LevelExit isTrigger=true size=3;3;3" + Marker },
		{ "Crate", "Prop+Breakable+BoxCollider type=CRATES category=Destructible" + Item }, { "DoorRed", "Prop+Door+BoxCollider type=DOOR category=Interactive isTrigger=true requiresKey=1 doorRoots=2 doorColliders=2" + Item },
		{ "SpikeTrap", "Prop+TrapSpinning+BoxCollider type=TRAP category=Interactive isTrigger=true" + Item }, { "ChestGold", "Prop+Chest+InteractiveObject+BoxCollider type=LOOT category=Chests chestType=Gold numberOfItems=2 objectType=Chest isTrigger=true size=3;3;3" + Item },
		{ "TeleporterInstant", "Prop+Teleporter+BoxCollider type=TELEPORTER category=Interactive isTrigger=true teleportType=Instant" + Item }, { "TeleporterSlow", "Prop+Teleporter+BoxCollider type=TELEPORTER category=Interactive isTrigger=true teleportType=Lerp" + Item },
		{ "Runes", "Prop type=GROUNDDECAL category=Decals" + Item }, { "Fire", "Prop type=EFFECTS category=Effects" + Item }, { "BridgeWood", "Prop type=BRIDGE category=Bridges" + Item }, { "StepsStone", "Prop+Steps type=STEPS category=Steps" + Item },
		{ "EnemySpawner", "Prop+EnemySpawner type=SPAWNER category=Spawner availableEnemies=@Rat,@Rat" + Item },
		{ "Gate01", "Prop+Gate+EventReceiver_Gate type=GATE category=Interactive receiverType=Gate" + Item }, { "Trigger", "LevelTrigger+BoxCollider+EventReceiver_Trigger isTrigger=true triggerMaterials=@TriggerOff,@TriggerOn" }, { "Blocker", "LevelBlocker+BoxCollider+EventReceiver_Blocker triggerMaterials=@TriggerOff,@TriggerOn" },
		{ "LogicBlock", "LogicBlock+EventReceiver_LogicBlock" }, { "LogicSwitch", "LogicSwitch+LogicGate" }, { "NotificationNode", "NotificationNode+EventReceiver_Notification" },
		{ "LogicCameraShake", "LogicCameraShake+EventReceiver_LogicCameraShake" }, { "LogicAudioClip", "LogicAudioClip+EventReceiver_LogicAudioClip" }, { "LogicVFX", "LogicVFX+EventReceiver_LogicVFX" },
		{ "UIEventActionButton", "UIEventActionButton+UIControllerKeys" }, { "AnalyticsPopup", "AnalyticsPopup" },
		{ "Card_Rat", "EnemyMarker enemyType=MELEE enemyName=RAT enemyPrefab=@Rat card=:Renderer card.sharedMaterial.mainTexture=@RatCard" }, { "Rat", Enemy + "enemyName=RAT awakeCollider=:SphereCollider awakeCollider.isTrigger=true awakeCollider.radius=3 _animator=:Animator,EnemyEventForwarder" },
		{ "Ogre", "EnemyMarker enemyType=MINIBOSS enemyName=OGRE requiredPoints=4000 enemyPrefab=@OgreBody card=:Renderer card.sharedMaterial.mainTexture=@OgreCard" },
		{ "Markers/PlayerExit", "MarkerPlayerExit" }, { "HealingPortal", "Prop+MarkerHealerSpawn+HealingPortal+BoxCollider isTrigger=true ringRenderers=2 arrows=2 arrowsT=2" + Marker },
		{ "NPC_Sign_Post", "NPCMarker+BoxCollider isTrigger=true npcType=-1" }, { "NPC_Male_01", "NPCMarker+BoxCollider isTrigger=true npcPrefabs=@NPCStub animatorControllers=@Talk" }, { "NPCStub", "NPCStub+Animator" },
		{ "Player_Fighter", Hero }, { "Player_Fighter_Female", Hero }, { "Player_FireLord", Hero }, { "Player_FireLord_Female", Hero },
		{ "Player_IceWizard", Hero }, { "Player_IceWizard_Female", Hero }, { "Player_Rogue", Hero }, { "Player_Rogue_Female", Hero },
		{ "SwordSteelShort", "ItemVisual itemType=Sword colliderBoundsSize=0.2;0.2;1 colliderBoundsCenter=0;0;0.5" + Look }, { "ShieldWoodRound", "ItemVisual itemType=Shield" + Look }, { "SwordFireLord", "ItemVisual itemType=Sword" }, { "Axe", "ItemVisual itemType=Axe" + Look }, { "Club", "ItemVisual itemType=Club" + Look },
		{ "Crossbow", "ItemVisual itemType=Crossbow" + Look }, { "Bow", "ItemVisual itemType=Bow" + Look }, { "Helmet", "ItemVisual itemType=Helmet" + Look }, { "Chest", "ItemVisual itemType=Chest" + Look },
		{ "Shoulders", "ItemVisual itemType=Shoulders" + Look }, { "Boots", "ItemVisual itemType=Boots" + Look }, { "Gloves", "ItemVisual itemType=Gloves" + Look }, { "Hammer", "ItemVisual itemType=Hammer" + Look },
		{ "Spear", "ItemVisual itemType=Spear" + Look }, { "Greatsword", "ItemVisual itemType=Greatsword" + Look }, { "FireStaff", "ItemVisual itemType=FireStaff" + Look }, { "FrostStaff", "ItemVisual itemType=FrostStaff" + Look },
		{ "Daggers", "ItemVisual itemType=Daggers" + Look }, { "ShortSwords", "ItemVisual itemType=ShortSwords" + Look }, { "Hatchet", "ItemVisual itemType=Hatchet" + Look }, { "DragonRing", "ItemVisual itemType=DragonRing" + Look },
		{ "Shuriken", "ItemVisual itemType=Shuriken" + Look }, { "Crystal", "ItemVisual itemType=Crystal" + Look }, { "Wand", "ItemVisual itemType=Wand" + Look }, { "Tome", "ItemVisual itemType=Tome" + Look },
		{ "OgreBody", "Rigidbody+CapsuleCollider+PhotonView+EnemyController tag=Enemy enemyName=OGRE xpMultiplier=14 awakeCollider=:SphereCollider awakeCollider.isTrigger=true awakeCollider.radius=3 _animator=:Animator,EnemyEventForwarder" },
		{ "EnemyDisplay", "UIEnemyDisplay moveRoot=2 healthSlider=2 label=2 gameNames=2 panel=2 enemyDiffLevelUp=2 enemyDiffLevelDown=2" },
		{ "ShieldPush", "CA_ShieldPush abilityType=ShieldPush manaCost=25 shieldPushEffect=@HeatWaveEffect" },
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

	// The editor's publish panel (UIManager's publishAdventurePanel, shown in the publish mode; made last): its text fields, the
	// difficulty toggles and colours, the exploit warning, and its buttons with their captions: publish, test play, tags, cancel, the first-time
	// notice's continue.
	const string PublishPanel = " publishAdventurePanel=-:UIContainer,FileIOPublish publishAdventurePanel.difficultyColors=5 publishAdventurePanel.diffButtons=4"
		+ " publishAdventurePanel.exploitUI=:UIWidget publishAdventurePanel.exploitMessage=:UILabel^exploitUI"
		+ " publishAdventurePanel.publishButton=:UIControllerKeys,UILabel publishAdventurePanel.publishButton.text=PUBLISH publishAdventurePanel.publishButton.onClick=>FileIOManager.PublishLevel"
		+ " publishAdventurePanel.publishTestButton=:UIControllerKeys,UILabel publishAdventurePanel.publishTestButton.text=TEST publishAdventurePanel.publishTestButton.onClick=>FileIOPublish.OnClickedTestPublish"
		+ " publishAdventurePanel.tagsButton=:UIControllerKeys publishAdventurePanel.tagsButton.onClick=>UITagManager.Open"
		+ " publishAdventurePanel.publishCancel=:UIControllerKeys,UILabel publishAdventurePanel.publishCancel.text=CANCEL publishAdventurePanel.publishCancel.onClick=>FileIOManager.Cancel"
		+ " publishAdventurePanel.firstPlayKey=:UIControllerKeys publishAdventurePanel.firstPlayKey.onClick=>FileIOPublish.OnClickedContinue"
		+ " publishAdventurePanel.adventureNameField=:UIInput,UIInputData publishAdventurePanel.adventureNameField.uiType=AdventureName publishAdventurePanel.adventureNameField.uiInput.onChange=>UIInputData.OnInputChanged"
		+ " publishAdventurePanel.playerNameField=:UIInput,UIInputData publishAdventurePanel.playerNameField.uiType=AdventureAuthor publishAdventurePanel.playerNameField.uiInput.onChange=>UIInputData.OnInputChanged"
		+ " publishAdventurePanel.adventureDescField=:UIInput,UIInputData publishAdventurePanel.adventureDescField.uiType=AdventureDescription publishAdventurePanel.adventureDescField.uiInput.onChange=>UIInputData.OnInputChanged";

	// An editor mode key: its click switches the editor to the mode and sub-mode it is tagged with.
	const string Mode = "UIControllerKeys+UIControllerEditMode onClick=>LevelManager.SetCurrentEditMode(editMode,subMode) ";

	// A prop of the editor's catalogue: no colour of the palette, the area it blocks on its tile.
	const string Item = " colorLookup=-1 tileBlockArea=:Renderer";

	// A marker the editor places as a hidden prop on a tile.
	const string Marker = " type=HIDDEN category=Hidden" + Item;

	// A hub object: what the hero uses (F) while he stands in its reach.
	const string Use = "Animation+BoxCollider+InteractiveObject isTrigger=true size=1;3;1 checkNoPlayerInMenu=true objectType=";

	// An item's look, one for each item type, good for every rarity (the game picks a look by type and rarity).
	const string Look = " validRarities=Junk,Common,Rare,Extraordinary,Legendary";

	// A world map tile: what a click on the map meets (its collider), its map cube drawn by a renderer.
	const string MapTile = "BoxCollider+MapMarker size=9;1;9 mapCube=:Renderer";

	// An enemy's body: the networked enemy, its collider and body.
	const string Enemy = "Rigidbody+CapsuleCollider+PhotonView+EnemyController tag=Enemy ";

	// A hero's body: the networked character, its collider and body, its own parts (hands, splash) blank.
	const string Hero = "Rigidbody+CapsuleCollider+PhotonView+CharController tag=Player fireSwordActive=false _splash=:WaterSplash _animator=:Animator,CharacterEventForwarder isGroundedMask=513 clickMovementLayerMask=512 defaultCombatAnimationSet.attackStage1=Attack1 defaultCombatAnimationSet.attackStage2=Attack2 defaultCombatAnimationSet.attackStage3=Attack3";
}
