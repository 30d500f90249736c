using UnityEngine;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

public class Settings 
{
	public bool showblood = true;
	public GameQuality quality = GameQuality.Medium;
	public int dataVersion;
	public int characterVersion;
	public int dragonVersion;
	public int mapVersion;
	public int ratingsVersion;
	public int reportVersion;
	public int xpRebalanceVersion;
	public int campaignVersion;

	public int playedTutorials;

	public int platformID; //for storing the platform which was last player so we can display the correct controller icons in the menus
	public string platformName;
	public string playerCountryCode = string.Empty;

	public int currentMapDifficulty;

	public bool snap45 = true;
	public bool mouseLockOn = true;
	public int shadowQuality = 3;

	[Pathfinding.Serialization.JsonFx.JsonIgnore]
	public int defaultCharacterID;

	public string playername = string.Empty;
    public string deviceID = string.Empty;

	public bool azerty;
	public float volumeSound;
	public float volumeMusic;
	public float volumeNarration;
	public float mouseSpeed;
	public bool invertScroll;
	public bool invertArrows;
	public float[] cameraMoveSpeed;
	public float[] cameraRotSpeed;
	public float[] cameraZoomSpeed;
	public bool autoScore;

	public bool useVibration;
	public bool capFramerate;

	public bool useVsync;
	public int vsyncCount;
	public bool useAA;

	public float gamma;
	public float uiScale;
	public bool autoCameraPitch;
	public bool invertPitch;
	public bool showEnemyHUD;
	public bool autoPickupPotions;
	public MouseInputType mouseInputType;
	public bool customMouseCursor;
	public bool showKBbindingIcons;
	public bool showDontateConfirm;
	public bool grabReportedAdventures;
	public bool set60hz;
	public bool lockCursor;
	public bool camRotationLock;
	public bool camShake;

	public bool firstSearchChange = true;
	public bool advIncludeDev = true;
	public bool advIncludeUser = true;
	public bool advIncludeOwn = true;
	public int minLevelOffset = -1;
	public int maxLevelOffset = -1;
	public int advSearchOrder; // 0-Latest, 1-Featured, 2-Voted, 3-Plays

	public string lastMachineID = string.Empty;
	
	public bool showShrineMessage;

	public bool showFirstHelp = true;
	public bool showFirstPublish = true;
	public bool showFirstCampaigns = true;

	public bool seenSpecialAttackInfo;
	
	public string lastNewsText;
	public int lastNews;
	public int lastNewsID;


	public string lastLoaded = string.Empty;
	public string lastLAN = null;
	public int lastOnlineMode = 0;

	public bool visualAccessibility = false;
	public bool visualItemnames = true;
	public bool visualConnectionLines = true;
	public bool visualLights = true;
	
	public bool ackShowDemo = true;

	public bool ackDashboardAll = true;
	public bool creatorBlocked;
	public List<string> favouriteCreators;
	public List<string> tagExclusions;
	public List<string> favouriteAdventures;
	public List<string> playedDailies;
	
	public PlayerStats globalStats;
	
	//New difficulty options
	public DifficultySettings difficultySettings;

	public List<string> lastAdventuresPlayed;
	public List<string> lastCampaignsPlayed;

	//Note: These 3 can't be of type Game, SP or Seraph so need declaring as Ints
	[Pathfinding.Serialization.JsonFx.JsonIgnore]
	public ObscuredInt _currentHomeLevel;
	[Pathfinding.Serialization.JsonFx.JsonIgnore]
	public ObscuredInt _dragonTickets;
	[Pathfinding.Serialization.JsonFx.JsonIgnore]
	public ObscuredInt _dungeonKeys;

	
	public bool AddLastplayedAdventure( string id )
	{
		if( lastAdventuresPlayed.Contains( id ) )
			lastAdventuresPlayed.Remove( id );

		lastAdventuresPlayed.Insert(0, id);

		while( lastAdventuresPlayed.Count > 50 )
			lastAdventuresPlayed.RemoveAt( lastAdventuresPlayed.Count -1 );

		return true;
	}

	public bool AddLastplayedCampaign( string id )
	{
		if( lastCampaignsPlayed.Contains( id ) )
			lastCampaignsPlayed.Remove( id );
		
		lastCampaignsPlayed.Insert(0, id);
		
		while( lastCampaignsPlayed.Count > 50 )
			lastCampaignsPlayed.RemoveAt( lastCampaignsPlayed.Count -1 );
		
		return true;
	}

	public Settings()
	{
		playername = string.Empty;
		mouseSpeed = 1;
		quality = GameQuality.Medium;
		playedTutorials = 0;
		dragonVersion = 0;
		characterVersion = 0;
		defaultCharacterID = 0;
		mapVersion = 0;
		ratingsVersion = 0;
		reportVersion = 0;
		xpRebalanceVersion = 0;
        campaignVersion = 0;


		currentMapDifficulty = 0;

		lockCursor = false;
		camRotationLock = false;
		camShake = true;

		customMouseCursor = true;
		showKBbindingIcons = true;
		showDontateConfirm = true;
		grabReportedAdventures = true;

		volumeSound = 0.8f;
		volumeMusic = 0.3f;

		invertScroll = false;
		invertArrows = false;

		cameraMoveSpeed = new float[2];
		cameraMoveSpeed[0] = cameraMoveSpeed[1] = 1;

		cameraRotSpeed = new float[2];
		cameraRotSpeed[0] = cameraRotSpeed[1] = 1;

		cameraZoomSpeed = new float[2];
		cameraZoomSpeed[0] = cameraZoomSpeed[1] = 1;

		autoScore = true;
		uiScale = 0.5f;
		gamma = 0.6f;
		autoCameraPitch = true;
		invertPitch = false;
		autoPickupPotions = false;

		lastNews = 0;
		lastNewsText = string.Empty;
        set60hz = false;

		minLevelOffset = 0;
		maxLevelOffset = 0;

		mouseLockOn = true;

		mouseInputType = MouseInputType.Default;

		#if UNITY_XBOXONE
		currentHomeLevel = 2; //Max Level
		#else
		currentHomeLevel = 0;
		#endif

		dragonTickets =0;
		dungeonKeys =0;

		lastLAN = null;
		lastOnlineMode = 0;

		advIncludeDev = false;

		lastMachineID = string.Empty;

		advSearchOrder = 0;

		advIncludeDev = true;
		advIncludeUser = true;
		advIncludeOwn = true;

		capFramerate = false;
		useVsync = false;
		useAA = false;
		showEnemyHUD = true;
		vsyncCount = -1;

		favouriteCreators = new List<string>();
		favouriteAdventures = new List<string>();
		tagExclusions = new List<string>();
		playedDailies = new List<string>();

		useVibration = true;

		showFirstHelp = true;
		showFirstPublish = true;
		showFirstCampaigns = true;

		visualAccessibility = false;
		visualItemnames = true;
		visualConnectionLines = true;
		visualLights = true;

		ackShowDemo = true;
		ackDashboardAll = true;

		difficultySettings = new DifficultySettings();

		lastAdventuresPlayed = new List<string>();
		lastCampaignsPlayed = new List<string>();

	}

	public int currentHomeLevel
	{
		set 
		{
			_currentHomeLevel = (int)value;
		}
		get 
		{
			return (int)_currentHomeLevel;
		}
	}

	public int dragonTickets
	{
		set 
		{
			_dragonTickets = (int)value;
		}
		get 
		{
			return (int)_dragonTickets;
		}
	}
	
	public int dungeonKeys
	{
		set 
		{
			_dungeonKeys = (int)value;
		}
		get 
		{
			return (int)_dungeonKeys;
		}
	}

	public void GetPlayerPlatform(bool isMaster = true)
	{
		#if UNITY_PS4
		platformID = 3;
		platformName = "PS4";
		#elif UNITY_XBOXONE
		platformID = 2;
		platformName = "XboxOne";
		#elif UNITY_WIIU
		platformID = 6;
		platformName = "WiiU";
		#elif UNITY_NOVUTOYOR
		platformID = 5;
		platformName = "NS";
		#elif UNITY_EDITOR
		platformID = 1;
		platformName = "Win";
		return;
		#elif UNITY_IOS
		platformID = 8;
		platformName = "iOS";
		#elif UNITY_TVOS
		platformID = 7;
		platformName = "TVOS";
		#endif


		#if UNITY_STEAM
		platformID = 4;
		platformName = "SteamWIN";
		#endif
	}


}

public class DifficultySettings
{
	//Member Vars
	public DifficultyLevel diff_checkPointHealAmount = DifficultyLevel.Medium;
	public int 			diff_checkPointsLives = 1;		//0 = inf lives, 1 = 3 lives, 2 = one life
	public DifficultyLevel	diff_potionDropRate = DifficultyLevel.Medium;
	public int 			diff_startingLives = 2;			//0=10, 1=5, 2=3, 3=1, 4=0
	
	public DifficultySettings()
	{	
		diff_checkPointHealAmount = DifficultyLevel.Medium;
		diff_checkPointsLives = 1;
		diff_potionDropRate = DifficultyLevel.Medium;
		diff_startingLives = 2;
	}
	
	//Get Modifier
	public float globalDifficultyModifier
	{
		get 
		{
		float result = 1.0f;
		
		//checkpoint heal amount
		switch ( diff_checkPointHealAmount )
		{
		case DifficultyLevel.Low: result += 0.1f;break;
		case DifficultyLevel.Medium: break;
		case DifficultyLevel.High: result -= 0.1f;break;
		}		
		
		//checkpoint lives
		switch ( diff_checkPointsLives )
		{
		case 0: result += 0.1f;break;
		case 1: break;
		case 2: result -= 0.1f;break;
		}

		//Potion drop rates
		switch ( diff_potionDropRate )
		{
		case DifficultyLevel.Low: result += 0.2f;break;
		case DifficultyLevel.Medium: break;
		case DifficultyLevel.High: result -= 0.2f;break;
		}

		//Starting lives
		switch ( diff_startingLives )
		{
		case 0: result += 0.3f;break;
		case 1: result += 0.15f;break;
		case 2: break;
		case 3: result -= 0.15f;break;
		case 4: result -= 0.3f;break;
		}
		
		return result;
		}
		
	}
	
	
	
	
	//To/From Strings
	public string SettingsToString()
	{
		return string.Format("{0}_{1}_{2}_{3}", (int)diff_checkPointHealAmount, diff_checkPointsLives, (int)diff_potionDropRate, diff_startingLives );
	}
	
	public void StringToSettings( string data )
	{
		string[] args = data.Split ( "_"[0] );
		if ( args.Length == 4 )
		{
			diff_checkPointHealAmount 	= (DifficultyLevel)(int.Parse(args[0]));
			diff_checkPointsLives 		= int.Parse(args[1]);
			diff_potionDropRate 		= (DifficultyLevel)(int.Parse(args[2]));
			diff_startingLives 			= int.Parse(args[3]);
		}
	}
	
	
	
	
	//From Another Settings
	public void CopyFrom( DifficultySettings data )
	{
		diff_checkPointHealAmount 	= data.diff_checkPointHealAmount;
		diff_checkPointsLives 		= data.diff_checkPointsLives;
		diff_potionDropRate 		= data.diff_potionDropRate;
		diff_startingLives 			= data.diff_startingLives;
	}
	
	
	
	//Returns if the checkpoint or lives parameters are different from their defaults
	public bool IsDifficultySet()
	{
		bool result = false;

		if ( diff_checkPointHealAmount 	!= DifficultyLevel.Medium)
			result = true;
		if ( diff_checkPointsLives 		!= 1 )
			result = true;
		if ( diff_startingLives 		!= 2 )
			result = true;
		
		return result;
			
	}
}
