/*
 * Runs the repair and reset actions of a settings sub-panel: a local data integrity pass, plus
 * three server-backed clears for the world map, deleted adventures and campaigns. Each destructive
 * action raises the blocker and asks for confirmation through UIAlertBox with a callback. On
 * confirmation a coroutine posts a WWWForm through CoroutineHandler.DataConnection, and the reply
 * comes back to a matching handler. Cancel, empty-list and server-reply paths lower the blocker
 * again. The one exception is a successful map reset, which leaves the blocker up and offers only
 * ContinueQuit. All work reads and changes the shared lists of AdventureManager, CampaignManager
 * and MapManager directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIResetData : MonoBehaviour
{
	public GameObject blocker;

	/// <summary>
	/// Backs out to the settings display and hides this panel without touching any data.
	/// </summary>
	public void OnChangedMind()
	{
		UISettingsDisplay.inst.Toggle(true, true);
		this.gameObject.SetActive(false);	
	}
	
	/// <summary>
	/// Hides the panel and clears inMenu on GM.theCharacter's controller.
	/// </summary>
	public void Continue(bool state)
	{
		gameObject.SetActive(false);
		GM.theCharacter.controller.inMenu = false;
	}
	
	/// <summary>
	/// Alert callback after a successful map reset: whatever button value arrives, the panel hides
	/// and the application quits.
	/// </summary>
	public void ContinueQuit(bool state)
	{
		gameObject.SetActive(false);
		Application.Quit();
	}

	public void OnClickedDataIntegrityCheck()
	{
		// The blocker goes up before the coroutine starts and stays up across its many frames,
		// until its last step lowers it.
		NGUITools.SetActive(blocker, true);
		StartCoroutine(RunDataIntegrityCheck());

	}

	/// <summary>
	/// Works in three passes and yields a frame per item, so long lists are spread over frames.
	/// First it reconciles adventuresShipping with local adventures whose state is 1. Then it
	/// blanks map entries that point at ids no longer present. Last, it de-duplicates adventures
	/// inside each online campaign.
	/// </summary>
	IEnumerator RunDataIntegrityCheck()
	{
		Adventure found = null;
		Adventure adv = null;
		for (int i = 0; i < AdventureManager.inst.adventuresLocal.Count; i++)
		{
			adv = AdventureManager.inst.adventuresLocal[i];
			if (adv.state == 1)
			{
				// The lambdas capture adv, which is reassigned on every pass, but each lambda runs
				// immediately, so it always sees the current adventure.
				found = AdventureManager.inst.adventuresMap.Find(delegate (Adventure p) { return p.id == adv.id; });
				if (found != null)
				{
					// A state-1 local adventure that is already on the map must not also sit in
					// shipping, so every shipping entry with its id is removed, duplicates
					// included.
					AdventureManager.inst.adventuresShipping.RemoveAll(delegate (Adventure p) { return p.id == adv.id; });
				}
				else
				{
					// Not on the map: it is added to shipping only when no entry with that id is
					// there. Example: id "x" absent from both lists is added, and a second run
					// finds it and adds nothing.
					found = AdventureManager.inst.adventuresShipping.Find(delegate (Adventure p) { return p.id == adv.id; });
					if (found == null)
						AdventureManager.inst.adventuresShipping.Add(adv);
				}
			}
			yield return null;
		}

		yield return null;


		bool altered = false;
		MapEntry me = null;
		for (int i = 0; i < MapManager.inst._map.Count; i++)
		{
			me = MapManager.inst._map[i];
			// Entries with an empty a are skipped. A non-empty a is checked against
			// onlineCampaigns when camp is set, and against adventuresMap otherwise.
			if (me != null && me.a.Length > 0)
			{
				if (me.camp)
				{
					if (!FindCampaignAdventure(me.a))
					{
						// A dangling entry is blanked and camp is cleared so it reads as empty.
						// altered makes the map save once after the loop instead of once per
						// entry.
						me.a = string.Empty;
						me.camp = false;
						altered = true;
					}
				}
				else
				{
					if (!FindAdventure(me.a))
					{
						me.a = string.Empty;
						me.camp = false;
						altered = true;
					}
				}
			}
			yield return null;
		}

		if (altered)
		{
			MapManager.inst.Save();
		}

		yield return null;

		foreach (Campaign campaign in CampaignManager.inst.onlineCampaigns)
			campaign.DeDuplicateAdventures();

		GM.inst.ShowMessage("DATA INTEGRITY CHECK COMPLETE!");

		yield return null;

		// Ends the same way as OnChangedMind, after lowering the blocker.
		NGUITools.SetActive(blocker, false);
		UISettingsDisplay.inst.Toggle(true, true);
		this.gameObject.SetActive(false);
	}


	/// <summary>
	/// Linear scan of onlineCampaigns by id that returns true on the first match; used by the map
	/// pass.
	/// </summary>
	bool FindCampaignAdventure(string id)
	{
		for (int a = 0; a < CampaignManager.inst.onlineCampaigns.Count; a++)
		{
			if(CampaignManager.inst.onlineCampaigns[a].id == id)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Same scan over adventuresMap, used for non-campaign map entries.
	/// </summary>
	bool FindAdventure(string id)
	{
		for (int a = 0; a < AdventureManager.inst.adventuresMap.Count; a++)
		{
			if (AdventureManager.inst.adventuresMap[a].id == id)
				return true;
		}
		return false;
	}

	public void OnClearMyWorldMap()
	{
		// OnConfirmedResetMap receives the answer and is responsible for lowering the blocker
		// again.
		NGUITools.SetActive(blocker, true);
		UIAlertBox.inst.Populate("ARE YOU SURE YOU WANT TO RESET YOUR WPRLD MAP AND ALL PLAYED ADVENTURES? THIS CANNOT BE UNDONE!", "CANCEL", "YES I'M SURE", OnConfirmedResetMap, "LAST CHANCE!", true, 0);
	}

	/// <summary>
	/// false means cancel, and only the blocker is lowered.
	/// </summary>
	public void OnConfirmedResetMap(bool confirm)
	{
		if (confirm)
		{
			StartCoroutine(ResetWorldMapNow());
		}
		else
		{
			NGUITools.SetActive(blocker, false);
		}
	}

	/// <summary>
	/// With an empty map nothing is sent, and the result alert appears two frames later. Otherwise
	/// the server is asked to clear all of this user's assigned adventures, with the field all set
	/// to "ALL".
	/// </summary>
	IEnumerator ResetWorldMapNow()
	{
		if (AdventureManager.inst.adventuresMap.Count > 0)
		{
			yield return null;

			WWWForm form = new WWWForm();
			form.AddField("userid", UserManager.master.identifier);
			form.AddField("all", "ALL");
			CoroutineHandler.DataConnection(form, "http://gameserver.example/api/clear_userassigned_adventures.php",
				OnResetWorldMap);
		}
		else
		{
			yield return null;
			yield return null;
			UIAlertBox.inst.Populate("NO ADVENTURES FOUND ON YOUR WORLD MAP!", string.Empty, "OK", null, "RESULTS");
			NGUITools.SetActive(blocker, false);
		}
	}

	/// <summary>
	/// On success, the current adventure and campaign are dropped first. Then the six per-user save
	/// files are deleted on disk and through SteamManager, and the in-memory lists are emptied.
	/// Shipping is rebuilt from local adventures with state 1, and map difficulty returns to 0. The
	/// blocker stays up, and the only button quits through ContinueQuit. On failure, nothing local
	/// changes.
	/// </summary>
	public void OnResetWorldMap(string data, bool success)
	{
		if (success)
		{
			AdventureManager.inst.currentAdventure = null;
			CampaignManager.inst.currentCampaign = null;

			FileIO.DeleteFile(string.Format("{0}_MA", UserManager.master.identifier));
			FileIO.DeleteFile(string.Format("{0}_SA", UserManager.master.identifier));
			FileIO.DeleteFile(string.Format("{0}_DA", UserManager.master.identifier));
			FileIO.DeleteFile(string.Format("{0}_Progress.bytes", UserManager.master.identifier));
			FileIO.DeleteFile(string.Format("{0}_PC", UserManager.master.identifier));
			FileIO.DeleteFile(string.Format("{0}_OC", UserManager.master.identifier));
			SteamManager.ClearSteamCloud(string.Format("{0}_MA", UserManager.master.identifier));
			SteamManager.ClearSteamCloud(string.Format("{0}_SA", UserManager.master.identifier));
			SteamManager.ClearSteamCloud(string.Format("{0}_DA", UserManager.master.identifier));
			SteamManager.ClearSteamCloud(string.Format("{0}_Progress.bytes", UserManager.master.identifier));
			SteamManager.ClearSteamCloud(string.Format("{0}_PC", UserManager.master.identifier));
			SteamManager.ClearSteamCloud(string.Format("{0}_OC", UserManager.master.identifier));


			AdventureManager.inst.adventuresMap.Clear();
			AdventureManager.inst.adventuresShipping.Clear();
			AdventureManager.inst.adventuresDeleted.Clear();
			CampaignManager.inst.onlineCampaigns.Clear();
			CampaignManager.inst.progress.Clear();

			Adventure adv = null;
			// The count is cached, which is safe here because the loop only reads adventuresLocal
			// and adds to a different list.
			for (int i = 0, iCount = AdventureManager.inst.adventuresLocal.Count; i < iCount; i++)
			{
				adv = AdventureManager.inst.adventuresLocal[i];
				if (adv.state == 1)
				{
					AdventureManager.inst.adventuresShipping.Add(adv);
				}
			}
			UserManager.master.s.currentMapDifficulty = 0;
			UIAlertBox.inst.Populate("YOUR WORLD MAP HAS BEEN CLEARED!\nTHE GAME WILL NOW SHUT DOWN...", string.Empty, "GO FOR IT!", ContinueQuit, "RESULTS");
        }
		else
		{
			UIAlertBox.inst.Populate("THERE WAS A SERVER ISSUE CLEARING YOUR WORLD MAP, PLEASE TRY AGAIN OR CONTACT BRIGHTFORGE STUDIOS!", string.Empty, "OK", null, "ERROR");
			NGUITools.SetActive(blocker, false);
		}
	}

	//DELETED ADVENTURES/////
	public void OnClearMyDeletedAdventures()
	{
		NGUITools.SetActive(blocker, true);
		UIAlertBox.inst.Populate("ARE YOU SURE YOU WANT TO CLEAR YOUR DELETED ADVENTURES? THIS CANNOT BE UNDONE!", "CANCEL", "YES I'M SURE", OnConfirmedClearDeletedAdventures, "LAST CHANCE!", true, 0);
	}

	public void OnConfirmedClearDeletedAdventures(bool confirm)
	{
		if (confirm)
		{
			StartCoroutine(ClearDeletedAdventuresNow());
		}
		else
		{
			NGUITools.SetActive(blocker, false);
		}
	}

	IEnumerator ClearDeletedAdventuresNow()
	{
		// The Contains check keeps ids distinct: deleted entries a, a, b give ids a, b.
		List<string> ids = new List<string>();
		foreach (Adventure a in AdventureManager.inst.adventuresDeleted)
		{
			if (!ids.Contains(a.id))
			{
				ids.Add(a.id);
			}
		}
		yield return null;
		if (ids.Count > 0)
		{
			WWWForm form = new WWWForm();
			form.AddField("userid", UserManager.master.identifier);
			// Join and wrap give one quoted string: ids a, b become 'a','b'. This goes to the same
			// endpoint as the map reset, with the list in place of ALL.
			string _ids = string.Join("','", ids.ToArray());
			_ids = "'" + _ids + "'";
			form.AddField("all", _ids);
			CoroutineHandler.DataConnection(form, "http://gameserver.example/api/clear_userassigned_adventures.php",
				OnClearedDeletedAdventures);
		}
		else
		{
			yield return null;
			yield return null;
			UIAlertBox.inst.Populate("NO DELETED ADVENTURES FOUND!", string.Empty, "OK", null, "RESULTS");
			NGUITools.SetActive(blocker, false);
		}
	}

	/// <summary>
	/// On success, the local deleted list is cleared and saved, and so is the gallery's copy when a
	/// gallery exists. The blocker is lowered on both outcomes.
	/// </summary>
	public void OnClearedDeletedAdventures(string data, bool success)
	{
		if (success)
		{
			AdventureManager.inst.adventuresDeleted.Clear();
			AdventureManager.inst.Save_InternalAdventures(AdventureType.Deleted);
			if (UIGalleryAdventure.inst != null)
				UIGalleryAdventure.inst.localAdventuresDeleted.Clear();
			UIAlertBox.inst.Populate("YOUR DELETED ADVENTURES HAVE BEEN CLEARED. YOU CAN NOW SEARCH FOR AND PLAY THESE ADVENTURES AGAIN!", string.Empty, "AWESOME", null, "RESULTS");
		}
		else
		{
			UIAlertBox.inst.Populate("THERE WAS A SERVER ISSUE CLEARING YOUR DELETED ADVENTURES, PLEASE TRY AGAIN OR CONTACT BRIGHTFORGE STUDIOS!", string.Empty, "OK", null, "ERROR");
		}
		NGUITools.SetActive(blocker, false);
	}
	//DELETED ADVENTURES/////

	//CAMPAIGNS/////
	public void OnClearMyDeletedCampaigns()
	{
		NGUITools.SetActive(blocker, true);
		UIAlertBox.inst.Populate("ARE YOU SURE YOU WANT TO CLEAR YOUR DELETED CAMPAIGNS? THIS CANNOT BE UNDONE!", "CANCEL", "YES I'M SURE", OnConfirmedClearDeletedCampaigns, "LAST CHANCE!", true, 0);
	}

	public void OnConfirmedClearDeletedCampaigns(bool confirm)
	{
		if (confirm)
		{
			StartCoroutine(ClearDeletedCampaignsNow());
		}
		else
		{
			NGUITools.SetActive(blocker, false);
		}
	}

	/// <summary>
	/// Builds the id list from CampaignManager.inst.onlineCampaigns with the same de-duplication
	/// and quoting as the deleted-adventure clear.
	/// </summary>
	IEnumerator ClearDeletedCampaignsNow()
	{
		List<string> ids = new List<string>();
		foreach (Campaign c in CampaignManager.inst.onlineCampaigns)
		{
			if (!ids.Contains(c.id))
			{
				ids.Add(c.id);
			}
		}
		yield return null;
		if (ids.Count > 0)
		{
			WWWForm form = new WWWForm();
			form.AddField("userid", UserManager.master.identifier);
			string _ids = string.Join("','", ids.ToArray());
			_ids = "'" + _ids + "'";
			form.AddField("all", _ids);
			CoroutineHandler.DataConnection(form, "http://gameserver.example/api/clear_userassigned_campaigns.php",
				OnClearedDeletedCampaigns);
		}
		else
		{
			yield return null;
			yield return null;
			UIAlertBox.inst.Populate("NO PLAYED CAMPAIGNS FOUND!", string.Empty, "OK", null, "RESULTS");
			NGUITools.SetActive(blocker, false);
		}
	}

	/// <summary>
	/// Only reports the result without changing any local list, then lowers the blocker on both
	/// outcomes.
	/// </summary>
	public void OnClearedDeletedCampaigns(string data, bool success)
	{
		if (success)
		{
			UIAlertBox.inst.Populate("YOUR DELETED CAMPAIGNS HAVE BEEN CLEARED. YOU CAN NOW SEARCH FOR AND PLAY THESE CAMPAIGNS AGAIN!", string.Empty, "AWESOME", null, "RESULTS");
		}
		else
		{
			UIAlertBox.inst.Populate("THERE WAS A SERVER ISSUE CLEARING YOUR DELETED CAMPAIGNS, PLEASE TRY AGAIN OR CONTACT BRIGHTFORGE STUDIOS!", string.Empty, "OK", null, "ERROR");
		}
		NGUITools.SetActive(blocker, false);
	}
	//CAMPAIGNS/////
}
