/*
 * Runs the game's network fetches for adventure and campaign content as coroutines on one hidden
 * GameObject, which the first public entry point called creates. Each public method makes sure
 * that host exists and starts a matching private iterator. The iterators poll a WWW request every
 * frame against a 10 or 15 second countdown. If GM.isQuitting becomes set, they stop without
 * calling back. A response fails on timeout, on a transport error or when its text holds certain
 * marker strings; accepted payloads are decompressed or parsed with JsonFx, merged into
 * AdventureManager or CampaignManager lists and written to per-user persistent storage.
 * GrabSpecificCampaign and UpdateAdventureList run the single-item iterators one after another.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;

public partial class CoroutineHandler : MonoBehaviour
{
	/// <summary>
	/// Staggers GetAdventureData downloads. Each one that reaches parsing waits p_counter seconds
	/// and post-increments it. The counter is lowered again, clamped to 0..100, after a tiledata
	/// payload is handled. For example, three downloads arriving together wait 0, 1 and 2 seconds.
	/// A payload without tiledata leaves the counter raised until ResetCounter sets it to 0.
	/// </summary>
	static int p_counter;

	/// <summary>
	/// Shared host for every coroutine started here, built on first use. HideAndDontSave keeps it
	/// out of the hierarchy and out of saved scenes.
	/// </summary>
	static CoroutineHandler p_handler = null;

	public static void ResetCounter()
	{
		p_counter = 0;
	}

	/// <summary>
	/// Accepts an id only if it is non-empty, has no invalid file-name characters and no forward or
	/// back slash, and is not "..". For example, "abc" passes, "../x" fails on '/' and "" fails.
	/// The iterators check this before an id is formatted into file names and URLs.
	/// </summary>
	static bool IsFileNameSegment(string id)
	{
		return !string.IsNullOrEmpty(id)
			&& id.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
			&& id.IndexOf('/') < 0
			&& id.IndexOf('\\') < 0
			&& id != "..";
	}

	/// <summary>
	/// Posts the form to url. The callback receives the response text with true, or a message with
	/// false; it is not called if the game is quitting.
	/// </summary>
	public static Coroutine DataConnection(WWWForm q, string url, Action<string, bool> callback)
	{
		if (p_handler == null)
		{
			p_handler = new GameObject("Coroutine Handler")
			{
				hideFlags = HideFlags.HideAndDontSave,
			}.AddComponent<CoroutineHandler>();
		}


		return p_handler.StartCoroutine(DataConnectionImpl(q, url, callback));
	}
	static IEnumerator DataConnectionImpl(WWWForm q, string url, Action<string, bool> callback)
	{
		// Countdown in seconds, reduced by Time.deltaTime each frame, so it runs on scaled game
		// time.
		float timer = 10;

		// The using block disposes the request when the iterator finishes.
		using (WWW connection = new WWW(url, q))
		{
			// Leaves the loop at the first of three events: timeout, completion or quit.
			while (timer > 0 && connection.isDone == false && GM.isQuitting == false)
			{
				timer -= Time.deltaTime;
				yield return null;
			}

			if (GM.isQuitting == false)
			{
				// Still not done here means the countdown ran out.
				if (connection.isDone == false)
				{
					callback("Failed to connect", false);
				}
				else if (connection.error != null)
				{
					callback(connection.error, false);
				}
				else if (connection.text.Contains("Not Found") || connection.text.Contains("FLYNN LIVES") || connection.text.Contains("Could not connect"))
				{
					callback(connection.error, false);
				}
				else
				{
					callback(connection.text, true);
				}
			}
		}
	}


	/// <summary>
	/// Downloads a compressed adventure, merges it into the Map or Shipping list, and stores its
	/// raw bytes and map image. The callback is called only on the failure branches before parsing.
	/// </summary>
	public static Coroutine GetAdventureData(Adventure a, string url, Action<string, byte[], bool, Adventure> callback)
	{
		if (p_handler == null)
		{
			p_handler = new GameObject("Coroutine Handler")
			{
				hideFlags = HideFlags.HideAndDontSave,
			}.AddComponent<CoroutineHandler>();
		}


		return p_handler.StartCoroutine(GetAdventureData_Imp(a, url, callback));
	}
	static IEnumerator GetAdventureData_Imp(Adventure a, string url, Action<string, byte[], bool, Adventure> callback)
	{
		// 15 second budget for the adventure download.
		float timer = 15;

		using (WWW connection = new WWW(url))
		{
			while (timer > 0 && connection.isDone == false && GM.isQuitting == false)
			{
				timer -= Time.deltaTime;
				yield return null;
			}

			if (GM.isQuitting == false)
			{
				if (connection.isDone == false)
				{
					callback("Failed to connect", null, false, a);
				}
				else if (connection.error != null)
				{
					callback(connection.error, null, false, a);
				}
				else if (connection.text.Contains("Not Found") || connection.text.Contains("FLYNN LIVES") || connection.text.Contains("Could not connect"))
				{
					callback(connection.error, null, false, a);
				}
				else if (!IsFileNameSegment(a.id))
				{
					callback("Invalid id", null, false, a);
				}
				else
				{
					// Waits the current counter value and raises the counter for the next
					// download, as described on p_counter.
					yield return new WaitForSeconds(p_counter++);

					// The payload is compressed text; the presence of "tiledata" is the only test
					// that it holds adventure data.
					string data = ZipHelper.UncompressString(connection.bytes);

					if (data.Contains("tiledata"))
					{
						// The parsed object only confirms that the payload deserializes. The entry
						// that gets merged is a, and the raw compressed bytes are what get saved.
						AdventureData ad = new Pathfinding.Serialization.JsonFx.JsonReader(
						data, AdventureManager.inst.readerSettings).Deserialize(typeof(AdventureData)) as AdventureData;

						if (ad != null)
						{
							// Lookup order: the Map list first, then Shipping. An adventure found
							// in neither is appended to Shipping.
							if (AdventureManager.inst.adventureTools.AdventureExists(a, AdventureType.Map))
							{
								// this means the user is downloading a campaign they already have a version of
								Adventure find = AdventureManager.inst.adventuresMap.Find(x => x.id == a.id);
								if (find != null)
								{
									find.CopyFrom(a);
									// Only Map entries are flagged as new, and their ratings
									// report index is reset to -1.
									find.isNew = true;

									AdventureRatings ar = AdventureManager.inst.ratings.Find(x => x.id == a.id);
									if (ar != null)
									{
										ar.current_report = -1;
									}
								}
								// In editor grabbing mode each handled adventure is also loaded
								// immediately.
								if (AdventureManager.inst.adventureTools.isGrabbingInEditor)
								{
									uTools.Log(string.Format("LOADING: {0}", a.name), Color.magenta);
									AdventureManager.inst.LoadAdventure(a);
								}
							}
							else if (AdventureManager.inst.adventureTools.AdventureExists(a, AdventureType.Shipping))
							{
								Adventure find = AdventureManager.inst.adventuresShipping.Find(x => x.id == a.id);
								if (find != null)
								{
									find.CopyFrom(a);
								}
								if (AdventureManager.inst.adventureTools.isGrabbingInEditor)
								{
									uTools.Log(string.Format("LOADING: {0}", a.name), Color.magenta);
									AdventureManager.inst.LoadAdventure(a);
								}
							}
							else
							{
								AdventureManager.inst.adventuresShipping.Add(a);

								if (AdventureManager.inst.adventureTools.isGrabbingInEditor)
								{
									uTools.Log(string.Format("LOADING: {0}", a.name), Color.magenta);
									AdventureManager.inst.LoadAdventure(a);
								}
							}


							// Stores the still-compressed bytes under the adventure id.
							AdventureManager.inst.adventureTools.SaveAdventureData_MapBytes(connection.bytes, a.id);

							// Fetches the map image m_{id}.png. A failed fetch is only logged and
							// does not undo the data save above.
							string fileName = string.Format("m_{0}.png", a.id);

							WWW w = new WWW(string.Format("http://game-host.example/adventures/{0}", fileName));
							// Yielding the WWW waits until it completes, with no countdown.
							yield return w;

							if (string.IsNullOrEmpty(w.error))
							{
								FileIO.SaveBytesPersistent_User(UserManager.master, fileName, w.bytes);
							}
							else
							{
								Debug.LogError("Could not retrieve " + fileName);
							}
						}
						else
						{
							uTools.Log("FAILED TO EXTRACT ADVENTURE DATA!", Color.magenta);
						}

						// Lowers the stagger counter after a tiledata payload, whether or not it
						// parsed.
						p_counter = Mathf.Clamp(p_counter - 1, 0, 100);
					}
					else
					{
						// No callback is made and p_counter stays raised on this path.
						Debug.LogError("No data");
					}
				}
			}
		}
	}

	/// <summary>
	/// Downloads a compressed adventure, assigns the parsed data to a and loads it at once. Nothing
	/// is saved, there is no stagger, and the id is not checked.
	/// </summary>
	public static Coroutine GetAdventureDataMods(Adventure a, string url, Action<string, byte[], bool, Adventure> callback)
	{
		if (p_handler == null)
		{
			p_handler = new GameObject("Coroutine Handler")
			{
				hideFlags = HideFlags.HideAndDontSave,
			}.AddComponent<CoroutineHandler>();
		}


		return p_handler.StartCoroutine(GetAdventureDataMods_Imp(a, url, callback));
	}
	static IEnumerator GetAdventureDataMods_Imp(Adventure a, string url, Action<string, byte[], bool, Adventure> callback)
	{
		float timer = 15;

		using (WWW connection = new WWW(url))
		{
			while (timer > 0 && connection.isDone == false && GM.isQuitting == false)
			{
				timer -= Time.deltaTime;
				yield return null;
			}

			if (GM.isQuitting == false)
			{
				if (connection.isDone == false)
				{
					callback("Failed to connect", null, false, a);
				}
				else if (connection.error != null)
				{
					callback(connection.error, null, false, a);
				}
				else if (connection.text.Contains("Not Found") || connection.text.Contains("FLYNN LIVES") || connection.text.Contains("Could not connect"))
				{
					callback(connection.error, null, false, a);
				}
				else
				{
					// Decompresses and parses the same way as GetAdventureData_Imp, but keeps the
					// result in a.data.
					string data = ZipHelper.UncompressString(connection.bytes);

					if (data.Contains("tiledata"))
					{
						AdventureData ad = new Pathfinding.Serialization.JsonFx.JsonReader(data, AdventureManager.inst.readerSettings).Deserialize(typeof(AdventureData)) as AdventureData;

						if (ad != null)
						{
							a.data = ad;
							AdventureManager.inst.LoadAdventure(a);
						}
						else
						{
							uTools.Log("FAILED TO EXTRACT ADVENTURE DATA!", Color.magenta);
						}
					}
					else
					{
						Debug.LogError("No data");
					}
				}
			}
		}
	}

	// This method is used to grab a map bytes again and store it to our saved data folder
	public static Coroutine GrabMapAgain(string id)
	{
		if (p_handler == null)
		{
			p_handler = new GameObject("Coroutine Handler")
			{
				hideFlags = HideFlags.HideAndDontSave,
			}.AddComponent<CoroutineHandler>();
		}

		return p_handler.StartCoroutine(GrabMapAgain_Imp(id));
	}
	/// <summary>
	/// Downloads m_{id}.png into user persistent storage. There is no callback, so a bad id,
	/// timeout or error ends silently.
	/// </summary>
	static IEnumerator GrabMapAgain_Imp(string id)
	{
		if (!IsFileNameSegment(id))
		{
			yield break;
		}

		string fileName = string.Format("m_{0}.png", id);
		string online = string.Format("http://game-host.example/adventures/{0}", fileName);

		float timer = 10;

		// This request is not inside a using block, unlike the form requests.
		WWW www = new WWW(online);

		while (timer > 0 && www.isDone == false && GM.isQuitting == false)
		{
			timer -= Time.deltaTime;
			yield return null;
		}

		if (GM.isQuitting == false)
		{
			// Saves only a completed download with no error text.
			if (www.isDone && string.IsNullOrEmpty(www.error))
			{
				FileIO.SaveBytesPersistent_User(UserManager.master, fileName, www.bytes);
			}
		}
	}
	
	// This method is used to grab an adventure's data again and store it to our saved data folder
	public static Coroutine GrabAdventureDataAgain(string id)
	{
		if (p_handler == null)
		{
			p_handler = new GameObject("Coroutine Handler")
			{
				hideFlags = HideFlags.HideAndDontSave,
			}.AddComponent<CoroutineHandler>();
		}

		return p_handler.StartCoroutine(GrabAdventureDataAgain_Imp(id));
	}
	/// <summary>
	/// Downloads data_{id} from the server and saves it locally as {id}.bytes. Failures are silent.
	/// </summary>
	static IEnumerator GrabAdventureDataAgain_Imp(string id)
	{
		if (!IsFileNameSegment(id))
		{
			yield break;
		}

		string fileName = string.Format("data_{0}", id);
		string fileNameSave = string.Format("{0}.bytes", id);
		string online = string.Format("http://game-host.example/adventures/{0}", fileName);

		float timer = 10;

		WWW www = new WWW(online);

		while (timer > 0 && www.isDone == false && GM.isQuitting == false)
		{
			timer -= Time.deltaTime;
			yield return null;
		}

		if (GM.isQuitting == false)
		{
			if (www.isDone && string.IsNullOrEmpty(www.error))
			{
				FileIO.SaveBytesPersistent_User(UserManager.master, fileNameSave, www.bytes);
			}
		}
	}


    /// <summary>
    /// Posts the form to the fixed adventure gallery endpoint. The callback contract is the same as
    /// DataConnection.
    /// </summary>
    public static Coroutine GrabGalleryAdventures(WWWForm form, Action<string, bool> callback)
    {
        if (p_handler == null)
        {
            p_handler = new GameObject("Coroutine Handler")
            {
                hideFlags = HideFlags.HideAndDontSave,
            }.AddComponent<CoroutineHandler>();
        }

        return p_handler.StartCoroutine(GrabGalleryAdventures_Imp(form, callback));
    }
    static IEnumerator GrabGalleryAdventures_Imp(WWWForm form, Action<string, bool> callback)
	{
		float timer = 15;

		using (WWW connection = new WWW("http://game-host.example/flynn/adventure_gallery_8.php", form))
		{
			while (timer > 0 && connection.isDone == false && GM.isQuitting == false)
			{
				timer -= Time.deltaTime;
				yield return null;
			}

			if (GM.isQuitting == false)
			{
				if (connection.isDone == false)
				{
					callback("Failed to connect", false);
				}
				else if (connection.error != null)
				{
					callback(connection.error, false);
				}
				else if (connection.text.Contains("Not Found") || connection.text.Contains("FLYNN LIVES") || connection.text.Contains("Could not connect"))
				{
					callback(connection.error, false);
				}
				else
				{
					callback(connection.text, true);
				}
			}
		}
	}


    /// <summary>
    /// Posts the form to the fixed campaign gallery endpoint. The callback contract is the same as
    /// DataConnection.
    /// </summary>
    public static Coroutine GrabGalleryCampaigns(WWWForm form, Action<string, bool> callback)
    {
        if (p_handler == null)
        {
            p_handler = new GameObject("Coroutine Handler")
            {
                hideFlags = HideFlags.HideAndDontSave,
            }.AddComponent<CoroutineHandler>();
        }

        return p_handler.StartCoroutine(GrabGalleryCampaigns_Imp(form, callback));
    }
    static IEnumerator GrabGalleryCampaigns_Imp(WWWForm form, Action<string, bool> callback)
	{
		float timer = 15;

		using (WWW connection = new WWW("http://game-host.example/flynn/campaign_gallery2.php", form))
		{
			while (timer > 0 && connection.isDone == false && GM.isQuitting == false)
			{
				timer -= Time.deltaTime;
				yield return null;
			}

			if (GM.isQuitting == false)
			{
				if (connection.isDone == false)
				{
					callback("Failed to connect", false);
				}
				else if (connection.error != null)
				{
					callback(connection.error, false);
				}
				else if (connection.text.Contains("Not Found") || connection.text.Contains("FLYNN LIVES") || connection.text.Contains("Could not connect"))
				{
					callback(connection.error, false);
				}
				else
				{
					callback(connection.text, true);
				}
			}
		}
	}


	public static Coroutine GrabAdventureIcon(string id, Action<byte[], bool> callback)
	{
		if (p_handler == null)
		{
			p_handler = new GameObject("Coroutine Handler")
			{
				hideFlags = HideFlags.HideAndDontSave,
			}.AddComponent<CoroutineHandler>();
		}

		return p_handler.StartCoroutine(GrabAdventureIcon_Imp(id, callback));
	}
	/// <summary>
	/// Returns icon bytes, loading a local copy when one exists and otherwise downloading, saving
	/// and returning it. When the game is quitting, no callback fires after the download.
	/// </summary>
	static IEnumerator GrabAdventureIcon_Imp(string id, Action<byte[], bool> callback)
	{
		if (!IsFileNameSegment(id))
		{
			callback(null, false);
			yield break;
		}

		string fileName = string.Format("m_{0}.png", id);

		// Cache test: the file is looked for under GM.dataPath and then read with
		// LoadBytesFromPersistent.
		if (File.Exists(string.Format("{0}/{1}", GM.dataPath, fileName)))
		{
			callback(FileIO.LoadBytesFromPersistent(fileName), true);
			yield break;
		}

		string online = string.Format("http://game-host.example/adventures/{0}", fileName);

		float timer = 10;

		WWW www = new WWW(online);

		while (timer > 0 && www.isDone == false && GM.isQuitting == false)
		{
			timer -= Time.deltaTime;
			yield return null;
		}

		if (GM.isQuitting == false)
		{
			if (www.isDone && string.IsNullOrEmpty(www.error))
			{
				// Saves before reporting, so the next call for the same id can find the local
				// file.
				FileIO.SaveBytesPersistent_User(UserManager.master, fileName, www.bytes);
				callback(www.bytes, true);
				yield break;
			}
			else
			{
				callback(null, false);
			}

			yield return null;
		}
	}



    public static Coroutine GrabCampaignAdventure(string id, Action<bool, string> callback)
    {
        if (p_handler == null)
        {
            p_handler = new GameObject("Coroutine Handler")
            {
                hideFlags = HideFlags.HideAndDontSave,
            }.AddComponent<CoroutineHandler>();
        }

        return p_handler.StartCoroutine(GrabCampaignAdventure_Imp(id, callback));
    }
    /// <summary>
    /// Fetches one campaign adventure's listing and data by id. It reports (true, id) after merging
    /// the adventure into adventuresCampaign and saving its data bytes. GrabSpecificCampaign_Imp
    /// also runs it directly for each campaign adventure.
    /// </summary>
    static IEnumerator GrabCampaignAdventure_Imp(string id, Action<bool, string> callback)
    {
        if (!IsFileNameSegment(id))
        {
            callback(false, null);
            yield break;
        }

        string url = "http://game-host.example/flynn/adventure_retrieve_specific_campaign.php";

        WWWForm form = new WWWForm();
        // The request sends the current user's identifier together with the adventure id.
        form.AddField("userid", UserManager.master.identifier);
        form.AddField("id", id);

        float timer = 15;

        using (WWW connection = new WWW(url, form))
        {
            while (timer > 0 && connection.isDone == false && GM.isQuitting == false)
            {
                timer -= Time.deltaTime;
                yield return null;
            }

            if (GM.isQuitting == false)
            {
                if (connection.isDone == false)
                {
                    callback(false, null);
                }
                else if (connection.error != null)
                {
                    callback(false, null);
                }
                else if (connection.text.Contains("Not Found") || connection.text.Contains("FLYNN LIVES") || connection.text.Contains("Could not connect"))
                {
                    callback(false, null);
                }
                else if (connection.text.Contains("timeOfDay"))
                {
                    IList<Adventure> temp = new Pathfinding.Serialization.JsonFx.JsonReader(connection.text, AdventureManager.inst.readerSettings).Deserialize(typeof(IList<Adventure>)) as IList<Adventure>;

                    // check if user has campaign before trying to download it

                    if (temp.Count > 0 && temp[0] != null)
                    {
                        // The adventure data is a second download with no countdown.
                        WWW w = new WWW(string.Format("http://game-host.example/adventures/data_{0}", id));
                        yield return w;

                        if (string.IsNullOrEmpty(w.error))
                        {
                            Adventure a = AdventureManager.inst.adventuresCampaign.Find(x => x.id == id);
                            if (a != null)
                            {
                                // An existing campaign entry is updated in place; otherwise the
                                // downloaded entry is appended.
                                a.UpdateFrom(temp[0]);
                            }
                            else
                            {
                                AdventureManager.inst.adventuresCampaign.Add(temp[0]);
                            }

                            // Data bytes are stored only after the listing entry has been merged.
                            AdventureManager.inst.adventureTools.SaveAdventureData_MapBytes(w.bytes, id);

                            callback(true, id);
                            yield break;
                        }
                        else
                        {
                            Debug.LogError("Could not retrieve data for " + id);
                        }
                    }
                }
            }
        }

        // The timeOfDay paths that found no usable first entry, or whose data download failed,
        // report failure here, as do responses without timeOfDay.
        if (GM.isQuitting == false)
        {
            callback(false, null);
        }
    }

	public static Coroutine GrabSpecificAdventure(string id, Action<bool, string> callback)
	{
		if (p_handler == null)
		{
			p_handler = new GameObject("Coroutine Handler")
			{
				hideFlags = HideFlags.HideAndDontSave,
			}.AddComponent<CoroutineHandler>();
		}

		return p_handler.StartCoroutine(GrabSpecificAdventure_Imp(id, callback));
	}
	/// <summary>
	/// Same flow as GrabCampaignAdventure_Imp, but it updates the gallery status text and appends
	/// the entry to adventuresMap.
	/// </summary>
	static IEnumerator GrabSpecificAdventure_Imp(string id, Action<bool, string> callback)
	{
		if (!IsFileNameSegment(id))
		{
			callback(false, null);
			yield break;
		}

		// Status text is set before the request and changed again before the data download.
		UIGalleryAdventure.inst.mainResultInfo.text = "DOWNLOADING ADVENTURE...";

		string url = "http://game-host.example/flynn/adventure_retrieve_specific.php";

		WWWForm form = new WWWForm();
		form.AddField("userid", UserManager.master.identifier);
		form.AddField("id", id);

		float timer = 15;

		using (WWW connection = new WWW(url, form))
		{
			while (timer > 0 && connection.isDone == false && GM.isQuitting == false)
			{
				timer -= Time.deltaTime;
				yield return null;
			}

			if (GM.isQuitting == false)
			{
				if (connection.isDone == false)
				{
					callback(false, null);
				}
				else if (connection.error != null)
				{
					callback(false, null);
				}
				else if (connection.text.Contains("Not Found") || connection.text.Contains("FLYNN LIVES") || connection.text.Contains("Could not connect"))
				{
					callback(false, null);
				}
				else if (connection.text.Contains("timeOfDay"))
				{
					IList<Adventure> temp = new Pathfinding.Serialization.JsonFx.JsonReader(connection.text, AdventureManager.inst.readerSettings).Deserialize(typeof(IList<Adventure>)) as IList<Adventure>;

					if (temp.Count > 0 && temp[0] != null)
					{
						UIGalleryAdventure.inst.mainResultInfo.text = "DOWNLOADING ADVENTURE DATA...";

						WWW w = new WWW(string.Format("http://game-host.example/adventures/data_{0}", id));
						yield return w;

						if (string.IsNullOrEmpty(w.error))
						{
							// The entry is appended directly, without a lookup for an existing Map
							// entry.
							AdventureManager.inst.adventuresMap.Add(temp[0]);
							AdventureManager.inst.adventureTools.SaveAdventureData_MapBytes(w.bytes, id);

							callback(true, id);
							yield break;
						}
						else
						{
							Debug.LogError("Could not retrieve data for " + id);
						}
					}
				}
			}
		}

		if (GM.isQuitting == false)
		{
			callback(false, null);
		}
	}



	public static Coroutine GrabSpecificCampaign(string id, Action<bool, string, string, Campaign> callback)
	{
		if (p_handler == null)
		{
			p_handler = new GameObject("Coroutine Handler")
			{
				hideFlags = HideFlags.HideAndDontSave,
			}.AddComponent<CoroutineHandler>();
		}

		return p_handler.StartCoroutine(GrabSpecificCampaign_Imp(id, callback));
	}
	/// <summary>
	/// Resolves a campaign by id, downloads each of its adventures in order, and then registers it.
	/// On success the callback receives true, the id, the first adventure id and the Campaign. On
	/// failure it receives false with the id and nulls.
	/// </summary>
	static IEnumerator GrabSpecificCampaign_Imp(string id, Action<bool, string, string, Campaign> callback)
	{
		if (!IsFileNameSegment(id))
		{
			callback(false, id, null, null);
			yield break;
		}

		string url = "http://game-host.example/flynn/campaign_retrieve_specific.php";

		WWWForm form = new WWWForm();
		form.AddField("userid", UserManager.master.identifier);
		form.AddField("id", id);

		float timer = 15;
		// Holds the matched listing once the request block ends. It stays null unless the response
		// checks below pass.
		CampaignTemp found = null;

		using (WWW connection = new WWW(url, form))
		{
			while (timer > 0 && connection.isDone == false && GM.isQuitting == false)
			{
				timer -= Time.deltaTime;
				yield return null;
			}

			// Quitting ends the iterator with no callback, while a timeout falls through and
			// reports failure.
			if (GM.isQuitting)
			{
				yield break;
			}

			// The body must be complete and error-free, contain "ids" and none of the marker
			// strings.
			if (connection.isDone && connection.error == null && connection.text.Contains("ids")
				&& !connection.text.Contains("Not Found") && !connection.text.Contains("FLYNN LIVES") && !connection.text.Contains("Could not connect"))
			{
				IList<CampaignTemp> temp = new Pathfinding.Serialization.JsonFx.JsonReader(connection.text, AdventureManager.inst.readerSettings).Deserialize(typeof(IList<CampaignTemp>)) as IList<CampaignTemp>;
				// The first entry is accepted only if its id equals the requested id.
				if (temp != null && temp.Count > 0 && temp[0] != null && temp[0].id == id)
				{
					found = temp[0];
				}
			}
		}

		if (found == null)
		{
			callback(false, id, null, null);
			yield break;
		}

		// An existing online Campaign is reused and updated in place before the adventures
		// download. A later failure therefore leaves its copied fields changed, although it is not
		// added to the list.
		Campaign c = CampaignManager.inst.onlineCampaigns.Find(x => x.id == id);
		if (c == null)
		{
			c = new Campaign();
		}
		c.CopyFromTemp(found);
		c.state = AdventureState.PUBLISHED;

		// Each adventure of the campaign comes down as GrabCampaignAdventure fetches one; the
		// campaign joins the online list only when all of them arrived.
		for (int i = 0; i < c.adventures.Count; i++)
		{
			UICampaignLoader.inst.downloadingMessage.text = string.Format("DOWNLOADING ADVENTURE {0} OF {1}...", i + 1, c.adventures.Count);
			bool ok = false;
			// Runs the adventure fetch inline and waits for it. The lambda records its success
			// flag in ok, and the entries of c.adventures serve as adventure ids.
			yield return p_handler.StartCoroutine(GrabCampaignAdventure_Imp(c.adventures[i], (success, aid) => ok = success));
			// Quitting is checked before ok, because a quit leaves ok false and must not be
			// reported as a failure.
			if (GM.isQuitting)
			{
				yield break;
			}
			if (!ok)
			{
				callback(false, id, null, null);
				yield break;
			}
		}

		// Contains prevents a reused campaign from being listed twice.
		if (!CampaignManager.inst.onlineCampaigns.Contains(c))
		{
			CampaignManager.inst.onlineCampaigns.Add(c);
		}
		c.LoadProgress();
		// The third argument is the first adventure id, or null for a campaign with no adventures.
		callback(true, id, c.adventures.Count > 0 ? c.adventures[0] : null, c);
	}

	/// <summary>
	/// Refreshes an adventure already known locally: it downloads the compressed data from url,
	/// updates the matching list entry, and saves the bytes and map image. The callback receives a
	/// with the outcome.
	/// </summary>
	public static Coroutine UpdateAdventure(Adventure a, string url, Action<Adventure, bool> callback)
	{
		if (p_handler == null)
		{
			p_handler = new GameObject("Coroutine Handler")
			{
				hideFlags = HideFlags.HideAndDontSave,
			}.AddComponent<CoroutineHandler>();
		}


		return p_handler.StartCoroutine(UpdateAdventure_Imp(a, url, callback));
	}
	static IEnumerator UpdateAdventure_Imp(Adventure a, string url, Action<Adventure, bool> callback)
	{
		float timer = 15;

		using (WWW connection = new WWW(url))
		{
			while (timer > 0 && connection.isDone == false && GM.isQuitting == false)
			{
				timer -= Time.deltaTime;
				yield return null;
			}

			if (GM.isQuitting == false)
			{
				// Every early failure reports (a, false) and ends the iterator.
				if (connection.isDone == false)
				{
					callback(a, false);
					yield break;
				}
				else if (connection.error != null)
				{
					callback(a, false);
					yield break;
				}
				else if (connection.text.Contains("Not Found") || connection.text.Contains("FLYNN LIVES") || connection.text.Contains("Could not connect"))
				{
					callback(a, false);
					yield break;
				}
				else if (!IsFileNameSegment(a.id))
				{
					callback(a, false);
					yield break;
				}
				else
				{
					string data = ZipHelper.UncompressString(connection.bytes);

					if (data.Contains("tiledata"))
					{
						AdventureData ad = new Pathfinding.Serialization.JsonFx.JsonReader(data, AdventureManager.inst.readerSettings).Deserialize(typeof(AdventureData)) as AdventureData;

						if (ad != null)
						{
							Adventure find = null;
							bool found = false;

							// only map
							if (string.IsNullOrEmpty(a.campaignID))
							{
								find = AdventureManager.inst.adventuresMap.Find(x => x.id == a.id);
								if (find != null)
								{
									find.CopyFrom(a);
									find.isNew = true;

									AdventureRatings ar = AdventureManager.inst.ratings.Find(x => x.id == a.id);
									if (ar != null)
									{
										ar.current_report = -1;
									}

									found = true;
								}
								else
								{
									find = AdventureManager.inst.adventuresShipping.Find(x => x.id == a.id);
									if (find != null)
									{
										find.CopyFrom(a);
										found = true;
									}
									else
									{
										find = AdventureManager.inst.adventuresDeleted.Find(x => x.id == a.id);
										if (find != null)
										{
											find.CopyFrom(a);
											found = true;
										}
										else
										{
											AdventureManager.inst.adventuresShipping.Add(a);
											found = true;
										}
									}
								}		
							}
							else
							{
								find = AdventureManager.inst.adventuresCampaign.Find(x => x.id == a.id);
								if (find != null)
								{
									find.CopyFrom(a);
									found = true;
								}
							}

							if (found)
							{
								// Saving happens only when an entry was matched or added, and it
								// writes the raw compressed bytes as {id}.bytes.
								FileIO.SaveBytesPersistent_User(UserManager.master, string.Format("{0}.bytes", a.id), connection.bytes);

								// Waits one frame between the file write and the image request.
								yield return null;

								string fileName = string.Format("m_{0}.png", a.id);

								WWW w = new WWW(string.Format("http://game-host.example/adventures/{0}", fileName));
								yield return w;

								if (string.IsNullOrEmpty(w.error))
								{
									FileIO.SaveBytesPersistent_User(UserManager.master, fileName, w.bytes);
								}
								else
								{
									Debug.LogError("Could not retrieve " + fileName);
								}
							}
						}
						else
						{
							uTools.Log("FAILED TO EXTRACT ADVENTURE DATA!", Color.magenta);
						}
					}
				}
			}
		}

		// Every path that did not break early ends here. Once the response passed its checks, true
		// is reported whatever parsing and lookup produced.
		if (GM.isQuitting == false)
		{
			yield return null;
			callback(a, true);
		}
	}


	public static Coroutine UpdateAdventureList(List<Adventure> theList, Action<Adventure, bool> callback)
	{
		if (p_handler == null)
		{
			p_handler = new GameObject("Coroutine Handler")
			{
				hideFlags = HideFlags.HideAndDontSave,
			}.AddComponent<CoroutineHandler>();
		}

		return p_handler.StartCoroutine(UpdateAdventureList_Imp(theList, callback));
	}
	static IEnumerator UpdateAdventureList_Imp(List<Adventure> theList, Action<Adventure, bool> callback)
	{
		// One at a time: each adventure's data and map image are fetched and stored, then the
		// callback reports it before the next starts.
		for (int i = 0; i < theList.Count && GM.isQuitting == false; i++)
		{
			Adventure a = theList[i];
			// Each step waits for the nested update to finish. The data URL is built from the
			// adventure id, and the same callback reports every adventure. The loop condition
			// stops before the next item when quitting.
			yield return p_handler.StartCoroutine(UpdateAdventure_Imp(a, string.Format("http://game-host.example/adventures/data_{0}", a.id), callback));
		}
	}
}
