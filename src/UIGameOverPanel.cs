/*
 * Drives the end-of-adventure screen. Toggle(true) fills in rewards, per-player and total stats,
 * creator info, rating and favourite controls and the exit, replay and next-adventure buttons. It
 * picks the layout from the online role, whether the run succeeded and whether the current user
 * may rate, then starts AnimateIn to reveal the earned, stats and buttons panels one after
 * another. Input set blocked in Toggle is released only at the end of AnimateIn. The click
 * handlers act on AdventureManager's current adventure and the master user's favourite lists, send
 * per-player stats, save campaign progress and load the next scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIGameOverPanel : MonoBehaviour {

	public GameObject root;
	public UIContainer container;

	/// <summary>
	/// Per-player rows; the code fills one per character and hides the rest up to index 3, so it
	/// expects four entries.
	/// </summary>
	public UIGameOverCharacterStat[] characterStats;
	/// <summary>
	/// Summed row, shown only when more than one character played.
	/// </summary>
	public UIGameOverCharacterStat characterStatsTotal;
	public UILabel headerLabel;
	public UILabel infoLabel;
	public GameObject earnedRoot;

	public GameObject closeButton;
	public GameObject replayButton;
	public GameObject nextAdventureButton;

	public UIControllerKeys closeButtonKey;
	public UILabel closeButtonLabel;

	public GameObject waitingMessage;
	
	[InspectorNote("Rewards", "")]
	public bool noteRewards;
	/// <summary>
	/// Re-laid out after the reward entries are switched on or off, so only the visible ones are
	/// spaced.
	/// </summary>
	public UITableCentre table;
	public GameObject rewardScrolls;
	public UILabel rewardScrollsValue;
	public GameObject rewardKeys;
	public UILabel rewardKeysValue;
	public GameObject rewardGold;
	public UILabel rewardGoldValue;
	public GameObject rewardInventory;
	public UILabel rewardInventoryValue;
	public GameObject rewardsNone;

	[InspectorNote("Ratings", "")]
	public bool noteRatings;
	public GameObject ratingsRoot;
	public Transform ratingsOffset;
	public UIControllerKeys rateGood;
	public UIControllerKeys rateBad;
	public UIControllerKeys rateNeutral;
	public UIControllerKeys rateReport;
	public UIControllerKeys rateComment;
	public UISprite thumbsUp;
	public UISprite thumbsDown;
	public UISprite thumbsNeutral;
	public Color colorGood;
	public Color colorBad;
	public Color colorNeutral;
	/// <summary>
	/// Its height is set to 125 when the rating, favourite and tag controls can appear, and to 42
	/// when they cannot.
	/// </summary>
	public UISprite adventureBack;

	[InspectorNote("Favourites", "")]
	public bool noteFavourites;
	public GameObject favouriteButton;
	public UILabel labelFavourites;
	public UILabel labelFavouriteAdventure;
	public UIControllerKeys buttonFavourites;
	public UIControllerKeys buttonFavouriteAdventure;

	public UILabel creatorInfo;
	/// <summary>
	/// Index 0 is shown when the current user made the adventure, index 1 for any other creator
	/// except the fixed id checked in Toggle.
	/// </summary>
	public GameObject[] ugcInfo;

	[InspectorNote("Tags", "")]
	public bool noteTags;
	public GameObject tagsButton;
	public UIControllerKeys buttonTags;
	public UILabel tagHeading;
	/// <summary>
	/// Keeps FlashTagHeading looping while true; nothing in this class sets it back to false.
	/// </summary>
	public bool flashingHeading;

	[InspectorNote("Animation", "")]
	public bool noteAnimation;
	public UIPanel statsPanel;
	public UIPanel earnedPanel;
	public UIPanel buttonsPanel;
	public UIWidget earnedBackBottom;
	public Transform earnedTop;
	public UIWidget statsBackBottom;
	public Transform statsTop;
	/// <summary>
	/// Set true by AnimateIn about 4.1 seconds after it starts, once the buttons panel has faded
	/// in.
	/// </summary>
	public bool isReady;

	public GameObject priorityQueueButton;

	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened panel.
	/// </summary>
	static public UIGameOverPanel inst = null;
	/// <summary>
	/// Set by the first UpdateRating and never cleared here, so after one rating all three rate
	/// buttons stay disabled for this component's lifetime.
	/// </summary>
	private bool ratingset = false;
	 
	/// <summary>
	/// Puts the panel into its collapsed start layout: all three panels transparent and the
	/// backgrounds at heights 53 and 28, which AnimateIn later grows to 120 and 210.
	/// </summary>
	private void Awake() {
		inst = this;

		if (earnedPanel != null)
			earnedPanel.alpha = 0;

		earnedTop.localPosition = new Vector3(0, 490, 0);
		earnedBackBottom.height = 53;

		statsTop.localPosition = Vector3.zero;
		statsBackBottom.height = 28;
		
		statsPanel.alpha = 0;
		buttonsPanel.alpha = 0;
	}

	/// <summary>
	/// Pulses the tag heading between grey and white each frame; PingPong(Time.time * 2, 1) runs 0
	/// to 1 and back once a second, so at 0.25 s the colour is halfway.
	/// </summary>
	IEnumerator FlashTagHeading() {
		flashingHeading = true;

		while (flashingHeading) {
			yield return null;
			tagHeading.color = Color.Lerp(Color.grey, Color.white, Mathf.PingPong(Time.time * 2, 1));
		}
	}

	/// <summary>
	/// Shows or hides the panel. Showing does all layout and bookkeeping in one pass: rewards,
	/// focus, creator line, tags, role-specific buttons, stats, campaign progress and saving, then
	/// the intro animation. Hiding only deactivates the root and releases the input and back-button
	/// blocks.
	/// </summary>
	public void Toggle(bool state) {
		Debug.Log("Toggle game over: " + state);

		root.SetActive(state);
		// Blocks game input while shown; AnimateIn clears this again once its sequence ends.
		IC.inst.BlockInput = state;

		if (state) {
			if (GM.theCharacter.inputMode == InputMode.Mouse) 
				Cursor.visible = true;

			// Runs before the layout branches below, which read rating.current_like and
			// current_report; SetRating guarantees the rating object exists.
			SetRating();

			// Restores normal time so the WaitForSeconds delays in AnimateIn run even if the game
			// was slowed or paused.
			Time.timeScale = 1;

			if (MarkerPlayerExit.currentExit != null)
				MarkerPlayerExit.currentExit._audio.Stop();

			if (CameraManager.inst.isSplitscreen)
				CameraManager.inst.SetSingleScreen();

			UIKeyManager.inst.Show(false);

			foreach (Character c in GM.theCharacters) {
				if (c.cameraID > -1) {
					UIPanelPlayerStatsDetails.statsPanels[c.cameraID].ToggleDisplay(false);
					UISecondaryAttack.inst[c.cameraID].Show(false);
				}
			}

			// Tracks whether any reward line is visible; if none is, the "no rewards" entry is
			// shown instead.
			bool earned = false;
			if (LevelManager.inst.completedSuccessfully) {
				if (GM.theCharacter.tempPlayerStats.gold > 0) {
					rewardGoldValue.text = string.Format("[aaaaaa]+[ffffff]{0}", GM.theCharacter.tempPlayerStats.gold);
					NGUITools.SetActive(rewardGold, true);
					earned = true;
				} else
					NGUITools.SetActive(rewardGold, false);

				// The scroll reward appears only when the adventure's complete count is still 0.
				if (AdventureManager.inst.currentAdventure.complete == 0 && LevelManager.inst.completedSuccessfully) {
					rewardScrollsValue.text = string.Format("[aaaaaa]+[ffffff]{0}", "1");
					NGUITools.SetActive(rewardScrolls, true);
					earned = true;
				} else
					NGUITools.SetActive(rewardScrolls, false);

				// Key and inventory rewards are always hidden on this screen.
				NGUITools.SetActive(rewardKeys, false);
				NGUITools.SetActive(rewardInventory, false);

				table.Reposition(0);
				NGUITools.SetActive(rewardsNone, !earned);
			}

			if (!container.hasFocus)
				GamepadManager.inst.SetUIContainer(container, false);

			// Stats sent by the author or by the "SOLLERIO" creator id are flagged in SendStats,
			// and neither can be rated, followed or tagged here.
			bool authored = AdventureManager.inst.currentAdventure.creatorid == UserManager.master.identifier;
			// Rating, following and tagging are offered only when this is false for both the
			// current user and the fixed creator id.
			bool canRate = !authored && AdventureManager.inst.currentAdventure.creatorid != "SOLLERIO";
			// The queue button appears only for someone else's community adventure played outside
			// a campaign, that is, with an empty campaignID.
			priorityQueueButton.SetActive(!authored && GM.isCommunity && string.IsNullOrEmpty(AdventureManager.inst.currentAdventure.campaignID));

			if (!canRate) {
				adventureBack.height = 42;
			} else {
				bool isFav = UserManager.master.s.favouriteCreators.Contains(AdventureManager.inst.currentAdventure.creatorid);

				if (isFav)
					labelFavourites.text = "UN-FOLLOW\nCREATOR";
				else
					labelFavourites.text = "FOLLOW\nCREATOR";

				isFav = UserManager.master.s.favouriteAdventures.Contains(AdventureManager.inst.currentAdventure.id);

				if (isFav)
					labelFavouriteAdventure.text = "UN-MARK AS\nFAVOURITE";
				else
					labelFavouriteAdventure.text = "MARK AS\nFAVOURITE";

				// Gamepad "up" from the close button goes to the tags button, which is only
				// reachable in this layout.
				closeButtonKey.selectOnUp = buttonTags;

				adventureBack.height = 125;
			}

			if (authored) {
				creatorInfo.text = string.Format("[ffffff]{0} [999999]BY [ffffff]YOU   [999999]DIFFICULTY [ffffff]{1}", AdventureManager.inst.currentAdventure.name, ((AdventureDifficulty)AdventureManager.inst.currentAdventure.actualDiff).ToString().ToUpper());
				NGUITools.SetActive(ugcInfo[0], true);
				NGUITools.SetActive(ugcInfo[1], false);
			} else if (AdventureManager.inst.currentAdventure.creatorid == "SOLLERIO") {
				creatorInfo.text = string.Format("[ffffff]{0} [999999]BY [ffffff]NORTHWIND GAMES   [999999]DIFFICULTY [ffffff]{1}", AdventureManager.inst.currentAdventure.name, ((AdventureDifficulty)AdventureManager.inst.currentAdventure.actualDiff).ToString().ToUpper());
				NGUITools.SetActive(ugcInfo[0], false);
				NGUITools.SetActive(ugcInfo[1], false);
			} else {
				creatorInfo.text = string.Format("[ffffff]{0} [999999]BY [ffffff]{1}   [999999]DIFFICULTY [ffffff]{2}", AdventureManager.inst.currentAdventure.name,
				                                 AdventureManager.inst.currentAdventure.creator, ((AdventureDifficulty)AdventureManager.inst.currentAdventure.actualDiff).ToString().ToUpper());
				NGUITools.SetActive(ugcInfo[0], false);
				NGUITools.SetActive(ugcInfo[1], true);
			}

			// An adventure with tags shows their count in flat grey; with none it invites tagging
			// and starts the flashing coroutine.
			if (AdventureManager.inst.currentAdventure.rating.tags.Count > 0) {
				tagHeading.text = string.Format("{0} TAGS", AdventureManager.inst.currentAdventure.rating.tags.Count);
				tagHeading.color = new Color(0.65f, 0.65f, 0.65f, 1);
			} else {
				tagHeading.text = "TAG THIS ADVENTURE?";
				StartCoroutine(FlashTagHeading());
			}

			replayButton.SetActive(false);
			closeButton.transform.localPosition = Vector3.zero;

			// Only this flag decides the replay button below. Both online branches and every
			// successful run clear it, so replay is offered only for a failed offline run.
			bool created = true;

			// The host sees "TAKE PARTY HOME" and the rating flow, because only the host can
			// leave; see the early return in OnClickedExitToMenu.
			if (NM.inst.isOnlineGame && PhotonNetwork.isMasterClient) {
				created = false;
				NGUITools.SetActive(waitingMessage, false);
				closeButtonLabel.text = "TAKE PARTY HOME";
				replayButton.SetActive(false);
				
				if (canRate) {
					// A current_like of 0 means no rating yet. The panel then shows only the three
					// rate buttons and hides close, so the player must rate before leaving; the
					// rate handlers bring close back.
					if (AdventureManager.inst.currentAdventure.rating.current_like == 0) {
						// A current_report of -1 keeps the report button, so the row stays
						// centred; otherwise it shifts 25 units right to fill the gap.
						if (AdventureManager.inst.currentAdventure.rating.current_report == -1)
							ratingsOffset.localPosition = Vector3.zero;
						else
							ratingsOffset.localPosition = new Vector3(25, 0, 0);

						NGUITools.SetActive(closeButton, false);
						nextAdventureButton.SetActive(false);
						NGUITools.SetActive(ratingsRoot, true);
						NGUITools.SetActive(favouriteButton, false);
						NGUITools.SetActive(tagsButton, false);
						NGUITools.SetActive(rateReport.gameObject, false);
						NGUITools.SetActive(rateComment.gameObject, false);
						container.SetCurrentControl(rateGood);
					} else {
						ratingsOffset.localPosition = Vector3.zero;
						NGUITools.SetActive(closeButton, true);
						NGUITools.SetActive(ratingsRoot, canRate);
						NGUITools.SetActive(rateReport.gameObject, AdventureManager.inst.currentAdventure.rating.current_report == -1);
						NGUITools.SetActive(rateComment.gameObject, true);
						NGUITools.SetActive(favouriteButton, canRate);
						NGUITools.SetActive(tagsButton, canRate);
						container.SetCurrentControl(closeButtonKey);
					}
				} else {
					NGUITools.SetActive(closeButton, true);
					NGUITools.SetActive(favouriteButton, false);
					NGUITools.SetActive(tagsButton, false);
					NGUITools.SetActive(ratingsRoot, false);
					NGUITools.SetActive(rateReport.gameObject, false);
					NGUITools.SetActive(rateComment.gameObject, false);
					container.SetCurrentControl(closeButtonKey);
				}
			} else if (NM.inst.isOnlineGame && !PhotonNetwork.isMasterClient) {
				created = false;
				NGUITools.SetActive(closeButton, false);
				nextAdventureButton.SetActive(false);
				replayButton.SetActive(false);
				NGUITools.SetActive(waitingMessage, true);

				NGUITools.SetActive(ratingsRoot, false);
				NGUITools.SetActive(favouriteButton, false);
				NGUITools.SetActive(tagsButton, false);
			} else {
				NGUITools.SetActive(waitingMessage, false);
				closeButtonLabel.text = "EXIT TO HOME";
				
				if (canRate) {
					if (AdventureManager.inst.currentAdventure.rating.current_like == 0) {
						if (AdventureManager.inst.currentAdventure.rating.current_report == -1)
							ratingsOffset.localPosition = Vector3.zero;
						else
							ratingsOffset.localPosition = new Vector3(25, 0, 0);

						NGUITools.SetActive(closeButton, false);
						nextAdventureButton.SetActive(false);
						replayButton.SetActive(false);
						NGUITools.SetActive(favouriteButton, false);
						NGUITools.SetActive(tagsButton, false);
						NGUITools.SetActive(ratingsRoot, true);
						NGUITools.SetActive(rateReport.gameObject, false);
						NGUITools.SetActive(rateComment.gameObject, false);
						container.SetCurrentControl(rateGood);
					} else {
						ratingsOffset.localPosition = Vector3.zero;
						NGUITools.SetActive(closeButton, true);
						NGUITools.SetActive(ratingsRoot, canRate);
						NGUITools.SetActive(rateReport.gameObject, AdventureManager.inst.currentAdventure.rating.current_report == -1);
						NGUITools.SetActive(rateComment.gameObject, true);
						NGUITools.SetActive(favouriteButton, canRate);
						NGUITools.SetActive(tagsButton, canRate);
						container.SetCurrentControl(closeButtonKey);
					}
				} else {
					NGUITools.SetActive(closeButton, true);
					NGUITools.SetActive(favouriteButton, false);
					NGUITools.SetActive(tagsButton, false);
					NGUITools.SetActive(ratingsRoot, false);
					NGUITools.SetActive(rateReport.gameObject, false);
					NGUITools.SetActive(rateComment.gameObject, false);
					container.SetCurrentControl(closeButtonKey);
				}
			}

			if (CameraManager.inst != null && CameraManager.inst.isSplitscreen)
				CameraManager.inst.splitDivider.gameObject.SetActive(false);

			// Gives the focus to the first character's controller, so that pad drives the panel.
			GamepadManager.inst.SetUIContainer(GM.theCharacter.controllerID, container, false, false, true);

			int deaths = 0;
			int kills = 0;
			int chests =0;
			int items = 0;
			int gold = 0;

			// Sums stats over all characters for the total row while filling each character's own
			// row.
			for(int i=0; i < GM.theCharacters.Count; i++) {
				PlayerStats stat = GM.theCharacters[i].tempPlayerStats;
				deaths += stat.playerDeaths;
				kills += stat.TotalEnemyKills;
				chests += stat.chestsOpened;
				items += stat.lootPickedup;
				gold += stat.gold;
			
				characterStats[i].Populate(GM.theCharacters[i].name, FormatTime(stat.timePlayed), stat.playerDeaths,
				                       stat.TotalEnemyKills, stat.chestsOpened, stat.lootPickedup, stat.gold);
			}

			// Hides the unused slots; with two characters, slots 2 and 3 are hidden.
			for(int i=GM.theCharacters.Count; i < 4; i++) {
				characterStats[i].Hide();
			}
			
			if (GM.theCharacters.Count > 1) {
				characterStatsTotal.PopulateTotal(deaths, kills, chests, items, gold);
			} else {
				characterStatsTotal.Hide();
			}

			headerLabel.text = LevelManager.inst.completedSuccessfully? "ADVENTURE COMPLETE!" : "YOU FAILED!";
			infoLabel.text = LevelManager.inst.completedSuccessfully? "WELL DONE HERO! YOU HAVE BEATEN THIS ADVENTURE!" : "BAD LUCK HERO! TRY AGAIN!";
			earnedRoot.SetActive(LevelManager.inst.completedSuccessfully);
		
			closeButton.transform.localPosition = Vector3.zero;
			nextAdventureButton.SetActive(false);
			// Favouriting an adventure is disabled during campaign play.
			buttonFavouriteAdventure.SetDisabled(GM.inst.adventureIsCampaign);

			if (LevelManager.inst.completedSuccessfully) {
				created = false;
				
				// Campaign progress is only advanced on the master client. A lone offline player
				// counts as master here only if the networking library reports so.
				if (PhotonNetwork.isMasterClient && GM.inst.adventureIsCampaign && CampaignManager.inst.currentCampaign != null) {
					replayButton.SetActive(false);
					closeButton.transform.localPosition = Vector3.zero;

					if (CampaignManager.inst.currentCampaign.progress != null) {
						// For an already finished campaign, the next button is offered only when
						// this adventure isn't the last in the list. For example, at idx 3 of 5 it
						// shows; at idx 4 it doesn't.
						if (CampaignManager.inst.currentCampaign.progress.complete) {
							int idx = CampaignManager.inst.currentCampaign.adventures.IndexOf(AdventureManager.inst.currentAdventure.id);

							if (idx < CampaignManager.inst.currentCampaign.adventures.Count-1)
							{
								// Moves close 100 units left to make room for the next-adventure
								// button beside it.
								closeButton.transform.localPosition = new Vector3(-100,0,0);
								nextAdventureButton.SetActive(true);
							}

							//award
							if (!UserManager.master.Awarded("CAMPAIGNER"))
								UserManager.master.Award("CAMPAIGNER");
						} else if (CampaignManager.inst.currentCampaign.progress.adventureIndex < CampaignManager.inst.currentCampaign.adventures.Count-1) {
							closeButton.transform.localPosition = new Vector3(-100,0,0);
							nextAdventureButton.SetActive(true);
						} else {
							//campaign is complete after this adventure
                            for (int i = 0; i < LevelManager.inst._characters.Count; i++) {
                                if (LevelManager.inst._characters[i].rpgCharacter.isLocal) {
                                    if (!CampaignManager.inst.currentCampaign.progress.complete)
                                        LevelManager.inst._characters[i].rpgCharacter.playerStats.campaignsComplete++;

                                    if (LevelManager.inst._characters[i].rpgCharacter._user != null && !LevelManager.inst._characters[i].rpgCharacter._user.Awarded("CAMPAIGNER"))
                                        LevelManager.inst._characters[i].rpgCharacter._user.Award("CAMPAIGNER");
                                }
                            }

							CampaignManager.inst.currentCampaign.progress.complete = true;
							CampaignManager.inst.SaveCampaigns_Progress();
						}
					}
				}

				// After a success, each character's backup string is cleared before all characters
				// and map adventures are saved.
				foreach (Character c in GM.theCharacters) 
					c.backupCharacter = string.Empty;

				UserManager.inst.SaveAllCharacters();
				AdventureManager.inst.Save_InternalAdventures(AdventureType.Map);
			}
			
			if (created) {
				// With replay visible, close moves 100 units right so the two sit side by side.
				closeButton.transform.localPosition = new Vector3(100,0,0);
				replayButton.SetActive(true);
			} else {
				replayButton.SetActive(false);
			}

			StartCoroutine(AnimateIn());
		}

		// Runs for both show and hide, so hiding always frees the back button again.
		GamepadManager.inst.blockBack = state;
	}

	/// <summary>
	/// Reveals the panel over about 4.2 seconds. The earned area slides and grows at 0 s and fades
	/// in at 0.6 s. The stats area does the same at 1.8 s and 2.4 s. Buttons fade in with a ding at
	/// 3.6 s, isReady is set at 4.1 s, and input is unblocked at 4.2 s.
	/// </summary>
	IEnumerator AnimateIn() {
		GamepadManager.inst.blockBack = true;

		Go.to(earnedTop, 0.5f, new GoTweenConfig().localPosition(new Vector3(0, 490, 0), false).setEaseType(GoEaseType.BackOut));
		TweenHeight.Begin(earnedBackBottom, 0.6f, 120);
		SoundManager.inst.PlayMenuSFX(MenuSFX.Swoosh);

		yield return new WaitForSeconds(0.6f);
		TweenAlpha.Begin(earnedPanel.cachedGameObject, 0.5f, 1);
		yield return new WaitForSeconds(1.2f);

		Go.to(statsTop, 0.5f, new GoTweenConfig().localPosition(Vector3.zero, false).setEaseType(GoEaseType.BackOut));
		TweenHeight.Begin(statsBackBottom, 0.6f, 210);
		SoundManager.inst.PlayMenuSFX(MenuSFX.Swoosh);
		
		yield return new WaitForSeconds(0.6f);
		TweenAlpha.Begin(statsPanel.cachedGameObject, 0.5f, 1);
		yield return new WaitForSeconds(1.2f);

		SoundManager.inst.PlayMenuSFX(MenuSFX.Ding);
		TweenAlpha.Begin(buttonsPanel.cachedGameObject, 0.5f, 1);
		GamepadManager.inst.blockBack = true;

		yield return new WaitForSeconds(0.5f);
		isReady = true;

		yield return new WaitForSeconds(0.1f);
		IC.inst.BlockInput = false;

		// Focus may have moved to another container during the animation, so it is reclaimed here.
		if (!container.hasFocus) {
			GamepadManager.inst.SetUIContainer(container, false);
		}

		if (GM.theCharacter.inputMode == InputMode.Mouse)
			Cursor.visible = true;
	}

	/// <summary>
	/// Finds or creates the rating for the current adventure, then shows the current choice. The
	/// chosen button is disabled and its thumb tinted with its colour, while the others are greyed
	/// to 0.7. current_like is 1 for good, -1 for bad and -2 for neutral.
	/// </summary>
	public void SetRating() {
		if (AdventureManager.inst.currentAdventure.rating == null)
			AdventureManager.inst.currentAdventure.rating = AdventureManager.inst.ratings.Find(p => p.id == AdventureManager.inst.currentAdventure.id);


		// With no stored rating, a new one keyed by the adventure id is created and added to the
		// shared list, so later lookups find it.
		if (AdventureManager.inst.currentAdventure.rating == null) {
			AdventureManager.inst.currentAdventure.rating = new AdventureRatings();
			AdventureManager.inst.currentAdventure.rating.id = AdventureManager.inst.currentAdventure.id;
			AdventureManager.inst.ratings.Add(AdventureManager.inst.currentAdventure.rating);
		} 

		if (AdventureManager.inst.currentAdventure.rating != null) {
			rateGood.SetDisabled(AdventureManager.inst.currentAdventure.rating.current_like == 1);
			rateBad.SetDisabled(AdventureManager.inst.currentAdventure.rating.current_like == -1);
			rateNeutral.SetDisabled(AdventureManager.inst.currentAdventure.rating.current_like == -2);
			
			thumbsUp.color = AdventureManager.inst.currentAdventure.rating.current_like == 1? colorGood : new Color(0.7f, 0.7f, 0.7f, 1);
			thumbsDown.color = AdventureManager.inst.currentAdventure.rating.current_like == -1? colorBad : new Color(0.7f, 0.7f, 0.7f, 1);
			thumbsNeutral.color = AdventureManager.inst.currentAdventure.rating.current_like == -2? colorNeutral : new Color(0.7f, 0.7f, 0.7f, 1);

			if (ratingset) {
				rateGood.SetDisabled(true);
				rateBad.SetDisabled(true);
				rateNeutral.SetDisabled(true);
			}
		} 

		NGUITools.SetActive(rateComment.gameObject, true);
		// The report button shows only while current_report is -1.
		NGUITools.SetActive(rateReport.gameObject, AdventureManager.inst.currentAdventure.rating.current_report == -1);
	}

	/// <summary>
	/// Stores the new like value, telling SetLevelRating whether the current user is the creator,
	/// then locks the rate buttons by setting ratingset and refreshing.
	/// </summary>
	public void UpdateRating(int newLike) {
		if (AdventureManager.inst.currentAdventure.rating == null)
			AdventureManager.inst.currentAdventure.rating = AdventureManager.inst.ratings.Find(p => p.id == AdventureManager.inst.currentAdventure.id);

		if (AdventureManager.inst.currentAdventure.rating != null) {
			AdventureManager.inst.currentAdventure.SetLevelRating(newLike, AdventureManager.inst.currentAdventure.creatorid == UserManager.master.identifier);
			ratingset = true;
			SetRating();
		}
	}

	/// <summary>
	/// Does nothing outside GameState.Game. A failed run clears the players before reloading; a
	/// campaign goes through the campaign loader's retry path instead of reloading the adventure
	/// directly.
	/// </summary>
	public void OnClickedRestart() {
		if (GM.inst.state == GameState.Game) {
			SendStats();

			GM.inst.FadeToBlack(true, 0);
			if (!LevelManager.inst.completedSuccessfully)
				LevelManager.inst.ClearPlayers(true);

			if (!GM.inst.adventureIsCampaign)
				GM.inst.SetLoadingAdventure(GM.inst.adventureToLoad);
			else
				UICampaignLoader.inst.ShowRetry();

			GM.inst.LoadLevel("_Adventure", 0);
		}
	}

	/// <summary>
	/// A finished campaign jumps to the entry after this adventure and marks every adventure as
	/// reached, without saving. An unfinished one steps adventureIndex by one, keeps adventureBest
	/// at the higher of the two and saves. For example, index 2 of 5 with best 2 becomes index 3
	/// and best 3.
	/// </summary>
	public void OnClickedNextAdventure() {
		if (CampaignManager.inst.currentCampaign != null && CampaignManager.inst.currentCampaign.progress != null) {
			if (CampaignManager.inst.currentCampaign.progress.complete) {
				int idx = CampaignManager.inst.currentCampaign.adventures.IndexOf(AdventureManager.inst.currentAdventure.id);
				if (idx < CampaignManager.inst.currentCampaign.adventures.Count-1) {
					CampaignManager.inst.currentCampaign.progress.adventureIndex = idx+1;
					CampaignManager.inst.currentCampaign.progress.adventureBest = CampaignManager.inst.currentCampaign.adventures.Count-1;
					
					UICampaignLoader.inst.PopulateAndPlay(CampaignManager.inst.currentCampaign);
				}
			} else if (CampaignManager.inst.currentCampaign.progress.adventureIndex < CampaignManager.inst.currentCampaign.adventures.Count-1) {
				CampaignManager.inst.currentCampaign.progress.adventureIndex++;
				CampaignManager.inst.currentCampaign.progress.adventureBest = Mathf.Max(CampaignManager.inst.currentCampaign.progress.adventureIndex, CampaignManager.inst.currentCampaign.progress.adventureBest);
                CampaignManager.inst.SaveCampaigns_Progress();
                UICampaignLoader.inst.PopulateAndPlay(CampaignManager.inst.currentCampaign);
			}
		}
	}

	/// <summary>
	/// Online clients cannot leave from here. The host sends everyone to the menu, offline play
	/// loads the menu directly, and outside GameState.Game this falls through to the editor exit.
	/// </summary>
	public void OnClickedExitToMenu() {
        if (NM.inst.isOnlineGame && !PhotonNetwork.isMasterClient)
            return;

		if (GM.inst.state == GameState.Game) {
			GM.inst.FadeToBlack(true, 0);

			SendStats();

			if (!LevelManager.inst.completedSuccessfully)
				LevelManager.inst.ClearPlayers(true);

			// Leaving to the menu from a campaign also advances progress on the master. The next
			// visit then starts at the following adventure, but only if this run succeeded.
			if (LevelManager.inst.completedSuccessfully && PhotonNetwork.isMasterClient && CampaignManager.inst.currentCampaign != null && CampaignManager.inst.currentCampaign.progress != null && CampaignManager.inst.currentCampaign.progress.adventureIndex < CampaignManager.inst.currentCampaign.adventures.Count-1) {
				CampaignManager.inst.currentCampaign.progress.adventureIndex++;
				CampaignManager.inst.currentCampaign.progress.adventureBest = Mathf.Max(CampaignManager.inst.currentCampaign.progress.adventureIndex, CampaignManager.inst.currentCampaign.progress.adventureBest);
				CampaignManager.inst.SaveCampaigns_Progress();
			}

			// Ratings are saved on every exit from a game, whether or not the player rated.
			AdventureManager.inst.adventureTools.Save_Ratings();
			if (NM.inst.isOnlineGame && PhotonNetwork.isMasterClient)
				NM.inst.SendAllToMenu();
			else
				GM.inst.LoadLevel("_Menu", 0);
		} else {
            OnClickedExitToEditor();
        }

		// Toggle(false) runs here even after OnClickedExitToEditor has already called it.
		UIControllerDisplay.inst(0).HideDisplay();
		Toggle(false);
	}

	/// <summary>
	/// Returns to the editor by clearing players and edit modes, and empties adventureToLoad so
	/// nothing reloads.
	/// </summary>
	public void OnClickedExitToEditor() {
		LevelManager.inst.ClearPlayers(true);
		LevelManager.inst.currentEditMode = EditModes.None;
		LevelManager.inst.currentEditSubMode = EditSubModes.None;
		GM.inst.adventureToLoad = string.Empty;
		Toggle(false);
	}

	public void OnClickedReport() {
		UIReportAdventure.inst.Show(true);
	}

	public void OnClickedModerator() {
		UIModeratorPanel.inst.pauseMenu = null;
		UIModeratorPanel.inst.Toggle(true);
	}

	public void OnClickedComment() {
		UICommentAdventure.inst.Show(true);
	}

	/// <summary>
	/// Reads the current follow state from the label text. The button stays disabled until the
	/// server reply succeeds; a failure flips the label back.
	/// </summary>
	public void OnClickFavourite() {
		if (labelFavourites.text.Contains("UN-FOLLOW")) {
			AddCreatorFavourite(false, AdventureManager.inst.currentAdventure.creatorid);
			labelFavourites.text = "FOLLOW\nCREATOR";
		} else {
			AddCreatorFavourite(true, AdventureManager.inst.currentAdventure.creatorid);
			labelFavourites.text = "UN-FOLLOW\nCREATOR";
		}

		buttonFavourites.SetDisabled(true);
		container.SetCurrentControl(closeButtonKey);
	}

	/// <summary>
	/// Toggles the adventure locally in the favourites list and updates its label; no request is
	/// sent.
	/// </summary>
	public void OnClickFavouriteAdventure() {
		if (!UserManager.master.s.favouriteAdventures.Contains(AdventureManager.inst.currentAdventure.id)) {
			UserManager.master.s.favouriteAdventures.Add(AdventureManager.inst.currentAdventure.id);
			labelFavouriteAdventure.text = "UN-MARK AS\nFAVOURITE";
		} else {
			UserManager.master.s.favouriteAdventures.Remove(AdventureManager.inst.currentAdventure.id);
			labelFavouriteAdventure.text = "MARK AS\nFAVOURITE";
		}

		container.SetCurrentControl(closeButtonKey);
	}

	/// <summary>
	/// Changes the list and sends a request only when membership actually changes, so adding a
	/// creator already followed, or removing one not followed, does nothing. The form carries
	/// creatorid, userid and an add or remove action.
	/// </summary>
	void AddCreatorFavourite(bool fav, string creatorid) {
		if (fav) {
			if (!UserManager.master.s.favouriteCreators.Contains(creatorid)) {
				UserManager.master.s.favouriteCreators.Add(creatorid);
				
				WWWForm form = new WWWForm();
				form.AddField("creatorid", creatorid);
				form.AddField("userid", UserManager.master.identifier);
				form.AddField("action", fav? "add" : "remove");
				CoroutineHandler.DataConnection(form, "http://game-service.example/creatorFavourite.php", AddCreatorFavouriteComplete);
			}
		} else {
			if (UserManager.master.s.favouriteCreators.Contains(creatorid)) {
				UserManager.master.s.favouriteCreators.Remove(creatorid);

				WWWForm form = new WWWForm();
				form.AddField("creatorid", creatorid);
				form.AddField("userid", UserManager.master.identifier);
				form.AddField("action", fav? "add" : "remove");
				CoroutineHandler.DataConnection(form, "http://game-service.example/creatorFavourite.php", AddCreatorFavouriteComplete);
			}
		}
	}

	/// <summary>
	/// Only a successful reply re-enables the follow button. A failure shows a message and swaps
	/// the label back, and the button stays disabled.
	/// </summary>
	public void AddCreatorFavouriteComplete(string data, bool success) {
		if (success) {
			Debug.Log ("Send Creator Favourite Success");
			buttonFavourites.SetDisabled(false);
		} else {
			Debug.Log ("Send Creator Favourite Failed : " + data);
			GM.inst.ShowMessage("FAILED TO SET FAVOURITE, PLEASE TRY AGAIN...", 0, 2);

			if (labelFavourites.text.Contains("UN-FOLLOW"))
				labelFavourites.text = "FOLLOW\nCREATOR";
			else
				labelFavourites.text = "UN-FOLLOW\nCREATOR";
		}
	}

	/// <summary>
	/// Rating good, bad or neutral restores the close, favourite and tag buttons that the unrated
	/// layout hid, then moves focus to close.
	/// </summary>
	public void OnClickRateGood() {
		UpdateRating(1);
		NGUITools.SetActive(closeButton, true);
		NGUITools.SetActive(favouriteButton, true);
		NGUITools.SetActive(tagsButton, true);
		container.SetCurrentControl(closeButtonKey);
	}

	public void OnClickRateBad() {
		UpdateRating(-1);
		NGUITools.SetActive(closeButton, true);
		NGUITools.SetActive(favouriteButton, true);
		NGUITools.SetActive(tagsButton, true);
		container.SetCurrentControl(closeButtonKey);
	}
	
	public void OnClickRateNeutral() {
		UpdateRating(-2);
		NGUITools.SetActive(closeButton, true);
		NGUITools.SetActive(favouriteButton, true);
		NGUITools.SetActive(tagsButton, true);
		container.SetCurrentControl(closeButtonKey);
	}

	/// <summary>
	/// Sends one stats record per character, using the same author-or-fixed-id flag that disables
	/// rating in Toggle.
	/// </summary>
	void SendStats() {
		foreach (Character c in GM.theCharacters) {
			AdventureManager.inst.adventureTools.SendAdventureStats(AdventureManager.inst.currentAdventure.id, c.tempPlayerStats,
				AdventureManager.inst.currentAdventure.creatorid == UserManager.master.identifier || AdventureManager.inst.currentAdventure.creatorid == "SOLLERIO");
		}
	}

	/// <summary>
	/// Formats seconds as hours, minutes and seconds; 3725.4 gives "01:02:05". t.Hours is the hours
	/// part only (0 to 23), so a whole day is not counted. Zero or negative input gives all zeros.
	/// </summary>
	public string FormatTime(float time) {
		if (time > 0) {
			TimeSpan t = TimeSpan.FromSeconds(time);

			string answer = string.Format("{0:00}:{1:00}:{2:00}", 
			                              t.Hours, 
			                              t.Minutes, 
			                              t.Seconds); 
			
			return answer;
		} else {
			return "00:00:00";
		}
	}
}
