/*
 * Runs the creator statistics screen: it opens and closes the screen, fills the adventure and
 * campaign tables from the creator stats, and moves gamepad focus between its pop-ups.
 * Toggle(true) and OnEnable call Populate, which starts a coroutine. The coroutine reuses or
 * clones UIDashboardAdventure rows, sums the visible stats into the totals row and writes the
 * follower and rank labels. It then calls PopulateCampaigns to do the same for published local
 * campaigns. New rows are cloned from the first row of each list, and each clone's key is linked
 * to the row above so gamepad navigation still works. The static inst is set in Awake so that row
 * components can call back into the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UICreatorDashboard : MonoBehaviour
{	
	public GameObject _root;
	public Transform _parent;
	public Transform _parentCampaigns;
	public Transform _parentLeaderboard;
	public GameObject noAdventures;
	public UILabel noAdventuresLabel;
	public GameObject noCampaigns;
	public UIContainer _container;
	public UIContainer returnContainer;
	public UIDashboardAdventure totals;
	/// <summary>
	/// Rebuilt on each adventure pass of Populate_Now and filled by AddToTotals, then handed to the
	/// totals row with index -1.
	/// </summary>
	private AdventureStat totalsStat;
	public UIPanel _panelDashboard;
	public UIScrollView _scrollDashboard;
	public UIScrollView _scrollCampaignDashboard;
	public GameObject _blockedMessage;
	public GameObject leaderboard;
	public GameObject firstHelp;
	public UIAdventureDetails adventureDetails;
	public UIControllerKeys adventureDetailsKey;
	public UIControllerKeys leaderboardKey;
	public UIControllerKeys firstHelpKey;
	public UIControllerKeys dashboardKey;
	public UIControllerKeys exitKey;
	public UILabel currentRank;
	public UILabel currentFollowers;
	public List<UIDashboardAdventure> _adventures = new List<UIDashboardAdventure>();
	public List<UIDashboardCampaign> _campaigns = new List<UIDashboardCampaign>();
	private int index;
	public string currentAdventureID;
	/// <summary>
	/// The row key that opened the details pop-up; CloseAdventureDetails gives focus back to it.
	/// </summary>
	private UIControllerKeys lastAdventureKey;
	[InspectorNote("Campaigns","")]
	public bool noteCampaigns;
	public GameObject checkmarkAdventures;
	public GameObject checkmarkCampaigns;
	/// <summary>
	/// Tab buttons whose Down navigation OnShowAdventures and OnShowCampaigns point at the first
	/// adventure row or the first campaign row.
	/// </summary>
	public UIControllerKeys[] allButtonKeys;
	public UIControllerKeys adventureRowKey;
	public UIControllerKeys campaignRowKey;
	public GameObject panelAdventures;
	public GameObject panelCampaigns;
	
	/// <summary>
	/// Set in Awake; row components and UICreatorInfoLine reach the screen and its details pop-up
	/// through it.
	/// </summary>
	public static UICreatorDashboard inst = null;
	
	private void Awake()
	{
		inst = this;
	}
	
	private void OnEnable()
	{
		// Nothing is filled while GM.inst is null; Toggle(true) populates again when the screen is
		// shown.
		if (GM.inst == null)
		{
			return;
		}
		if (AdventureManager.inst.creatorStats != null)
		{
			this.Populate(AdventureManager.inst.creatorStats);
		}
	}
	
	private void Update()
	{
		// Only the visible screen reacts to input and to the blocked state.
		if (!this._root.activeSelf)
		{
			return;
		}
		// The blocked message is changed only when it differs from the user setting, so SetActive
		// is not called every frame.
		if (UserManager.master.s.creatorBlocked != this._blockedMessage.activeSelf)
		{
			NGUITools.SetActive(this._blockedMessage, UserManager.master.s.creatorBlocked);
		}
		// While the first-help panel is open, Space does not close the screen.
		if (this.firstHelp.activeSelf)
		{
			return;
		}
		// In mouse input mode, releasing Space closes the dashboard.
		if (GM.theCharacter != null && GM.theCharacter.inputMode == InputMode.Mouse && Input.GetKeyUp(KeyCode.Space))
		{
			this.Toggle(false);
		}
	}
	
	public void OnB()
	{
		// Back closes the details pop-up only once it is active and reports isReady; otherwise
		// this does nothing.
		if (this.adventureDetails.gameObject.activeSelf && this.adventureDetails.isReady)
		{
			this.CloseAdventureDetails();
		}
	}
	
	public void ShowLeaderboard()
	{
		// Opens the creator leaderboard page for the current user's identifier in the Steam
		// overlay; nothing happens unless Steam is initialised.
		if (SteamManager.Initialized)
		{
			Steamworks.SteamFriends.ActivateGameOverlayToWebPage("http://creatorstats.example/creatorleaderboard.php?id=" + UserManager.master.identifier);
		}
	}
	
	public void ShowLeaderboard_Campaign()
	{
		if (SteamManager.Initialized)
		{
			// Same as ShowLeaderboard but opens the campaign leaderboard page.
			Steamworks.SteamFriends.ActivateGameOverlayToWebPage("http://creatorstats.example/creatorleaderboard_campaigns.php?id=" + UserManager.master.identifier);
		}
	}
	
	public void CloseCleaderboard()
	{
		NGUITools.SetActive(this.leaderboard, false);
		this._container.SetCurrentControl(this.dashboardKey);
	}
	
	public void CloseFirstHelp()
	{
		NGUITools.SetActive(this.firstHelp, false);
		this._container.SetCurrentControl(this.dashboardKey);
		// Clearing the flag and saving the settings stops Toggle from showing the first-help panel
		// again.
		UserManager.master.s.showFirstHelp = false;
		UserManager.master.SaveSettings();
	}
	
	public void CloseAdventureDetails()
	{
		NGUITools.SetActive(this.adventureDetails.gameObject, false);
		// Focus goes back to the row whose click opened the details.
		this._container.SetCurrentControl(this.lastAdventureKey);
		this._container.ShowHelp();
	}
	
	public void Toggle(bool state)
	{
		// Showing the screen fills the tables, gives gamepad control to this container, shows
		// first help if the setting asks for it, and starts on the adventures tab. Hiding it
		// returns control to returnContainer and clears the edit mode. blockBack follows state, so
		// Back is blocked only while the dashboard is open.
		this._root.SetActive(state);
		if (state)
		{
			this.Populate(AdventureManager.inst.creatorStats);
			GamepadManager.inst.SetUIContainer(this._container, true);
			if (UserManager.master.s.showFirstHelp)
			{
				NGUITools.SetActive(this.firstHelp, true);
				this._container.SetCurrentControl(this.firstHelpKey);
			}
			else
			{
				NGUITools.SetActive(this.firstHelp, false);
			}
			this.OnShowAdventures();
		}
		else
		{
			GamepadManager.inst.SetUIContainer(this.returnContainer, true);
			LevelManager.inst.currentEditMode = EditModes.None;
		}
		GamepadManager.inst.blockBack = state;
	}
	
	public void Populate(List<AdventureStat> stats)
	{
		// Filling runs as a coroutine because it waits frames between steps, so the component must
		// be active to start it.
		base.StartCoroutine(this.Populate_Now(stats));
	}
	
	private IEnumerator Populate_Now(List<AdventureStat> stats)
	{
		// Counts the rows actually shown, which can be fewer than the stats because some are
		// filtered out below.
		int index = 0;
		this._scrollDashboard.UpdateScrollbars();
		this._scrollDashboard.verticalScrollBar.value = 0f;
		// The scroll is reset and one frame passes before any rows change.
		yield return null;
		if (stats.Count > 0)
		{
			// The first row is both the template for clones and the start of the key chain, so the
			// list must hold at least one row.
			UIControllerKeys lastKey = this._adventures[0].key;
			this.totalsStat = new AdventureStat();
			Adventure adv = null;
			for (int i = 0; i < stats.Count; i++)
			{
				// Finds the local adventure with the same id and copies its current state onto the
				// stat.
				adv = AdventureManager.inst.adventuresLocal.Find((Adventure p) => p.id == stats[i].aid);
				if (adv != null)
				{
					stats[i].state = (AdventureState)adv.state;
				}
				// A stat with no local adventure is always shown; a local adventure whose state is
				// 5 is shown only when ackDashboardAll is set.
				if (UserManager.master.s.ackDashboardAll || adv == null || adv.state != 5)
				{
					// When there are more visible stats than rows, a clone of the template is made
					// under _parent, linked below lastKey and appended. Reused rows keep the links
					// they already had.
					if (index >= this._adventures.Count)
					{
						UIDashboardAdventure uiline = (UnityEngine.Object.Instantiate(this._adventures[0], this._adventures[0]._transform.position, Quaternion.identity) as UIDashboardAdventure);
						uiline._transform.parent = this._parent;
						uiline._transform.localScale = Vector3.one;
						this._adventures.Add(uiline);
						uiline.Populate(index, stats[i]);
						if (lastKey != null)
						{
							uiline.key.selectOnUp = lastKey;
							lastKey.selectOnDown = uiline.key;
						}
						lastKey = uiline.key;
						NGUITools.SetActive(uiline.gameObject, true);
					}
					else
					{
						this._adventures[index].Populate(index, stats[i]);
						NGUITools.SetActive(this._adventures[index].gameObject, true);
					}
					// Hidden adventures get a row but are left out of the totals.
					if (stats[i].state != AdventureState.HIDDEN)
					{
						this.AddToTotals(stats[i]);
					}
					index++;
				}
			}
			// Clears Down on the last linked key, unless that key is still the first row's own
			// key.
			if (this._adventures[0].key != lastKey)
			{
				lastKey.selectOnDown = null;
			}
			// Index -1 makes the row show an adventure count and an average instead of a rank.
			this.totals.Populate(-1, this.totalsStat);
		}
		// Rows left over from an earlier, longer list are given null, which deactivates them.
		if (index < this._adventures.Count)
		{
			while (index < this._adventures.Count)
			{
				this._adventures[index].Populate(index++, null);
			}
		}
		// Uses the raw stat count, so the message stays hidden even if every stat was filtered
		// out.
		this.noAdventures.SetActive(stats.Count == 0);
		// Picks the wording by count, with NGUI bracket colour tags: 3 gives "YOU HAVE 3
		// FOLLOWERS", 1 gives the singular, and 0 or less gives the no-followers text.
		if (AdventureManager.inst.creatorFollowers > 1)
		{
			this.currentFollowers.text = string.Format("[999999]YOU HAVE [FFFFFF]{0} [999999]FOLLOWERS", AdventureManager.inst.creatorFollowers);
		}
		else if (AdventureManager.inst.creatorFollowers == 1)
		{
			this.currentFollowers.text = string.Format("[999999]YOU HAVE [FFFFFF]{0} [999999]FOLLOWER", AdventureManager.inst.creatorFollowers);
		}
		else
		{
			this.currentFollowers.text = "[999999]YOU CURRENTLY HAVE NO FOLLOWERS";
		}
		// The rank line shows numbers only when there is at least one stat.
		if (stats.Count > 0)
		{
			this.currentRank.text = string.Format("[999999]YOU ARE CURRENTLY RANKED [ffffff]#{0} [999999]OUT OF [ffffff]{1} [999999]CREATORS", AdventureManager.inst.creatorRank, AdventureManager.inst.creatorCount);
		}
		else
		{
			this.currentRank.text = "[999999]YOU ARE CURRENTLY UN-RANKED";
		}
		// After a second frame the scrollbars are recalculated and the campaigns are filled.
		yield return null;
		this._scrollDashboard.UpdateScrollbars();
		this._scrollDashboard.verticalScrollBar.value = 0f;
		this.PopulateCampaigns();
		this._scrollDashboard.verticalScrollBar.value = 0f;
		yield break;
	}
	
	/// <summary>
	/// Fills one UIDashboardCampaign per published local campaign, in list order. Existing rows are
	/// reused first, then the first row is cloned, and any rows left over are hidden.
	/// </summary>
	public void PopulateCampaigns()
	{
		int index = 0;
		int localCampaignCount = 0;
		Campaign camp = null;
		Campaign prevCamp = null;
		// The key chain starts at the fifth adventure row of the first campaign; indexes 0 and 4
		// assume five adventure rows per campaign.
		UIControllerKeys lastKey = this._campaigns[0].adventures[4].key;
		// Destroyed clones compare equal to null in Unity, so they are removed first; i-- stops
		// the loop from skipping the entry that moves into slot i.
		for (int i = 0; i < this._campaigns.Count; i++)
		{
			if (this._campaigns[i] == null)
			{
				this._campaigns.RemoveAt(i);
				i--;
			}
		}
		for (int j = 0; j < CampaignManager.inst.localCampaigns.Count; j++)
		{
			camp = CampaignManager.inst.localCampaigns[j];
			// Only published campaigns get a row.
			if (camp.state == AdventureState.PUBLISHED)
			{
				if (index < this._campaigns.Count)
				{
					this._campaigns[index].Populate(camp);
				}
				else
				{
					// A clone is made only when index is at least the row count, which is at least
					// one, so prevCamp and _campaigns[index - 1] are already set.
					UIDashboardCampaign uiline = (UnityEngine.Object.Instantiate(this._campaigns[0], this._campaigns[0]._transform.position, Quaternion.identity) as UIDashboardCampaign);
					uiline._transform.parent = this._parentCampaigns;
					uiline._transform.localScale = Vector3.one;
					// A clone is stacked under the row before it. Offset = 105 + 24 per adventure
					// of the previous campaign. For example, y=0 with 3 adventures gives -177.
					// prevCamp is the previous published campaign.
					float rowY = this._campaigns[index - 1]._transform.localPosition.y - 105f - (float)(24 * prevCamp.adventures.Count);
					uiline._transform.localPosition = new Vector3(0f, rowY, 0f);
					this._campaigns.Add(uiline);
					uiline.Populate(camp);
					if (lastKey != null)
					{
						// Links the clone's first adventure row below the previous link, and its
						// fifth row becomes the next link.
						uiline.adventures[0].key.selectOnUp = lastKey;
						lastKey.selectOnDown = uiline.adventures[0].key;
					}
					lastKey = uiline.adventures[4].key;
				}
				index++;
				localCampaignCount++;
				prevCamp = camp;
			}
		}
		// Unused rows get null, which hides them.
		if (index < this._campaigns.Count)
		{
			while (index < this._campaigns.Count)
			{
				this._campaigns[index++].Populate(null);
			}
		}
		// noCampaigns shows when no local campaign is published.
		this.noCampaigns.SetActive(localCampaignCount == 0);
		this._scrollCampaignDashboard.UpdateScrollbars();
		this._scrollCampaignDashboard.verticalScrollBar.value = 0f;
	}
	
	/// <summary>
	/// Adds each counter of one stat into totalsStat and increments counter. The totals row shows
	/// counter as the adventure count when ackDashboardAll is off.
	/// </summary>
	private void AddToTotals(AdventureStat stat)
	{
		this.totalsStat.plays += stat.plays;
		this.totalsStat.complete += stat.complete;
		this.totalsStat.time += stat.time;
		this.totalsStat.death += stat.death;
		this.totalsStat.kills += stat.kills;
		this.totalsStat.loot += stat.loot;
		this.totalsStat.gold += stat.gold;
		this.totalsStat.levels += stat.levels;
		this.totalsStat.xp += stat.xp;
		this.totalsStat.likes += stat.likes;
		this.totalsStat.nlikes += stat.nlikes;
		this.totalsStat.dislikes += stat.dislikes;
		this.totalsStat.tagcount += stat.tagcount;
		this.totalsStat.commentcount += stat.commentcount;
		this.totalsStat.reportcount0 += stat.reportcount0;
		this.totalsStat.reportcount1 += stat.reportcount1;
		this.totalsStat.reportcount2 += stat.reportcount2;
		this.totalsStat.counter++;
	}
	
	public void Open()
	{
		this.Toggle(true);
	}
	
	public void Button_Continue()
	{
		this.Toggle(false);
	}
	
	public void Button_Menu()
	{
		// OnFinishedExitDialog receives the answer.
		UIAlertBox.inst.Populate("ARE YOU SURE YOU WANT TO QUIT? YOU'LL LOSE ANY UNSAVED PROGRESS IN THE CURRENT ADVENTURE!", "CANCEL", "OK", new System.Action<bool>(this.OnFinishedExitDialog), "IMPORTANT!", true, 0);
	}
	
	public void OnFinishedExitDialog(bool state)
	{
		// When state is true, the menu scene is loaded; otherwise gamepad control is given back at
		// the end of the frame.
		if (state)
		{
			GM.inst.LoadLevel("_Menu", 0f);
		}
		else
		{
			base.StartCoroutine(this.ReturnInput());
		}
	}
	
	private IEnumerator ReturnInput()
	{
		// Waits until the frame has ended before taking the UI container back.
		yield return new WaitForEndOfFrame();
		GamepadManager.inst.SetUIContainer(this._container, true);
		yield break;
	}
	
	/// <summary>
	/// Stores the id and the row key so CloseAdventureDetails can refocus, blocks Back, and fills
	/// the pop-up by adventure id.
	/// </summary>
	public void ShowAdventureDetails(string id, UIControllerKeys lkey)
	{
		uTools.Log("Showing details for " + id, Color.cyan);
		GamepadManager.inst.blockBack = true;
		this.currentAdventureID = id;
		this.lastAdventureKey = lkey;
		NGUITools.SetActive(this.adventureDetails.gameObject, true);
		this.adventureDetails.Populate(id);
	}
	
	/// <summary>
	/// Campaign rows pass their whole stat, which is handed to PopulateCampaign instead of an id.
	/// </summary>
	public void ShowCampaignAdventureDetails(AdventureStat stat, UIControllerKeys lkey)
	{
		uTools.Log("Showing details for " + stat.aid, Color.cyan);
		GamepadManager.inst.blockBack = true;
		this.currentAdventureID = stat.aid;
		this.lastAdventureKey = lkey;
		NGUITools.SetActive(this.adventureDetails.gameObject, true);
		this.adventureDetails.PopulateCampaign(stat);
	}
	
	/// <summary>
	/// Shows the adventures panel and points Down from every tab button at the first adventure row.
	/// </summary>
	public void OnShowAdventures()
	{
		this.panelAdventures.SetActive(true);
		this.panelCampaigns.SetActive(false);
		this.checkmarkAdventures.SetActive(true);
		this.checkmarkCampaigns.SetActive(false);
		UIControllerKeys[] buttonKeys = this.allButtonKeys;
		for (int i = 0; i < buttonKeys.Length; i++)
		{
			UIControllerKeys buttonKey = buttonKeys[i];
			buttonKey.selectOnDown = this.adventureRowKey;
		}
	}
	
	/// <summary>
	/// Mirror of OnShowAdventures for the campaigns panel and its first row.
	/// </summary>
	public void OnShowCampaigns()
	{
		this.panelAdventures.SetActive(false);
		this.panelCampaigns.SetActive(true);
		this.checkmarkAdventures.SetActive(false);
		this.checkmarkCampaigns.SetActive(true);
		UIControllerKeys[] buttonKeys = this.allButtonKeys;
		for (int i = 0; i < buttonKeys.Length; i++)
		{
			UIControllerKeys buttonKey = buttonKeys[i];
			buttonKey.selectOnDown = this.campaignRowKey;
		}
	}
}
