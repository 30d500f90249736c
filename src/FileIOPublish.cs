/*
 * Drives the editor's publish screen for the current adventure. When the screen is enabled it
 * hides both publish buttons and waits two frames. It then fills the name, player and description
 * fields and a map thumbnail, and may show a first-publish or rules notice before input continues.
 * ValidateSettingsNow is the hub: it checks difficulty, spawn and exit markers, saved state,
 * errors, tags, key balance and the standalone or campaign choice, and sets a tick or cross sprite
 * for each. It shows the publish button when every check passes, the test-publish button when all
 * pass except tested completion and enemy kills, and otherwise neither. Tag, difficulty and
 * campaign handlers call back into validation so the checklist stays current, and key balance is
 * rebuilt from props and enemy markers on every validation.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FileIOPublish : MonoBehaviour 
{
	/// <summary>
	/// Reassigned on every OnEnable, so it points at the most recently enabled publish screen.
	/// </summary>
	public static FileIOPublish inst;
	void OnEnable()
	{
		inst = this;
		// Both buttons start hidden, and only ValidateSettingsNow shows one again, after its
		// checks pass.
		publishButton.gameObject.SetActive (false);
		publishTestButton.gameObject.SetActive (false);
		StartCoroutine (BeginShow ());
	}

	[InspectorNote("First Publish", "")] public bool noteFirst;
	public GameObject firstPlayRoot;
	public GameObject firstPlayButton;
	public GameObject firstPlayMessage;
	public UIControllerKeys firstPlayKey;

	[InspectorNote("Publishing Rules", "")] public bool noteRules;
	public GameObject rulesRoot;
	public GameObject rulesButton;
	public GameObject rulesMessage;
	public UIControllerKeys rulesKey;

	[InspectorNote("Input Labels", "")] public bool noteInput;
	public UIInputData adventureNameField;
	public UIInputData playerNameField;
	public UIInputData adventureDescField;


	[InspectorNote("Adventure State", "")] public bool noteState;
	public UISprite stateSpawnMarker;
	public UISprite stateCompletionMarker;
	public UISprite stateAdventureTested;
	public UISprite stateEnemyKills;
	public UISprite stateChestRatio;
	public UISprite stateSaved;
	public UISprite stateErrors;
	public UISprite stateKeys;
	public UISprite stateTags;
	public UISprite stateType;
	Color colorGood = new Color(0f, 0.5f, 0f, 1f);
	Color colorBad = new Color(0.5f, 0f, 0f, 1f);
	
	[InspectorNote("Buttons", "")] public bool noteButtons;
	public UITexture adventurePreview;
	public UIContainer _container;

	public UIControllerKeys adventureNameKey;
	public UIControllerKeys playerNameKey;
	public UIControllerKeys adventureDescKey;
	public UIControllerKeys publishButton;
	public UIControllerKeys publishTestButton;
	public UIControllerKeys publishCancel;

	[InspectorNote("Tags", "")] public bool noteTags;
	public UITagSelected[] creatorTags;
	public GameObject noTagMesaage;

	[InspectorNote("Difficulty", "")] public bool noteDiff;
	public Color[] difficultyColors;
	public UISprite diffMainBack;
	public UILabel diffMainLabel;
	public UIControllerKeys diffEasy;
	public UIControllerKeys diffMedium;
	public UIControllerKeys diffHard;
	public UIControllerKeys diffExtreme;
	public UIControllerKeys tagsButton;
	public UIToggle[] diffButtons;

	[InspectorNote("Exploit", "")] public bool noteExploit;
	public GameObject exploitUI;
	public UILabel exploitMessage;

	[InspectorNote("Campaign", "")] public bool noteCampaign;
	public GameObject messageStandalone;
	public UILabel messageCampaign;
	public GameObject optionCampaign;
	public GameObject optionStandalone;
	public GameObject checkmarkCampaign;
	public GameObject checkmarkStandalone;
	public bool adventureOptionsSet;
	public UIToggle toggleCampaign;
	public UIToggle toggleStandalone;

	/// <summary>
	/// Both maps go from a key index to a count (doors needing it, or sources dropping it), but
	/// CheckKeys only compares which indices are present.
	/// </summary>
	public Dictionary<int, int> keysRequired = new Dictionary<int, int>();
	public Dictionary<int, int> keysAvailable = new Dictionary<int, int>();
	/// <summary>
	/// Values read in this class are -1 (no choice yet), 0 (standalone, set by
	/// OnSetAdventureAsStandalone) and 1 (campaign, set by OnSetAdventureAsCampaign).
	/// </summary>
	public int localStateCampaign = -1; //for when there is an unassigned campaign id, this holds the user's choice of campaign or standalone

	IEnumerator BeginShow ()
	{
		// The fields, preview and checklist are filled only after these two frames, so for that
		// time they still show whatever they held before.
		yield return null;
		yield return null;

		UpdateData();

		PopulatePreview();
		// This runs after UpdateData, so the error tick set during that validation reflects
		// hasErrors as it stood before this call; the next validation picks up the new value.
		AdventureManager.inst.CheckForErrors ();

		firstPlayRoot.SetActive (false);
		rulesMessage.SetActive (false);

		// At most one notice is shown per opening, and the first-publish notice wins; clearing
		// showFirstPublish means it appears only once.
		if (UserManager.master.s.showFirstPublish)
		{
			UserManager.master.s.showFirstPublish = false;
			firstPlayButton.SetActive (false);
			firstPlayMessage.SetActive (true);
			firstPlayRoot.SetActive (true);
			StartCoroutine (ShowFirstPlayButton());
		}
		else if (GM.publishWarning)
		{
			// Back stays blocked until OnClickedContinue_Rules clears it, so the rules notice
			// can't be skipped with the back input.
			GamepadManager.inst.blockBack = true;
			Debug.Log ("Showing warning");
			GM.publishWarning = false;
			rulesButton.SetActive (false);
			rulesMessage.SetActive (true);
			rulesRoot.SetActive (true);
			StartCoroutine (ShowRulesButton());
		}
	}

	IEnumerator ShowFirstPlayButton ()
	{
		// The message stays up for five seconds before the Continue button appears and takes
		// gamepad focus.
		yield return new WaitForSeconds (5);

		firstPlayMessage.SetActive (false);
		firstPlayButton.SetActive (true);
		_container.SetCurrentControl (firstPlayKey);
	}

	IEnumerator ShowRulesButton ()
	{
		yield return new WaitForSeconds (5);

		rulesMessage.SetActive (false);
		rulesButton.SetActive (true);
		_container.SetCurrentControl (rulesKey);
	}

	public void OnClickedContinue ()
	{
		firstPlayRoot.SetActive (false);
		_container.SetCurrentControl (adventureNameKey);
	}

	public void OnClickedContinue_Rules ()
	{
		rulesRoot.SetActive (false);
		_container.SetCurrentControl (adventureNameKey);
		GamepadManager.inst.blockBack = false;
	}

	/// <summary>
	/// Fills the tag slots from the adventure's rating. With no rating or no tags, every slot gets
	/// an empty string and the no-tag message shows. Otherwise slot i gets tag i and leftover slots
	/// get null, e.g. three slots and two tags leave the third null; tags beyond the slot count are
	/// not shown.
	/// </summary>
	public void UpdateTags ()
	{
		if (AdventureManager.inst.currentAdventure.rating == null || AdventureManager.inst.currentAdventure.rating.tags.Count == 0)
		{
			for (int i = 0; i < creatorTags.Length; i++)
				creatorTags[i].SetTag (string.Empty);

			NGUITools.SetActive (noTagMesaage, true);
		}
		else
		{
			if (AdventureManager.inst.currentAdventure.rating != null)
			{
				for (int i = 0; i < creatorTags.Length; i++)
				{
					if (i < AdventureManager.inst.currentAdventure.rating.tags.Count)
					{
						creatorTags[i].SetTag (AdventureManager.inst.currentAdventure.rating.tags[i]);
					}
					else
					{
						creatorTags[i].SetTag (null);
					}
				}

			}

			NGUITools.SetActive (noTagMesaage, false);
		}
		// Validation also runs CheckTags, which creates a rating if none exists, so the tag tick
		// stays in step with the slots.
		ValidateSettings ();
	}

	public void OnPublish ()
	{
		bool validated = adventureNameField.isValid && playerNameField.isValid && LevelManager.inst.canFinishAdventure && LevelManager.inst.minEnemyKills && AdventureManager.inst.currentAdventure.diff > -1;
	}

	/// <summary>
	/// Dereferences rating directly, so it needs CheckTags (or another source) to have set it
	/// first. Tags go as one comma-joined field, e.g. ["a","b","c"] becomes "a,b,c", and the field
	/// is left out entirely when there are none.
	/// </summary>
	public void PublishTags ()
	{
		WWWForm tagData = new WWWForm ();
		tagData.AddField ("userid", UserManager.master.identifier);
		tagData.AddField ("id", AdventureManager.inst.currentAdventure.rating.id);
		if (AdventureManager.inst.currentAdventure.rating.tags.Count > 0)
		{
			string combinedTags = string.Join(",", AdventureManager.inst.currentAdventure.rating.tags.ToArray());
			tagData.AddField ("tags", combinedTags);
		}			
		// The reply goes to Tags_Complete.
		CoroutineHandler.DataConnection (tagData, "http://adventures.example/put_adventure_tags.php", Tags_Complete);
	}
	public void OnClickedTestPublish ()
	{
		// Deactivating this object means that returning to it runs OnEnable again, so BeginShow
		// refreshes the checklist after the test.
		UIControllerDisplay.inst(0).HideDisplay ();
		LevelManager.inst.TestLevel ();
		LevelManager.inst.testingForPublish = true;
		this.gameObject.SetActive (false);
	}

	public void UpdateData ()
	{
		if (UIEditorStats.inst != null)
			UIEditorStats.inst.UpdateRatio (false);
		adventureNameField.uiInput.value = AdventureManager.inst.currentAdventure.name;
		playerNameField.uiInput.value = UserManager.master.s.playername;

		if(!string.IsNullOrEmpty(AdventureManager.inst.currentAdventure.description))
			adventureDescField.uiInput.value = AdventureManager.inst.currentAdventure.description;
		else
			adventureDescField.uiInput.value = string.Empty;

		// Saved counts as true only when a local adventure has the same id as the current one.
		LevelManager.inst.hasSaved = (AdventureManager.inst.adventuresLocal.Find(p => p.id == AdventureManager.inst.currentAdventure.id) != null);

		//if we are not part of a campaign

		//standalone adventure
		if (AdventureManager.inst.currentAdventure.state == 0 && string.IsNullOrEmpty(AdventureManager.inst.currentAdventure.campaignID))
		{
			messageStandalone.SetActive (false);
			messageCampaign.cachedGameObject.SetActive (false);
			optionCampaign.SetActive (true);
			optionStandalone.SetActive (true);

			// Restores the earlier choice; a remembered campaign choice still leaves
			// adventureOptionsSet false, because a campaign adventure needs an id before it can
			// publish.
			if (localStateCampaign == 0) //last known state was standalone
				toggleStandalone.Set (true);
			else if (localStateCampaign == 1) //last known state was campaign
				toggleCampaign.Set (true);
				
			if (localStateCampaign == 0) //last known state was standalone
				adventureOptionsSet = true;
			else
				adventureOptionsSet = false;
			Debug.LogError ("Bang");
		}

		//campaign
		else if (!string.IsNullOrEmpty(AdventureManager.inst.currentAdventure.campaignID))
		{
			optionCampaign.SetActive (false);
			optionStandalone.SetActive (false);

			messageStandalone.SetActive (false);

			// The campaign is looked up by id among local campaigns only.
			Campaign cmpgn = CampaignManager.inst.localCampaigns.Find (p => p.id == AdventureManager.inst.currentAdventure.campaignID);
			if (cmpgn != null)
			{
				messageCampaign.text = string.Format ("[999999]THIS IS PART OF CAMPAIGN [FFFFFF]{0}", cmpgn.name);
				messageCampaign.cachedGameObject.SetActive (true);
				adventureOptionsSet = true;
				AdventureManager.inst.currentAdventure.campaignID = cmpgn.id;
			}
			else
			{
				// When no match is found, adventureOptionsSet keeps whatever value it already had.
				Debug.LogError ("Campaign not found!!!!!");
				Debug.Break ();
			}
		}
		//campaign missing id
		else if (AdventureManager.inst.currentAdventure.state != 0 && string.IsNullOrEmpty(AdventureManager.inst.currentAdventure.campaignID))
		{
			optionCampaign.SetActive (false);
			optionStandalone.SetActive (false);
			
			messageStandalone.SetActive (true);

			messageCampaign.cachedGameObject.SetActive (false);
			adventureOptionsSet = true;
		}
		UpdateTags ();
		ValidateSettings ();
	}

	public void ValidateSettings ()
	{
		ValidateSettingsNow ();
	}

	/// <summary>
	/// Callers can pass false to refresh the checklist without moving gamepad focus;
	/// ValidateSettings always passes true.
	/// </summary>
	public void ValidateSettingsNow (bool setControl=true)
	{
		UIEditorStats.inst.UpdateRatio (false);
		
		// Only 0 to 3 have names; any other value, including -1, shows IMPOSSIBLE with the fifth
		// colour, so difficultyColors needs at least five entries.
		switch (AdventureManager.inst.currentAdventure.diff)
		{
			case (0):
				diffMainLabel.text = "EASY";
				diffMainBack.color = difficultyColors[0];
				break;
			case (1):
				diffMainLabel.text = "MEDIUM";
				diffMainBack.color = difficultyColors[1];
				break;
			case (2):
				diffMainLabel.text = "HARD";
				diffMainBack.color = difficultyColors[2];
				break;
			case (3):
				diffMainLabel.text = "EXTREME";
				diffMainBack.color = difficultyColors[3];
				break;
			default:
				diffMainLabel.text = "IMPOSSIBLE";
				diffMainBack.color = difficultyColors[4];
				break;
		}

		// A stored user choice wins; otherwise a valid computed difficulty is used. Since
		// SetUserDiff writes back to userdiff, the computed value then persists: diff 2 with
		// userdiff -1 selects the Hard toggle and sets userdiff to 2. A userdiff above -1 must
		// also be below diffButtons.Length.
		if (AdventureManager.inst.currentAdventure.userdiff > -1)
			SetUserDiff (AdventureManager.inst.currentAdventure.userdiff);
		else if (AdventureManager.inst.currentAdventure.diff > -1 && AdventureManager.inst.currentAdventure.diff < diffButtons.Length)
			SetUserDiff (AdventureManager.inst.currentAdventure.diff);
		else
			SetUserDiff (-1);

		// A marker counts only if the current object still has a Marker component.
		bool hasExit = MarkerPlayerExit.currentExit != null && MarkerPlayerExit.currentExit.GetComponent<Marker>() != null;
		bool markerSpawn = MarkerPlayerSpawn.currentMarker != null && MarkerPlayerSpawn.currentMarker.GetComponent<Marker>() != null;
		bool keys = CheckKeys ();
		bool tags = CheckTags();


		stateAdventureTested.spriteName = LevelManager.inst.canFinishAdventure ? "icon_Tick" : "icon_Cross";
		stateEnemyKills.spriteName = LevelManager.inst.minEnemyKills ? "icon_Tick" : "icon_Cross";
		// The chest ratio tick follows the same diff > -1 test that validation uses.
		stateChestRatio.spriteName = AdventureManager.inst.currentAdventure.diff > -1 ? "icon_Tick" : "icon_Cross";


		stateSpawnMarker.spriteName = markerSpawn  ? "icon_Tick" : "icon_Cross";
		stateCompletionMarker.spriteName = hasExit  ? "icon_Tick" : "icon_Cross";
		stateSaved.spriteName = LevelManager.inst.hasSaved  ? "icon_Tick" : "icon_Cross";
		stateErrors.spriteName = !AdventureManager.inst.currentAdventure.hasErrors ? "icon_Tick" : "icon_Cross";
		stateKeys.spriteName = keys ? "icon_Tick" : "icon_Cross";
		stateTags.spriteName = tags ? "icon_Tick" : "icon_Cross";
		stateType.spriteName = adventureOptionsSet ? "icon_Tick" : "icon_Cross";

		// Gamepad up from the tags button goes to the selected difficulty key, or nowhere when no
		// toggle is on.
		tagsButton.selectOnUp = GetSelectedUserDiffKey();
		// If the object is inactive, activating it runs OnEnable, which starts BeginShow again.
		this.gameObject.SetActive (true);

		NGUITools.SetActive (exploitUI, UIEditorStats.inst.isExploit);

		// Full publish requires every checklist item plus valid name, player and description
		// fields.
		bool validated = adventureOptionsSet
			&& !UIEditorStats.inst.isExploit
			&& !AdventureManager.inst.currentAdventure.hasErrors
			&& markerSpawn && tags && keys && hasExit
			&& LevelManager.inst.canFinishAdventure
			&& LevelManager.inst.minEnemyKills
			&& AdventureManager.inst.currentAdventure.diff > -1
			&& adventureNameField.isValid 
			&& playerNameField.isValid
			&& LevelManager.inst.hasSaved
			&& adventureDescField.isValid;

		if (validated)
		{
			
			// Navigation between the tags button and the visible publish button is linked both
			// ways, so the gamepad can reach it.
			publishButton.selectOnUp = tagsButton;

			publishTestButton.gameObject.SetActive (false);
			publishButton.gameObject.SetActive (true);
			if (setControl)
				_container.SetCurrentControl (publishButton);
			tagsButton.selectOnDown = publishButton;

		}
		else if (
			adventureOptionsSet
			&& !UIEditorStats.inst.isExploit
			&& !AdventureManager.inst.currentAdventure.hasErrors
			&& AdventureManager.inst.currentAdventure.diff > -1
			&& tags && keys && markerSpawn
			&& hasExit
			&& adventureNameField.isValid 
			&& playerNameField.isValid
			&& LevelManager.inst.hasSaved
			&& adventureDescField.isValid)
		{
			publishTestButton.selectOnUp = tagsButton;
			publishTestButton.gameObject.SetActive (true);
			publishButton.gameObject.SetActive (false);
			if (setControl)
				_container.SetCurrentControl (publishTestButton);
			tagsButton.selectOnDown = publishTestButton;

		}
		else
		{
			// All links to the hidden buttons are cleared so navigation can't land on them, and
			// focus goes back to the name field.
			tagsButton.selectOnDown = null;
			publishTestButton.selectOnUp = null;
			publishButton.selectOnUp = null;

			publishTestButton.gameObject.SetActive (false);
			publishButton.gameObject.SetActive (false);
			if (setControl)
				_container.SetCurrentControl (adventureNameKey);
		}
	}
	
	public void PopulatePreview()
	{
		// LoadImage replaces the 1x1 size with the decoded image's size; point filtering keeps the
		// map pixels sharp when scaled up.
		Texture2D rawTex = new Texture2D(1,1);
		rawTex.name = "PreviewThumbnail";
		rawTex.LoadImage(LevelTools.WriteLevelMap(false));
		rawTex.filterMode = FilterMode.Point;
		rawTex.Apply ();
		adventurePreview.mainTexture = rawTex;
		adventurePreview.color = Color.white;

		// Scales the longer side to 230 and keeps the aspect ratio, e.g. a 100x50 map gives scale
		// 2.3 and a 230x115 widget.
		float maxSize = Mathf.Max (rawTex.width, rawTex.height);
		float scale = 230f / maxSize;
		adventurePreview.width = Mathf.RoundToInt (rawTex.width * scale);
		adventurePreview.height = Mathf.RoundToInt (rawTex.height * scale);
	}

	/// <summary>
	/// Passes when every required key index has at least one source; amounts are not compared, so
	/// two doors needing key 1 and one chest dropping it pass. A level with no locked doors always
	/// passes.
	/// </summary>
	bool CheckKeys ()
	{
		CountKeysRequired ();
		CountKeysAvailable ();

		foreach (int key in keysRequired.Keys)
		{
			if (!keysAvailable.ContainsKey (key))
				return false;
		}

		return true;
	}

	/// <summary>
	/// Finds or creates the adventure's rating as a side effect, adding a new one to the ratings
	/// list, so later UpdateTags and PublishTags calls see a non-null rating. Passes only with
	/// exactly three tags.
	/// </summary>
	bool CheckTags ()
	{
		if(AdventureManager.inst.currentAdventure.rating == null)
			AdventureManager.inst.currentAdventure.rating = AdventureManager.inst.ratings.Find (p => p.id == AdventureManager.inst.currentAdventure.id);
		if (AdventureManager.inst.currentAdventure.rating == null)
		{
			AdventureManager.inst.currentAdventure.rating = new AdventureRatings ();
			AdventureManager.inst.currentAdventure.rating.id = AdventureManager.inst.currentAdventure.id;
			AdventureManager.inst.ratings.Add (AdventureManager.inst.currentAdventure.rating);
		}
		return (AdventureManager.inst.currentAdventure.rating.tags.Count == 3);
	}

	void CountKeysRequired ()
	{
		Prop currentProp = null;
		keysRequired.Clear ();

		for (int i = 0; i < PropManager.inst._props.Count; i++)
		{
			currentProp = PropManager.inst._props[i];
			// A requiresKey of 0 means the door needs no key.
			if (currentProp._door != null && currentProp._door.requiresKey > 0)
			{
				if (!keysRequired.ContainsKey (currentProp._door.requiresKey))
				{
					keysRequired.Add (currentProp._door.requiresKey, 1);
				}
				else
				{
					keysRequired[currentProp._door.requiresKey] ++;
				}
			}
		}

	}	

	/// <summary>
	/// Sources are key chests, props with an attached key and enemies that drop one. Because of the
	/// else-if, a prop with a chest is never checked for an attached key. A chest entry under index
	/// 0 never matters, since required indices are above 0.
	/// </summary>
	void CountKeysAvailable ()
	{

		Prop currentProp = null;
		EnemyMarker currentEnemy = null;

		keysAvailable.Clear ();

		for (int i = 0; i < PropManager.inst._props.Count; i++)
		{
			currentProp = PropManager.inst._props[i];
			if (currentProp.attachedChest != null)
			{				
				if (currentProp.attachedChest.chestType == ChestType.Key)
				{
					if (!keysAvailable.ContainsKey (currentProp.attachedChest.dropsKey))
					{
						keysAvailable.Add (currentProp.attachedChest.dropsKey, 1);
					}
					else
					{
						keysAvailable[currentProp.attachedChest.dropsKey] ++;
					}
				}
			}
			else if (currentProp.attackedKey != null)
			{				
				if (!keysAvailable.ContainsKey((int)currentProp.attackedKey.keyIndex))
				{
					keysAvailable.Add ((int)currentProp.attackedKey.keyIndex, 1);
				}
				else
				{
					keysAvailable[(int)currentProp.attackedKey.keyIndex] ++;
				}
			}
		}

		for (int i = 0; i < EnemyManager.inst.enemyMarkers.Count; i++)
		{
			currentEnemy = EnemyManager.inst.enemyMarkers[i];
			if (currentEnemy.enemyData.dropsKey > 0)
			{
				if (!keysAvailable.ContainsKey (currentEnemy.enemyData.dropsKey))
				{
					keysAvailable.Add (currentEnemy.enemyData.dropsKey, 1);
				}
				else
				{
					keysAvailable[currentEnemy.enemyData.dropsKey] ++;
				}
			}
		}
	}

	/// <summary>
	/// A value above -1 switches on that toggle and must be a valid index; -1 switches every toggle
	/// off. Either way the value is stored as userdiff.
	/// </summary>
	void SetUserDiff (int diff)
	{
		if (diff > -1)
			diffButtons[diff].value = true;
		else
		{
			for (int i = 0; i < diffButtons.Length; i++)
				diffButtons[i].value = false;
		}
		AdventureManager.inst.currentAdventure.userdiff = diff;
	}

	/// <summary>
	/// When several toggles are on, the highest index wins; when none is on, userdiff keeps its
	/// value.
	/// </summary>
	public void OnSetUserDiff ()
	{
		for (int i = 0; i < diffButtons.Length; i++)
		{
			if (diffButtons[i].value)
				AdventureManager.inst.currentAdventure.userdiff = i;
		}
	}

	public void SetUserDiff_Easy ()
	{
		SetUserDiff (0);
	}

	public void SetUserDiff_Medium ()
	{
		SetUserDiff(1);
	}

	public void SetUserDiff_Hard ()
	{
		SetUserDiff(2);
	}

	public void SetUserDiff_Extreme ()
	{
		SetUserDiff(3);
	}

	public void OnB ()
	{
		LevelManager.inst.currentEditMode = EditModes.None;
	}

	/// <summary>
	/// Needs at least four toggles; the first one that is on is mapped to its navigation key.
	/// </summary>
	UIControllerKeys GetSelectedUserDiffKey ()
	{
		if (diffButtons[0].value)
			return diffEasy;
		if (diffButtons[1].value)
			return diffMedium;
		if (diffButtons[2].value)
			return diffHard;
		if (diffButtons[3].value)
			return diffExtreme;
		return null;
	}

	public void Tags_Complete (string data, bool success)
	{
		// Failures are only logged; nothing is retried and success needs no handling.
		if (!success)
			Debug.LogError ("error: " + data);
	}

	public void OnSetAdventureAsStandalone ()
	{
		checkmarkStandalone.SetActive (true);
		checkmarkCampaign.SetActive (false);
		// Standalone is valid straight away, and localStateCampaign 0 makes UpdateData restore
		// this choice next time.
		adventureOptionsSet = true;
		localStateCampaign = 0;
		ValidateSettings ();
	}

	public void OnSetAdventureAsCampaign ()
	{
		// With a campaign id already set this does nothing. Without one, both checkmarks clear and
		// the type stays unset, so publishing stays blocked until an id is assigned.
		if (string.IsNullOrEmpty (AdventureManager.inst.currentAdventure.campaignID))
		{
			checkmarkStandalone.SetActive (false);
			checkmarkCampaign.SetActive (false);
			adventureOptionsSet = false;
			localStateCampaign = 1;
			ValidateSettings ();
			UIAlertBox.inst.Populate ("YOU WILL NEED TO ASSIGN THIS ADVENTURE TO A CAMPAIGN BEFORE YOU CAN PUBLISH IT!\n\nYOU CAN DO THAT IN THE CAMPAIGNS MENU!"
			                               , string.Empty, "OK", null, "IMPORTANT!", true, 0);
		}

	}
}
