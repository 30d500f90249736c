/*
 * Keeps a floating info panel beside the current map marker, re-projecting the marker's world
 * position into UI space every frame. Info, Contextmenu and the two Populate coroutines each
 * activate one of panels[0..2] and hide the other two. lastAdventure and lastCampaign hold what
 * the detail view last rendered: Populate skips a repeat of the same object, and Info and
 * Contextmenu clear both so that the next Populate rebuilds. The current input mode decides which
 * hint icons, controller glyphs and keyboard options are visible.
 */
using UnityEngine;
using System.Collections;

public class UIMapInfo : MonoBehaviour {
	[InspectorNote("Cached Stuff", "")]
	public bool noteCache;
	public Transform _root;
	public Camera _camera, uiCamera;
	public GameObject[] panels;
	public GameObject[] input;
	public GameObject[] inputGallery;
	public UIGamepadIconSwitcherForce[] controllerIcons;

	[InspectorNote("Adventure Data", "")]
	public bool noteData;
	public UILabel labelAdventure, labelCreator, labelDescription, labelStats, labelDiff;
	public UISprite[] objectives;
	public UISprite back;
	public GameObject[] rating;
	public GameObject reported;
	public GameObject[] ugcBadge;
	public GameObject iconNewVersion, iconFav;
	public Color objectiveOff, objectiveOn;
	public GameObject diffOptionAdventure, diffOptionInfo;
	public GameObject[] diffOptionKB;
	public UIWidget extrasAnchor;

	[InspectorNote("Context Menu", "")]
	public bool noteContext;
	public UIContainer container;
	public GameObject menuCloseButton;
	public UIControllerKeys firstMenuButton, deleteButton, filtersButton, moveButton, favCreatorButton;
	public UILabel favCreatorButtonLabel;
	public UIControllerKeys favButton;
	public UILabel favButtonLabel;
	public UIWidget[] galleryUI;

	[InspectorNote("Adventure Tags", "")]
	public bool noteTags;
	public GameObject[] tagGO;
	public UILabel[] tags;
	public GameObject rootTags;
	public GameObject rewardUI;
	/// <summary>
	/// Scratch vector that carries the marker position from world space through screen space into
	/// UI space.
	/// </summary>
	Vector3 pos;


	[InspectorNote("Controls", "")]
	public bool noteControls;
	public GameObject[] icons;
	/// <summary>
	/// Latch so that icons[0]/icons[1] are set once; each Populate coroutine resets it, so the next
	/// Position call re-syncs them to the input mode.
	/// </summary>
	bool setControlType;

	[InspectorNote("Campaign Changes", "")]
	public bool noteCampaigns;
	public UILabel[] playAdventureLabels;
	public UILabel yourAdventureTag;
	public UIWidget helpBack;
	public Color helpBackColorAdventure, helpBackColorCampaign;







	void OnEnable() {
		// Snaps into place rather than lerping, so the panel does not slide in from wherever it
		// was last shown.
		Position(true);
	}

	void Update() {
		Position(false);
	}

	void SetControllericons() {
		if(controllerIcons != null && controllerIcons.Length > 0) {
			// The brand index is looked up once and passed to every switcher, so all glyphs match
			// the character's controller.
			int i = IC.inst.GetControllerBrand(GM.theCharacter.controllerID);
			for(int c = 0; c < controllerIcons.Length; c ++) {
				controllerIcons[c].ShowIcon(i);
			}
		}

		UpdateControllerIcons();
	}

	void UpdateControllerIcons() {
		// Controller glyphs are visible only in controller mode, and the keyboard difficulty
		// options only in mouse mode.
		for(int c = 0; c < controllerIcons.Length; c ++) {
			controllerIcons[c].Show(GM.theCharacter.inputMode == InputMode.Controller);
		}
		
		for(int c = 0; c < diffOptionKB.Length; c ++) {
			diffOptionKB[c].SetActive(GM.theCharacter.inputMode == InputMode.Mouse);
		}
	}



	void Position(bool instant) {
		// Does nothing until a marker and a character exist, so the panel keeps its last position
		// while nothing is hovered.
		if(MapManager.inst != null && MapManager.inst.currentMarker != null && GM.theCharacter != null) {
			pos = MapManager.inst.currentMarker._transform.position;
			// The 2.5-unit offset on x and z places the panel diagonally beside the marker instead
			// of on top of it.
			pos.x += 2.5f;
			pos.z += 2.5f;

			pos = _camera.WorldToScreenPoint(pos);
			pos = uiCamera.ScreenToWorldPoint(pos);
			// Flattens the result onto the UI plane so the depth value from the world projection
			// does not carry over.
			pos.z = 0f;

			if(instant) _root.position = pos;
			else _root.position = Vector3.Lerp(_root.position, pos, Time.deltaTime * 20f);

			if(!setControlType) {
				setControlType = true;
				NGUITools.SetActive(icons[0], GM.theCharacter.inputMode == InputMode.Controller);
				NGUITools.SetActive(icons[1], GM.theCharacter.inputMode == InputMode.Mouse);
			}
		}
	}





	// show info panel

	public void Info() {
		// Cleared because this view replaces the detail panel, so the next Populate call must
		// rebuild even for the same item.
		lastAdventure = null;
		lastCampaign = null;

		NGUITools.SetActive(panels[1], true);
		NGUITools.SetActive(panels[0], false);
		NGUITools.SetActive(panels[2], false);

		NGUITools.SetActive(input[0], GM.theCharacter.inputMode == InputMode.Mouse);
		NGUITools.SetActive(input[1], GM.theCharacter.inputMode == InputMode.Controller);

		// Gallery navigation hints appear only when the map holds more than one adventure.
		NGUITools.SetActive(inputGallery[0], AdventureManager.inst.adventuresMap.Count > 1);
		NGUITools.SetActive(inputGallery[1], AdventureManager.inst.adventuresMap.Count > 1);

		// The difficulty option appears only after more than one tutorial has been played.
		diffOptionInfo.SetActive(UserManager.master.s.playedTutorials > 1);
		
		SetControllericons();
	}



	// show menu

	public void Contextmenu() {
		lastAdventure = null;
		lastCampaign = null;

		NGUITools.SetActive(panels[0], false);
		NGUITools.SetActive(panels[1], false);
		NGUITools.SetActive(panels[2], true);
		NGUITools.SetActive(menuCloseButton, GM.theCharacter.inputMode == InputMode.Mouse);
		// Hands gamepad navigation to the context menu's container.
		GamepadManager.inst.SetUIContainer(container, false);

		bool descEdit = false;
		bool mine = false;

		// With no current marker, the buttons and labels keep whatever state the previous call
		// left.
		if(MapManager.inst.currentMarker != null) {
			if(MapManager.inst.currentMarker._adventure != null) {
				// descEdit is true when the creator id equals the hard-coded id or the user's own
				// identifier; such items cannot be deleted or have their creator followed.
				descEdit = (MapManager.inst.currentMarker._adventure.creatorid == "SOLLERIO" || MapManager.inst.currentMarker._adventure.creatorid == UserManager.master.identifier);
				mine = true;

				favButtonLabel.text = (UserManager.master.s.favouriteAdventures.Contains(MapManager.inst.currentMarker._adventure.id) ? "REMOVE AS FAVOURITE" : "ADD AS FAVOURITE");
				favButton.SetDisabled(false);

				if(descEdit) {
					favCreatorButtonLabel.text = "CREATOR FAVOURITES N/A";
					favCreatorButton.SetDisabled(true);
				} else {
					favCreatorButtonLabel.text = (UserManager.master.s.favouriteCreators.Contains(MapManager.inst.currentMarker._adventure.creatorid) ? "UN-FOLLOW CREATOR" : "FOLLOW CREATOR");
					favCreatorButton.SetDisabled(false);
				}
			} else if(MapManager.inst.currentMarker._campaign != null) {
				descEdit = (MapManager.inst.currentMarker._campaign.creatorid == "SOLLERIO" || MapManager.inst.currentMarker._campaign.creatorid == UserManager.master.identifier);
				mine = true;

				favButtonLabel.text = "FAVOURITES N/A";
				favButton.SetDisabled(true);
			
				if(descEdit) {
					favCreatorButtonLabel.text = "FOLLOW CREATOR N/A";
					favCreatorButton.SetDisabled(true);
					// For campaigns, initial focus goes to filters when delete is disabled and to
					// delete otherwise; the adventure branch leaves focus where it is.
					container.SetCurrentControl(filtersButton);
				} else {
					favCreatorButtonLabel.text = (UserManager.master.s.favouriteCreators.Contains(MapManager.inst.currentMarker._campaign.creatorid) ? "UN-FOLLOW CREATOR" : "FOLLOW CREATOR");
					favCreatorButton.SetDisabled(false);
					container.SetCurrentControl(deleteButton);
				}
			}

			deleteButton.SetDisabled(descEdit);
			// mine is set in both branches, so SetState receives false whenever the marker holds
			// an adventure or a campaign, and true only for a marker holding neither.
			moveButton.SetState(!mine);
		}
	}

	public void ContextmenuClose() {
		MenuManager.inst.showingContextMenu = false;
		// Re-applies the marker's hover state and refreshes the controller help now that the menu
		// is gone.
		if(MapManager.inst.currentMarker != null) MapManager.inst.currentMarker.OnHover(true);
		MenuManager.inst.UpdateControllerHelp(true);
		NGUITools.SetActive(panels[2], false);
	}

	public void SetFavouriteState() {
		if(MapManager.inst.currentMarker != null) {
			// Only adventures carry favourites; the label reflects the list after it has changed,
			// and the menu then closes.
			if(MapManager.inst.currentMarker._adventure != null) favButtonLabel.text = (UserManager.master.s.favouriteAdventures.Contains(MapManager.inst.currentMarker._adventure.id) ? "REMOVE AS FAVOURITE" : "ADD AS FAVOURITE");
		}
		ContextmenuClose();
	}

	public void SetFavouriteCreatorState() {
		if(MapManager.inst.currentMarker != null) {
			// Refreshes favButtonLabel for the marker's adventure or campaign, then closes the
			// menu.
			if(MapManager.inst.currentMarker._adventure != null) favButtonLabel.text = (UserManager.master.s.favouriteCreators.Contains(MapManager.inst.currentMarker._adventure.id) ? "REMOVE CREATOR AS FAV" : "ADD CREATOR AS FAV");
			else if(MapManager.inst.currentMarker._campaign != null) favButtonLabel.text = (UserManager.master.s.favouriteCreators.Contains(MapManager.inst.currentMarker._campaign.id) ? "REMOVE CREATOR AS FAV" : "ADD CREATOR AS FAV");
		}
		ContextmenuClose();
	}



	// show info panel

	Adventure lastAdventure;
	Campaign lastCampaign;

	public void Populate(Adventure a) {
		// Clearing lastCampaign means a later switch back to a campaign is not skipped.
		if(lastAdventure != a) {
			lastAdventure = a;
			lastCampaign = null;
			StartCoroutine(PopulateAdventure_Now(a));
		}
	}

	IEnumerator PopulateAdventure_Now(Adventure a) {
		// Work starts one frame later; earlier coroutines are not stopped, so two calls in quick
		// succession both run to completion.
		yield return null;

		panels[1].SetActive(false);
		panels[0].SetActive(true);
		panels[2].SetActive(false);

		diffOptionAdventure.SetActive(UserManager.master.s.playedTutorials > 1);
		SetControllericons();

		playAdventureLabels[0].text = "PLAY\nADVENTURE";
		playAdventureLabels[1].text = "PLAY\nADVENTURE";
		bool adventuresOnMap = AdventureManager.inst.adventuresMap.Count > 1;
		// Dims the gallery arrows to 20% when there is nothing else to browse.
		galleryUI[0].alpha = adventuresOnMap ? 1f : 0.2f;
		galleryUI[1].alpha = adventuresOnMap ? 1f : 0.2f;
		helpBack.color = helpBackColorAdventure;
		yourAdventureTag.text = "YOUR ADVENTURE";

		setControlType = false;
		rewardUI.SetActive(a != null && a.rewards);
		// Tags are hidden up front and re-enabled only from rating data, so tags from a previous
		// adventure never linger.
		for(int t = 0; t < 3; t ++) NGUITools.SetActive(tagGO[t], false);

		if(a != null) {
			labelDescription.text = a.description.ToUpper();
			// MarkAsChanged flags the label for a rebuild, and waiting a frame lets it take its
			// new size before extrasAnchor re-anchors against it.
			labelDescription.MarkAsChanged();
			yield return null;
			extrasAnchor.UpdateAnchors();
			yield return null;
			labelAdventure.text = a.name.ToUpper();
			labelCreator.text = string.Format("by {0}", a.creator.ToUpper());
			// A value of -1 means no difficulty; otherwise the value is cast to the enum and
			// formatted, printing the member name (or the number if undefined).
			if(a.actualDiff > -1) labelDiff.text = string.Format("[aaaaaa]DIFFICULTY [ffffff]{0}", (AdventureDifficulty)a.actualDiff);
			else labelDiff.text = "[aaaaaa]DIFFICULTY [ffffff]N/A";

			bool ugc = (a.creatorid != "SOLLERIO");
			bool tutorial = a.id == "d7e455c85cdb6937-22f1d8965f3f5c08" || a.id == "7e61c7e9c4e49328-25ce3b17ce40c3e2";
			bool own = a.creatorid == UserManager.master.identifier;

			// Badge 0 marks other players' content, badge 1 the user's own, and badge 2 the two
			// hard-coded tutorial ids.
			ugcBadge[0].SetActive(ugc && !own);
			ugcBadge[1].SetActive(own);
			ugcBadge[2].SetActive(tutorial);

			iconNewVersion.SetActive(a.isNew);
			bool isFav = UserManager.master.s.favouriteAdventures.Contains(a.id);
			iconFav.SetActive(isFav);
			// When the new-version icon shows, the favourite icon moves 18 units lower to sit
			// beneath it.
			iconFav.transform.localPosition = (a.isNew ? new Vector3(0f, -68f, 0f) : new Vector3(0f, -50f, 0f));

			// 44 units base plus 18 for each extra icon row: new and favourite gives 80, favourite
			// alone 62.
			back.height = 44;
			if(a.isNew) back.height += 18;
			if(isFav) back.height += 18;

			// Cached on the adventure on first use; if Find returns null, the lookup repeats on
			// the next populate.
			if(a.rating == null) a.rating = AdventureManager.inst.ratings.Find(p => p.id == a.id);

			if(a.rating != null) {
				// The blocked text replaces the completion text whenever reported is non-negative.
				if(a.reported > -1) labelStats.text = string.Format("[ff3333]COMMUNITY BLOCKED");
				else labelStats.text = string.Format("[aaaaaa]COMPLETED [ffffff]{0}", a.complete > 0 ? "YES" : "NO");
				// A current report hides all like icons; otherwise current_like of 1, -1 or -2
				// selects rating[0], [1] or [2], and any other value shows none.
				if(a.rating.current_report > -1) {
					rating[0].SetActive(false);
					rating[1].SetActive(false);
					rating[2].SetActive(false);
					reported.SetActive(true);
				} else {
					rating[0].SetActive(a.rating.current_like == 1);
					rating[1].SetActive(a.rating.current_like == -1);
					rating[2].SetActive(a.rating.current_like == -2);
					reported.SetActive(false);
				}


				// At most three tags are shown; extra tags are ignored, and with none the earlier
				// hide stays in effect.
				if(a.rating.tags.Count > 0) {
					for(int t = 0; t < 3; t ++) {
						if(t < a.rating.tags.Count) {
							tags[t].text = a.rating.tags[t];
							tagGO[t].SetActive(true);
						} else
							tagGO[t].SetActive(false);
					}
				}
			} else {
				rating[0].SetActive(false);
				rating[1].SetActive(false);
				rating[2].SetActive(false);
				reported.SetActive(false);

				if(a.reported > -1) labelStats.text = string.Format("[ff3333]COMMUNITY BLOCKED");
				else labelStats.text = "[aaaaaa]COMPLETED [ffffff]NO";

				for(int t = 0; t < 3; t ++) tagGO[t].SetActive(false);
			}
		}
	}










	public void Populate(Campaign c) {
		// Mirrors the adventure overload; clearing lastAdventure lets a later adventure
		// repopulate.
		if(lastCampaign != c) {
			lastCampaign = c;
			lastAdventure = null;
			StartCoroutine(PopulateCampaign_Now(c));
		}
	}

	IEnumerator PopulateCampaign_Now(Campaign a) {
		yield return null;

		NGUITools.SetActive(panels[1], false);
		NGUITools.SetActive(panels[0], true);
		NGUITools.SetActive(panels[2], false);

		diffOptionAdventure.SetActive(UserManager.master.s.playedTutorials > 1);
		SetControllericons();

		playAdventureLabels[0].text = "PLAY\nCAMPAIGN";
		playAdventureLabels[1].text = "PLAY\nCAMPAIGN";
		bool adventuresOnMap = AdventureManager.inst.adventuresMap.Count > 1;
		galleryUI[0].alpha = adventuresOnMap ? 1f : 0.2f;
		galleryUI[1].alpha = adventuresOnMap ? 1f : 0.2f;
		helpBack.color = helpBackColorCampaign;
		yourAdventureTag.text = "YOUR CAMPAIGN";

		setControlType = false;
		// Campaigns never show the reward widget, the favourite icon or tags.
		rewardUI.SetActive(false);
		for(int t = 0; t < 3; t ++) NGUITools.SetActive(tagGO[t], false);

		if(a != null) {
			labelDescription.text = a.description.ToUpper();
			labelDescription.MarkAsChanged();
			yield return null;
			labelAdventure.text = a.name.ToUpper();
			labelCreator.text = string.Format("by {0}", a.creator.ToUpper());
			if(a.diff > -1) labelDiff.text = string.Format("[aaaaaa]DIFFICULTY [ffffff]{0}", (AdventureDifficulty)a.diff);
			else labelDiff.text = "[aaaaaa]DIFFICULTY [ffffff]N/A";

			bool ugc = (a.creatorid != "SOLLERIO");
			bool tutorial = false;
			bool own = a.creatorid == UserManager.master.identifier;

			NGUITools.SetActive(ugcBadge[0], ugc && !own);
			NGUITools.SetActive(ugcBadge[1], own);
			NGUITools.SetActive(ugcBadge[2], tutorial);

			NGUITools.SetActive(iconNewVersion, a.isNew);
			NGUITools.SetActive(iconFav, false);

			back.height = 44;
			// Only the new-version row can enlarge the back for campaigns, because the favourite
			// icon stays hidden.
			if(a.isNew) back.height += 18;

			// Blocked takes precedence, then full completion; otherwise best progress over the
			// adventure count, e.g. "2/5".
			if(a.reported > -1) labelStats.text = string.Format("[ff3333]COMMUNITY BLOCKED");
			else if(a.progress.complete) labelStats.text = "[aaaaaa]COMPLETED [ffffff]YES";
			else labelStats.text = string.Format("[aaaaaa]COMPLETED [ffffff]{0}/{1}", a.progress.adventureBest, a.adventures.Count);

			NGUITools.SetActive(rating[0], false);
			NGUITools.SetActive(rating[1], false);
			NGUITools.SetActive(rating[2], false);
			NGUITools.SetActive(reported, false);
			for(int t = 0; t < 3; t ++) NGUITools.SetActive(tagGO[t], false);
		}
	}
}
