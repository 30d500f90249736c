using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

/// <summary>
/// The game manager of the boot scene; it lives for the whole game. It creates the master user,
/// runs the logos and the boot to the menu, switches scenes, and owns the shared overlays (fader,
/// messages, loading screens), the player helpers and the name and word checks.
/// </summary>
public class GM : MonoBehaviour
{
	public enum TRISTATE
	{
		UNKNOWN,
		YES,
		NO
	}

	public static GM inst;

	public static float version = 1.0f;
	public static string releaseVersion = "1.0";
	public static string networkVersion = "1.0";
	public static int rVersion = 1;
	public static int xpVersion = 1;

	public static bool isQuitting;
	public static bool hasInternet = true;
	public static TRISTATE canGoOnline = TRISTATE.UNKNOWN;
	public static bool canUGC = true;
	public static int internetFailCount;
	public static bool isCommunity;
	public static bool resetReportid;
	public static int currentWeek = -1;
	public static int currentMonth = -1;
	public static bool publishWarning;

	public static List<Character> theCharacters = new List<Character>();
	// Controller id of the split-screen player -> index of their character in the master's list.
	public static Dictionary<int, int> splitScreenChar = new Dictionary<int, int>();

	public static string dataPath { get { return Application.persistentDataPath; } }

	/// <summary>
	/// The master's chosen character: the one at the master's defaultCharacterID.
	/// </summary>
	public static Character theCharacter
	{
		get
		{
			User u = UserManager.master;
			if (u == null || u.characters.Count == 0)
				return null;
			return u.characters[Mathf.Clamp(u.s.defaultCharacterID, 0, u.characters.Count - 1)];
		}
	}

	public GameState state = GameState.Loading;
	public string adventureToLoad = string.Empty;
	public bool adventureIsCampaign;
	public bool firstMenuSpawn = true;
	public bool spawningLocalCoOpPlayer;
	public int spawningLocalCoOpID = -1;
	public Vector3 cachedPlayerSpawnPos;
	public Vector3 cachedPlayerSpawnPosOnline;
	public bool waitForInput;
	public string localNameChange;
	public int logoCounter;
	public List<string> platformFriends = new List<string>();

	public UICamera masterUICamera;
	public Texture2D _cursor;
	public GameObject controllerSwitcher;
	public GameObject inputBlocker;
	public Transform networkUIroot;
	public Material enemyFlashMaterial;
	// Red, blue, green, silver and gold keys (LockKeys minus one).
	public Color[] keyColors = { Color.red, Color.blue, Color.green, new Color(0.75f, 0.75f, 0.8f), new Color(1f, 0.8f, 0.1f) };
	public List<UITitleSafe> titleSafeAnchors = new List<UITitleSafe>();

	public List<Resolution> supportedResolutions = new List<Resolution>();
	public List<string> supportedResolutionsStrings = new List<string>();
	public string resolution;

	public float fadeTime = 0.5f;
	public UISprite backFader;
	public GameObject[] logoItems;
	public float logoTime = 2f;
	public UIWidget titleLogo;

	public UILabel messageLabel;
	public UILabel messageLabel2;
	// Player one's message placed low, clear of the mouse player's spectator controls.
	public UILabel messageLabelLow;
	public UILabel networkMessageLabel;
	public GameObject loadingIcon;
	public GameObject pleaseWait;

	public GameObject loadingAdventureRoot;
	public UILabel loadingAdventureName;
	public UILabel loadingAdventureCreator;
	public UILabel loadingAdventureDescription;
	public GameObject loadingDragonRoot;
	public GameObject continueButton;

	float[] messageCloseTime = new float[2];
	float networkMessageCloseTime;
	List<int> playersInMenu = new List<int>();
	static List<string> badWords;
	static readonly string[] reservedWords = { "TEST", "USER" };

	void Awake()
	{
		inst = this;
		DontDestroyOnLoad(gameObject);

		canGoOnline = SteamManager.Initialized ? TRISTATE.YES : TRISTATE.NO;

		foreach (Resolution r in Screen.resolutions)
		{
			string s = string.Format("{0} x {1}", r.width, r.height);
			if (!supportedResolutionsStrings.Contains(s))
			{
				supportedResolutions.Add(r);
				supportedResolutionsStrings.Add(s);
			}
		}
		resolution = string.Format("{0} x {1}", Screen.width, Screen.height);

		// AdventureManager.Awake reads the master's settings, so the master exists from here on.
		if (UserManager.inst == null)
			gameObject.AddComponent<UserManager>();
		CreateMaster();

		MenuManager.onSelectedMaster += OnSelectedMaster;
	}

	void OnDestroy()
	{
		MenuManager.onSelectedMaster -= OnSelectedMaster;
	}

	/// <summary>
	/// Boot: logos, the Photon region ping (NM finishes it), then the menu once the props have
	/// loaded the setup scene and enemies, items and the adventure cache are ready.
	/// </summary>
	IEnumerator Start()
	{
		ShowLoadingIcon(true);
		StartCoroutine(RunLogos());

		if (NM.inst != null)
			PhotonNetwork.ConnectToBestCloudServer(networkVersion);

		while (Application.loadedLevelName != "__Setup03" || !EnemyManager.inst.enemiesReady || !Item.itemsReady
			|| !AdventureManager.inst.copyCacheLoaded || (NM.inst != null && NM.inst.isSetup == OnlineSetup.Pinging))
		{
			yield return null;
		}

		LoadLevel("_Menu");
	}

	void Update()
	{
		for (int i = 0; i < messageCloseTime.Length; i++)
		{
			if (messageCloseTime[i] > 0f && Time.time >= messageCloseTime[i])
				CloseMessage(i);
		}
		if (networkMessageCloseTime > 0f && Time.time >= networkMessageCloseTime)
			CloseNetworkMessage();
	}

	void OnLevelWasLoaded(int level)
	{
		FadeToBlack(false);
	}

	void OnApplicationQuit()
	{
		isQuitting = true;
	}

	void CreateMaster()
	{
		User u = UserManager.inst.CreateUser(SteamUser.GetSteamID().ToString());
		// A new profile starts with one empty character (class None) that class select fills in.
		if (u.characters.Count == 0)
			u.CreateCharacter();
		if (string.IsNullOrEmpty(u.s.playername))
			u.s.playername = SteamFriends.GetPersonaName().ToUpper();
	}

	void OnSelectedMaster()
	{
		UserManager.master.s.GetPlayerPlatform();
		UserManager.master.SaveSettings();
	}

	#region Scenes and fading

	/// <summary>
	/// Fades to black, waits the delay, then loads the scene. The lair shows its loading screen,
	/// which waits for the continue press.
	/// </summary>
	public void LoadLevel(string level, float delay = 0f)
	{
		StartCoroutine(LoadLevelNow(level, delay));
	}

	IEnumerator LoadLevelNow(string level, float delay)
	{
		state = GameState.Loading;
		if (level == "_DragonLair")
		{
			NGUITools.SetActive(loadingDragonRoot, true);
			waitForInput = true;
		}
		FadeToBlack(true);
		yield return new WaitForSeconds(delay);
		// Each scene change keeps the users' files up to date (the characters save with their own changes).
		UserManager.inst.SaveAllUserData(false);
		Application.LoadLevel(level);
	}

	/// <summary>
	/// Fades the back fader to black (true) or clear (false) after a delay in seconds; once clear
	/// it is switched off.
	/// </summary>
	public void FadeToBlack(bool state, int delay = 0)
	{
		NGUITools.SetActive(backFader.cachedGameObject, true);
		TweenAlpha t = TweenAlpha.Begin(backFader.cachedGameObject, fadeTime, state ? 1f : 0f);
		t.delay = delay;
		t.onFinished.Clear();
		if (!state)
			EventDelegate.Add(t.onFinished, HideBackFader);
	}

	void HideBackFader()
	{
		NGUITools.SetActive(backFader.cachedGameObject, false);
	}

	// Two studio logos, then the title; MenuManager takes input once logoCounter reaches 3.
	IEnumerator RunLogos()
	{
		for (; logoCounter < 2; logoCounter++)
		{
			if (logoCounter < logoItems.Length)
			{
				NGUITools.SetActive(logoItems[logoCounter], true);
				yield return new WaitForSeconds(logoTime);
				NGUITools.SetActive(logoItems[logoCounter], false);
			}
		}
		yield return StartCoroutine(FadeLogo_FTD(true));
		logoCounter = 3;
	}

	public IEnumerator FadeLogo_FTD(bool state)
	{
		if (state)
			NGUITools.SetActive(titleLogo.cachedGameObject, true);
		TweenAlpha.Begin(titleLogo.cachedGameObject, fadeTime, state ? 1f : 0f);
		yield return new WaitForSeconds(fadeTime);
		if (!state)
			NGUITools.SetActive(titleLogo.cachedGameObject, false);
	}

	public void ClearLogoItemsNow()
	{
		foreach (GameObject logo in logoItems)
			NGUITools.SetActive(logo, false);
		NGUITools.SetActive(titleLogo.cachedGameObject, false);
	}

	#endregion

	#region Messages and loading screens

	/// <summary>
	/// Shows a message in the player's slot (camera 0 or 1); a time above zero closes it after that
	/// many seconds, zero keeps it until CloseMessage.
	/// </summary>
	public void ShowMessage(string message, int cameraID = 0, float time = 0f, bool fade = true)
	{
		ShowMessageExtra(message, cameraID, time, fade, 0);
	}

	/// <summary>
	/// Type 1 puts player one's message low on the screen (used for mouse players).
	/// </summary>
	public void ShowMessageExtra(string message, int cameraID, float time, bool fade, int type)
	{
		int slot = cameraID == 1 ? 1 : 0;
		CloseMessage(slot);
		UILabel label = slot == 1 ? messageLabel2 : (type == 1 ? messageLabelLow : messageLabel);
		label.text = message;
		NGUITools.SetActive(label.cachedGameObject, true);
		if (fade)
			label.alpha = 0f;
		TweenAlpha.Begin(label.cachedGameObject, fade ? fadeTime : 0f, 1f);
		messageCloseTime[slot] = time > 0f ? Time.time + time : 0f;
	}

	public void CloseMessage(int cameraID = 0)
	{
		int slot = cameraID == 1 ? 1 : 0;
		messageCloseTime[slot] = 0f;
		if (slot == 1)
		{
			NGUITools.SetActive(messageLabel2.cachedGameObject, false);
		}
		else
		{
			NGUITools.SetActive(messageLabel.cachedGameObject, false);
			NGUITools.SetActive(messageLabelLow.cachedGameObject, false);
		}
	}

	public void ShowNetworkMessage(string message, float time)
	{
		networkMessageLabel.text = message;
		NGUITools.SetActive(networkMessageLabel.cachedGameObject, true);
		networkMessageCloseTime = time > 0f ? Time.time + time : 0f;
	}

	public void CloseNetworkMessage()
	{
		networkMessageCloseTime = 0f;
		NGUITools.SetActive(networkMessageLabel.cachedGameObject, false);
	}

	public void ShowLoadingIcon(bool state)
	{
		NGUITools.SetActive(loadingIcon, state);
	}

	public void ShowPleaseWait(bool state)
	{
		NGUITools.SetActive(pleaseWait, state);
	}

	/// <summary>
	/// Shows the adventure's loading screen; the level then waits for the continue press.
	/// </summary>
	public void SetLoadingAdventure(Adventure a)
	{
		loadingAdventureName.text = a.name.ToUpper();
		loadingAdventureCreator.text = string.IsNullOrEmpty(a.creator) ? string.Empty : "BY " + a.creator.ToUpper();
		loadingAdventureDescription.text = string.IsNullOrEmpty(a.description) ? string.Empty : a.description.ToUpper();
		NGUITools.SetActive(loadingAdventureRoot, true);
		waitForInput = true;
	}

	public void SetLoadingAdventure(string id)
	{
		AdventureManager am = AdventureManager.inst;
		Adventure a = am.currentAdventure != null && am.currentAdventure.id == id ? am.currentAdventure : null;
		foreach (List<Adventure> list in new[] { am.adventuresMap, am.adventuresShipping, am.adventuresLocal, am.adventuresCampaign, am.adventuresDeleted })
		{
			if (a == null)
				a = list.Find(p => p.id == id);
		}
		if (a != null)
		{
			SetLoadingAdventure(a);
			return;
		}
		loadingAdventureName.text = string.Empty;
		loadingAdventureCreator.text = string.Empty;
		loadingAdventureDescription.text = string.Empty;
		NGUITools.SetActive(loadingAdventureRoot, true);
		waitForInput = true;
	}

	/// <summary>
	/// Closes the loading screen and stops waiting for the continue press. A cancelled load also
	/// forgets the adventure that was to be loaded.
	/// </summary>
	public void CloseLoadingAdventure(bool cancelled = false)
	{
		waitForInput = false;
		NGUITools.SetActive(loadingAdventureRoot, false);
		if (cancelled)
		{
			adventureToLoad = string.Empty;
			adventureIsCampaign = false;
		}
	}

	/// <summary>
	/// The adventure could not be loaded: the loading screen closes and the screen fades back in.
	/// </summary>
	public void CLoseLoadingAdventureError()
	{
		CloseLoadingAdventure(true);
		FadeToBlack(false);
	}

	public void CloseLoadingDragon()
	{
		waitForInput = false;
		NGUITools.SetActive(loadingDragonRoot, false);
		// Continuing past the lair's loading screen starts the fight, which spends the ticket.
		DragonController.inst.BeginDragonEncounter();
	}

	public void OpenContinueButton()
	{
		if (waitForInput)
			NGUITools.SetActive(continueButton, true);
	}

	public void CloseContinueButton()
	{
		NGUITools.SetActive(continueButton, false);
	}

	#endregion

	#region Players

	/// <summary>
	/// Records that the player on this camera opened (true) or closed (false) a shared menu; closing
	/// gives the player his controls back (the notice board, graveyard and customise panels rely on it).
	/// </summary>
	public void SetPlayersMenuState(int cameraID, bool state)
	{
		playersInMenu.Remove(cameraID);
		if (state)
			playersInMenu.Add(cameraID);
		else if (cameraID >= 0 && cameraID < theCharacters.Count && theCharacters[cameraID].controller != null)
			theCharacters[cameraID].controller.inMenu = false;
	}

	/// <summary>
	/// True when no player has a shared menu open.
	/// </summary>
	public bool CheckPlayerMenuState()
	{
		return playersInMenu.Count == 0;
	}

	/// <summary>
	/// The character for a newly spawned player, added to theCharacters: the local character that
	/// holds this controller, or for -1 a new remote character (a network clone).
	/// </summary>
	public Character GetNextPlayer(int controllerID)
	{
		Character c = null;
		if (controllerID < 0)
		{
			c = new Character();
			c.isLocal = false;
		}
		else if (theCharacter != null && theCharacter.controllerID == controllerID)
		{
			c = theCharacter;
		}
		else
		{
			foreach (User u in UserManager.users)
			{
				if (c == null)
					c = u.characters.Find(p => p.controllerID == controllerID);
			}
		}
		if (c != null && !theCharacters.Contains(c))
			theCharacters.Add(c);
		return c;
	}

	public bool HasCharacterAboveLevel(int level)
	{
		return UserManager.master.characters.Exists(c => c.level >= level);
	}

	/// <summary>
	/// The master user was removed: the game is cleared, a new master profile is made and the menu
	/// asks again for the master controller.
	/// </summary>
	public void ClearGameAskForNewMaster()
	{
		theCharacters.Clear();
		splitScreenChar.Clear();
		playersInMenu.Clear();
		spawningLocalCoOpPlayer = false;
		spawningLocalCoOpID = -1;
		firstMenuSpawn = true;
		if (IC.inst != null)
			IC.inst.masterID = -1;
		CreateMaster();
		LoadLevel("_Menu");
	}

	public static bool CanSFX()
	{
		return !isQuitting && UserManager.master != null && UserManager.master.s.volumeSound > 0f;
	}

	public static float GetMouseWheel()
	{
		float wheel = Input.GetAxis("Mouse ScrollWheel");
		return UserManager.master != null && UserManager.master.s.invertScroll ? -wheel : wheel;
	}

	#endregion

	#region Screen

	/// <summary>
	/// Sets the screen size; the flag switches between fullscreen and windowed.
	/// </summary>
	public void SwitchResolution(Vector2 size, bool switchFullscreen)
	{
		Screen.SetResolution((int)size.x, (int)size.y, switchFullscreen ? !Screen.fullScreen : Screen.fullScreen);
		resolution = string.Format("{0} x {1}", Screen.width, Screen.height);
		ResetTitleSafeAreas();
	}

	public void ResetTitleSafeAreas()
	{
		foreach (UITitleSafe t in titleSafeAnchors.ToArray())
			t.ResetTitleSafe();
	}

	#endregion

	#region Word checks

	/// <summary>
	/// Checks player text: not empty, at least minLength characters, plain ASCII, none of
	/// " \ ' % * /, no banned word or part word, and (unless it is a paragraph) no reserved word.
	/// </summary>
	public BadWordResult CheckParagraph_New(string text, int minLength = 3, bool paragraph = false)
	{
		if (string.IsNullOrEmpty(text) || text.Trim().Length == 0)
			return BadWordResult.EMPTY;
		if (text.Trim().Length < minLength)
			return BadWordResult.SHORT;
		foreach (char c in text)
		{
			if (c > 127)
				return BadWordResult.NONASCII;
		}
		if (text.IndexOfAny(new[] { '"', '\\', '\'', '%', '*', '/' }) >= 0)
			return BadWordResult.PUNCTUATION;

		string upper = text.ToUpperInvariant();
		if (!paragraph)
		{
			foreach (string word in upper.Split(' ', '\t', '\r', '\n', '-', '_', '.', ','))
			{
				if (System.Array.IndexOf(reservedWords, word) >= 0)
					return BadWordResult.RESERVED;
			}
		}
		foreach (string bad in BadWords())
		{
			if (upper.Contains(bad))
				return BadWordResult.BAD;
		}
		return BadWordResult.OK;
	}

	public bool CheckParagraph(string text, int minLength)
	{
		return CheckParagraph_New(text, minLength, true) == BadWordResult.OK;
	}

	public bool CheckName(string text)
	{
		return CheckParagraph_New(text, 3) == BadWordResult.OK;
	}

	public bool CheckCharName(string text)
	{
		return CheckParagraph_New(text) == BadWordResult.OK;
	}

	// The banned words: Resources "BadWords", one word a line.
	static List<string> BadWords()
	{
		if (badWords == null)
		{
			badWords = new List<string>();
			TextAsset list = (TextAsset)Resources.Load("BadWords", typeof(TextAsset));
			if (list != null)
			{
				foreach (string line in list.text.Split('\n'))
				{
					if (line.Trim().Length > 0)
						badWords.Add(line.Trim().ToUpperInvariant());
				}
			}
		}
		return badWords;
	}

	#endregion
}
