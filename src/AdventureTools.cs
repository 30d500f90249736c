/*
 * Manages adventure content for the game: saving adventure data as compressed JSON, copying
 * bundled map data and icons into the game's data folder, merging a bundled adventure list into
 * the shipping list, reporting play stats and quits to a server, loading and saving ratings and
 * moderation lists, and picking and downloading the next adventure to play. Most shared state
 * lives on AdventureManager.inst (adventuresMap, adventuresShipping, ratings, moderation, and
 * several flags), which these methods read and change in place. Network calls go through
 * CoroutineHandler.DataConnection and finish in the matching *_Complete callback, which receives
 * the reply text and a success flag. CopyDataToCache and RetrieveNewAdventure_Nice both branch on
 * adventuresMap.Count, so the map list should be loaded before they run.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System;
using Pathfinding.Serialization.JsonFx;

public class AdventureTools : MonoBehaviour {

	public Texture2D bustedMapImage;

	/// <summary>
	/// Set to true by RetrieveSingleAdventure and RetrieveSingleAdventureMods and back to false by
	/// RetrieveOnlineAdventures. Only those three methods write it here.
	/// </summary>
	public bool isGrabbingInEditor;
    /// <summary>
    /// Serializes the whole AdventureData to JSON, compresses it with ZipHelper and stores it for
    /// the master user under "&lt;id&gt;.bytes", so id "abc" becomes "abc.bytes". A null argument
    /// does nothing.
    /// </summary>
    public void SaveAdventureData_Map(AdventureData ad)
    {
        if (ad != null)
        {
            string fileName = string.Format("{0}.bytes", ad.id);

            StringBuilder sb = new StringBuilder();
            new JsonWriter(sb).Write(ad);
            byte[] raw = ZipHelper.CompressString(sb.ToString());
            
            FileIO.SaveBytesPersistent_User(UserManager.master, fileName, raw);
        }
    }

	/// <summary>
	/// Writes the given bytes unchanged: no JSON serialization or compression happens here, unlike
	/// SaveAdventureData_Map, though both use the same "&lt;id&gt;.bytes" file name. A null array
	/// does nothing.
	/// </summary>
	public void SaveAdventureData_MapBytes(byte[] b, string id)
	{
        if (b != null)
		{
            string fileName = string.Format("{0}.bytes", id);
            
            FileIO.SaveBytesPersistent_User(UserManager.master, fileName, b);
		}
	}

	/// <summary>
	/// Reads the adventure list bundled in Resources. When the list has entries, it copies the
	/// streaming map files and then either installs the whole list as the shipping list or merges
	/// it into the lists already loaded. copyCacheLoaded is false while this runs and true
	/// afterwards, including when the asset is missing or empty. Nothing here yields, so both
	/// writes happen within a single call.
	/// </summary>
	public void CopyDataToCache()
	{
		AdventureManager.inst.copyCacheLoaded = false;
		
		TextAsset ta = Resources.Load("AdventureData/DEMO_IA", typeof(TextAsset)) as TextAsset;

		if (ta != null)
		{
			// Uses the manager's shared reader settings, so the Adventure list is read the same
			// way as the other adventure JSON read through AdventureManager.
			IList<Adventure> temp = new JsonReader(ta.text, AdventureManager.inst.readerSettings).Deserialize<IList<Adventure>>();
				
			if (temp.Count > 0)
			{
				// Runs on every call with a non-empty list, before either branch, so the bundled
				// .bytes and .png files are refreshed in GM.dataPath whether or not any adventure
				// entries change.
				CopyStreamingMapData();

				// INSTALL ALL SHIPPING
				if (!AdventureManager.inst.foundShippingAdventures && AdventureManager.inst.adventuresMap.Count == 0)
				{
					uTools.Log("COPYING ALL SHIPPING DATA", Color.red);
					
					// A new list is built from temp, so later edits to the shipping list do not
					// change the deserialized list.
					AdventureManager.inst.adventuresShipping = new List<Adventure>(temp);
					
					byte[] raw = ZipHelper.CompressString(ta.text);
					
					// Compresses the original asset text rather than re-serializing the parsed
					// list, so "SA" holds exactly the bundled JSON.
					FileIO.SaveBytesDualLoaction_User(UserManager.master, "SA", raw);
				}
				else // OTHERWISE WE JUST WANT TO FIND NEW DATA
				{
					// Merge path, taken whenever shipping adventures were already found or the map
					// list has entries. Each bundled entry is matched by id and then added,
					// updated or left alone.
					uTools.Log(string.Format("CHECKING {0} ITEMS", temp.Count), Color.red);
					
					Adventure checkA = null;

					for (int i=0; i<temp.Count; i++)
					{
						bool needsUpdate = false;

						if (temp[i] != null)
						{
							// The delegate captures the loop variable i. That is fine because
							// List.Find runs synchronously, before i changes.
							checkA = AdventureManager.inst.adventuresMap.Find(delegate(Adventure p) { return p.id == temp[i].id; } );

							// IF NOT FOUND, WE NEED TO PUT IT IN WE ONLY DO THIS ON SHIPPING, OTHERWISE WE WOULD JUST KEEP GETTING THEM WITH VERSION CONTROL
							if (checkA == null)
							{
								// An id missing from the map list is looked up in the shipping
								// list next. An entry counts as new only when neither list has it.
								checkA = AdventureManager.inst.adventuresShipping.Find(delegate(Adventure p) { return p.id == temp[i].id; } );
							}

							if (checkA == null)
							{
								// Example: a bundled id found in neither list is appended to
								// shipping, and needsSaving is set so the change is stored later.
								AdventureManager.inst.adventuresShipping.Add(temp[i]);
								AdventureManager.inst.needsSaving = true;
								needsUpdate = true;
								uTools.Log(string.Format("Adding {0}", temp[i].name), Color.red);
							}
							else if (checkA.version < temp[i].version)
							{
								// IF VERSION WAS UPDATED, THEN PLAYER WILL NEED TO RE-DOWNLOAD AGAIN TO START WORKING
								temp[i].demo = temp[i].creatorid == "SOLLERIO";
								// CopyFrom overwrites the matched entry in place, so whichever
								// list holds it now has the bundled data. Example: stored version
								// 2 and bundled version 3 gives an update; equal or higher stored
								// versions are left untouched.
								checkA.CopyFrom(temp[i]);
								// isNew marks the updated entry. needsSaving is set as well so the
								// change is persisted.
								checkA.isNew = true;
								needsUpdate = true;
								AdventureManager.inst.needsSaving = true;
								uTools.Log(string.Format("Updating {0}", temp[i].name), Color.red);
							}
							else
							{
								// NO VERSION CHANGE, SO DON'T WORRY
							}
						}
					}
				}
			}
			
			temp = null;
		}
		
		// Set unconditionally, so anything waiting on this flag continues even when no bundled
		// data was found.
		AdventureManager.inst.copyCacheLoaded = true;
	}

    /// <summary>
    /// Copies "&lt;id&gt;.bytes" and "m_&lt;id&gt;.png" from the Raw folder under
    /// Application.dataPath into GM.dataPath, overwriting existing files. File.Copy throws when a
    /// source is missing, and a failure on the data file stops the icon copy.
    /// </summary>
    void CopyStreamingMapData_IOS(string id)
    {
        string sourcePath = string.Format("{0}/Raw/{1}.bytes", Application.dataPath, id);
        string destPath = string.Format("{0}/{1}.bytes", GM.dataPath, id);
        File.Copy(sourcePath, destPath, true);

        sourcePath = string.Format("{0}/Raw/m_{1}.png", Application.dataPath, id);
        destPath = string.Format("{0}/m_{1}.png", GM.dataPath, id);
        File.Copy(sourcePath, destPath, true);
    }

    /// <summary>
    /// Copies one adventure's data file and icon from streamingAssetsPath into GM.dataPath through
    /// FileIO.CopyBytes with overwrite set. The file names follow the same "&lt;id&gt;.bytes" and
    /// "m_&lt;id&gt;.png" pattern as the iOS version.
    /// </summary>
    void CopyStreamingMapData(string id)
    {
        // DATA
        string sourcePath = string.Format("{0}/{1}.bytes", Application.streamingAssetsPath, id);
        string destPath = string.Format("{0}/{1}.bytes", GM.dataPath, id);
        FileIO.CopyBytes(sourcePath, destPath, true);

        // ICON
        sourcePath = string.Format("{0}/m_{1}.png", Application.streamingAssetsPath, id);
        destPath = string.Format("{0}/m_{1}.png", GM.dataPath, id);
        FileIO.CopyBytes(sourcePath, destPath, true);

        uTools.Log(string.Format("COPY DATA FOR {0}", id), Color.red);
    }

    /// <summary>
    /// Coroutine version of the single-adventure copy. On Android, streaming assets sit inside the
    /// package and are read through WWW rather than the file system. Each yield waits for one read
    /// to finish before its bytes are saved to user storage.
    /// </summary>
    IEnumerator CopyStreamingMapData_Android(string id)
    {
        // DATA
        string filein = string.Format("{0}/{1}.bytes", Application.streamingAssetsPath, id);
        string fileout = string.Format("{0}.bytes", id);

        // The data file is read first and the icon second. Each WWW result is saved as soon as it
        // arrives.
        WWW reader = new WWW(filein);
        yield return reader;

        FileIO.SaveBytesPersistent_User(UserManager.master, fileout, reader.bytes);

        // ICON
        filein = string.Format("{0}/m_{1}.png", Application.streamingAssetsPath, id);
        fileout = string.Format("m_{0}.png", id);
        
        reader = new WWW(filein);
        yield return reader;
        
        FileIO.SaveBytesPersistent_User(UserManager.master, fileout, reader.bytes);
    }

    /// <summary>
    /// Scans only the top level of streamingAssetsPath, because Directory.GetFiles is not
    /// recursive. Any path containing ".meta" is skipped first, so "x.png.meta" is excluded even
    /// though it contains ".png". The extension tests are substring checks, not suffix checks.
    /// </summary>
    void CopyStreamingMapData()
    {
        string[] fileEntries = Directory.GetFiles(Application.streamingAssetsPath);

        int counter = 0;

        foreach (string fileName in fileEntries)
        {
            if (!fileName.Contains(".meta"))
            {
                if (fileName.Contains(".bytes") || fileName.Contains(".png"))
                {
                    string newfile = Path.GetFileName(fileName);
                    string dest = string.Format("{0}/{1}", GM.dataPath, newfile);

                    // counter only counts copies that FileIO.CopyBytes reports as successful, so
                    // the logged total can be lower than the number of matching files.
                    if (FileIO.CopyBytes(fileName, dest, true))
                    {
                        counter++;
                    }
                }
            }
        }
        
        // Logged through Debug.LogError, so the count appears even when the log is filtered to
        // errors.
        Debug.LogError(string.Format("COPIED {0} DATAS", counter));
    }

    IEnumerator CopyStreamingMapData_Android()
    {
        string[] fileEntries = Directory.GetFiles(Application.streamingAssetsPath);

        int counter = 0;

        foreach (string fileName in fileEntries)
        {
            if (!fileName.Contains(".meta"))
            {
                string file = string.Format("{0}", Path.GetFileName(fileName));
                                            
                // A file is fetched only when File.Exists returns false for its bare file name.
                if (!File.Exists(file))
                {
                    WWW reader = new WWW(fileName);
                    yield return reader;

                    FileIO.SaveBytesPersistent_User(UserManager.master, file, reader.bytes);

                    counter++;
                }
            }
        }
        
        uTools.Log(string.Format("COPIED {0} DATAS", counter), Color.red);
    }

    /// <summary>
    /// Posts one play session's stats for an adventure. The campaign flag on GM picks which of the
    /// two endpoints is used. The reply goes to SendAdventureStats_Complete.
    /// </summary>
    public void SendAdventureStats(string adventureid, PlayerStats stats, bool own)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", adventureid);
        form.AddField("gv", GM.version.ToString());
        form.AddField("userid", UserManager.master.identifier);
        form.AddField ("kills", stats.TotalEnemyKills);
        form.AddField ("death", stats.playerDeaths);
        form.AddField ("chests", stats.chestsOpened);
        form.AddField ("loot", stats.lootPickedup);
		form.AddField ("dungeonkeys", stats.dungeonkeys);
		form.AddField ("dragonscrolls", stats.dragonscrolls);
        form.AddField ("levelups", stats.levelup);
        form.AddField ("gold", stats.gold);
        form.AddField ("xp", stats.xpEarned);
        // Read when the form is built, so this reports the outcome recorded by LevelManager at the
        // moment stats are sent.
        form.AddField ("complete", LevelManager.inst.completedSuccessfully ? 1 : 0);
        form.AddField ("time", stats.timePlayed.ToString());
        form.AddField ("own", own ? 1 : 0);
		
		// SET THE CURRENT WEEK AND MONTH RATING
		if (GM.currentWeek > -1 && GM.currentMonth > -1)
		{
			// The rating record is attached lazily: it is looked up by adventure id in the ratings
			// list the first time and kept on the current adventure afterwards.
			if (AdventureManager.inst.currentAdventure.rating == null)
			{
				AdventureManager.inst.currentAdventure.rating = AdventureManager.inst.ratings.Find (delegate(AdventureRatings p) { return p.id == adventureid; } );
			}

			if (AdventureManager.inst.currentAdventure.rating != null)
			{
				// Sends the like value at most once per week for each adventure. Example:
				// currentWeek 12 and lastWeek 11 adds weekRate and stores 12, so a second send in
				// week 12 leaves it out. The month check below works the same way with its own
				// field.
				if (GM.currentWeek != AdventureManager.inst.currentAdventure.rating.lastWeek)
				{
					AdventureManager.inst.currentAdventure.rating.lastWeek = GM.currentWeek;
					form.AddField ("weekRate", AdventureManager.inst.currentAdventure.rating.current_like);
				}
				if (GM.currentMonth != AdventureManager.inst.currentAdventure.rating.lastMonth)
				{
					AdventureManager.inst.currentAdventure.rating.lastMonth = GM.currentMonth;
					form.AddField ("monthRate", AdventureManager.inst.currentAdventure.rating.current_like);
				}
			}
			else
			{
				Debug.LogError ("1");
			}
		}

		if (GM.inst.adventureIsCampaign)
		{
			CoroutineHandler.DataConnection (form, "http://game-server.example/api/campaign_adventure_stats_send1.php", SendAdventureStats_Complete);
		}
		else
		{
        	CoroutineHandler.DataConnection (form, "http://game-server.example/api/adventure_stats_send3.php", SendAdventureStats_Complete);
		}
    }
    
    public void SendAdventureStats_Complete(string data, bool success)
    {
        if (!success)
        {
            uTools.Log("FAILED TO SEND ADVENTURE STATS: " + data, Color.red);
        }
        else
        {
            // The reply body is the server's count of online adventures. int.TryParse stores 0
            // when the text is not a number, so a non-numeric reply resets the count to 0.
            int.TryParse(data, out AdventureManager.numberOnlineAdventures);
        }
    }

    /// <summary>
    /// Reports that the player quit an adventure. The form carries the adventure id, the user id
    /// and the game version.
    /// </summary>
    public void SendAdventureQuit(string adventureid)
    {
        WWWForm form = new WWWForm();
        form.AddField("id", adventureid);
        form.AddField("userid", UserManager.master.identifier);
        form.AddField("gv", GM.version.ToString());
        CoroutineHandler.DataConnection(form, "http://game-server.example/api/adventure_stats_quit.php", SendAdventureQuit_Complete);
    }

    public void SendAdventureQuit_Complete(string data, bool success)
    {
        if (!success)
        {
            uTools.Log("FAILED TO SEND ADVENTURE QUIT: " + data, Color.red);
        }
        else
        {
            // Same count update as in SendAdventureStats_Complete, including the reset to 0 on a
            // non-numeric reply.
            int.TryParse(data, out AdventureManager.numberOnlineAdventures);
        }
    }

    /// <summary>
    /// Requests the creator dashboard data for the master user. GetAdventureStats_Complete parses
    /// the reply.
    /// </summary>
    public void GetAdventureStats()
    {
        WWWForm form = new WWWForm();
        form.AddField("userid", UserManager.master.identifier);
		
        CoroutineHandler.DataConnection (form, "http://game-server.example/api/adventure_stats_retrieve7.php", GetAdventureStats_Complete);
    }
    
    /// <summary>
    /// The reply must split on "|||" into exactly five sections: 0 is the stats JSON, 1 is campaign
    /// stats, 2 is "rank_count", 3 is the blocked flag and 4 is the follower count. Sections 0 to 2
    /// may hold the text "NO RESULTS FOUND" instead. Any other section count is only logged.
    /// </summary>
    public void GetAdventureStats_Complete(string data, bool success)
    {
        if (!success)
        {
            uTools.Log("FAILED TO GET ADVENTURE STATS: " + data, Color.red);

            // The dashboard label is touched only when LevelManager and the dashboard both exist
            // and the label is set.
            if (LevelManager.inst != null && UICreatorDashboard.inst != null && UICreatorDashboard.inst.noAdventuresLabel != null)
            {
                UICreatorDashboard.inst.noAdventuresLabel.text = "FAILED TO CONTACT THE FIGHT THE DRAGON SERVER!";
            }
        }
        else
        {
            string[] dataSets = data.Split(new string[] { "|||" }, StringSplitOptions.None);
            
            if (dataSets.Length == 5)
            {
                // int.Parse throws on a non-numeric section, which stops everything after this
                // line, including the blocked flag.
                AdventureManager.inst.creatorFollowers = int.Parse(dataSets[4]);

				if (dataSets[1] != "NO RESULTS FOUND")
				{
					CampaignManager.inst.ProcessCampaignAdventureStatsDownload(dataSets[1]);
				}

				if (dataSets[0] != "NO RESULTS FOUND")
                {
                    IList<AdventureStat> temp = new JsonReader(dataSets[0]).Deserialize<IList<AdventureStat>>();
                    
                    if (temp != null)
                    {
                        AdventureManager.inst.creatorStats = new List<AdventureStat>(temp);

                        // publishWarning is true when any stat has a reportid of 0 or more, that
                        // is, when at least one published adventure has a report id set.
                        GM.publishWarning = AdventureManager.inst.creatorStats.Find(p => p.reportid > -1) == null ? false : true;
                        
                        if (LevelManager.inst != null && UICreatorDashboard.inst != null)
                        {
                            UICreatorDashboard.inst.Populate(AdventureManager.inst.creatorStats);
                        }
                    }
                }
                else
                {
                    if (LevelManager.inst != null && UICreatorDashboard.inst != null)
                    {
                        UICreatorDashboard.inst.noAdventuresLabel.text = "SORRY, YOU HAVE NO ADVENTURES PUBLISHED YET!";
                    }
                }

                if (dataSets[2] != "NO RESULTS FOUND")
                {
                    // Splits on the '_' character. Example: "3_120" gives rank 3 out of 120
                    // creators. Any other number of parts leaves the rank untouched.
                    string[] rankItems = dataSets[2].Split("_"[0]);
                    
                    if (rankItems.Length == 2)
                    {
                        AdventureManager.inst.creatorRank = int.Parse(rankItems[0]);
                        AdventureManager.inst.creatorCount = int.Parse(rankItems[1]);

                        if (UICreatorDashboard.inst != null && UICreatorDashboard.inst.currentRank != null)
                        {
                            // The rank text is shown only when creatorStats has entries. Otherwise
                            // the creator is shown as un-ranked, even though a rank was parsed.
                            if (AdventureManager.inst.creatorStats.Count > 0)
                            {
                                UICreatorDashboard.inst.currentRank.text = string.Format("[999999]YOU ARE CURRENTLY RANKED [ffffff]#{0} [999999]OUT OF [ffffff]{1} [999999]CREATORS", AdventureManager.inst.creatorRank, AdventureManager.inst.creatorCount);
                            }
                            else
                            {
                                UICreatorDashboard.inst.currentRank.text = "[999999]YOU ARE CURRENTLY UN-RANKED";
                            }
                        }
                    }
                }

                // Only the exact string "1" marks the creator as blocked. Any other value clears
                // the flag.
                UserManager.master.s.creatorBlocked = (dataSets[3] == "1");
            }
            else
            {
                Debug.LogError("data " + dataSets.Length);
                Debug.LogError("data: " + data);
            }
        }
    }

    /// <summary>
    /// ratingsLoaded stays false until Load_Ratings_Complete runs. The file name and the "dislikes"
    /// string are passed to the FileIO loader together.
    /// </summary>
    public void Load_Ratings()
    {
        AdventureManager.inst.ratingsLoaded = false;
        FileIO.LoadBytesFromCloud_Validate_User(UserManager.master, "AdventureRatings.bytes", "dislikes", Load_Ratings_Complete);
    }

    /// <summary>
    /// Replaces the ratings list only when the data parses to a non-empty list, so empty or missing
    /// data keeps whatever ratings were already loaded. ratingsLoaded is set back to true on every
    /// path.
    /// </summary>
    public void Load_Ratings_Complete(string data)
    {
        if (!string.IsNullOrEmpty(data))
        {
            IList<AdventureRatings> temp = new JsonReader(data).Deserialize<IList<AdventureRatings>>();
            
            if (temp.Count > 0)
            {
                AdventureManager.inst.ratings = new List<AdventureRatings>(temp);

                foreach (AdventureRatings ar in AdventureManager.inst.ratings)
                {
                    // Rewrites three tag strings in place. For example, PARKOUR becomes HVY
                    // PLATFORMING, PLATFORMING becomes LTE PLATFORMING and COMBAT HEAVY becomes
                    // HVY COMBAT. Any other tag is kept as it is.
                    if (ar.tags.Count > 0)
                    {
                        for (int i=0; i<ar.tags.Count; i++)
                        {
                            if (ar.tags[i] == "PARKOUR")
                                ar.tags[i] = "HVY PLATFORMING";
                            else if (ar.tags[i] == "PLATFORMING")
                                ar.tags[i] = "LTE PLATFORMING";
                            else if (ar.tags[i] == "COMBAT HEAVY")
                                ar.tags[i] = "HVY COMBAT";
                        }
                    }
                }
                
                temp = null;
            }
            else
            {
				uTools.Log("No Adventure Ratings Found", Color.magenta);
            }
        }
        else
        {
			uTools.Log("Missing pAdventure Ratings", Color.magenta);
        }

        AdventureManager.inst.ratingsLoaded = true;
    }

    /// <summary>
    /// Serializes the whole ratings list, compresses it and saves it through the dual-location
    /// save. Unlike Save_Moderation, an empty list is still written.
    /// </summary>
    public void Save_Ratings()
    {
        StringBuilder sb = new StringBuilder();
        new JsonWriter(sb).Write(AdventureManager.inst.ratings);
        byte[] raw = ZipHelper.CompressString(sb.ToString());
        FileIO.SaveBytesDualLoaction_User(UserManager.master, "AdventureRatings.bytes", raw);

		uTools.Log("Saved Adventure Ratings", Color.magenta);
    }

    // -----------------------------------------------

    public void Load_Moderation()
    {
        // Loads the moderation file from the cloud. The name and the "promoted" string are passed
        // to the loader, and Load_Moderation_Complete handles the result.
        FileIO.LoadBytesFromCloud_Validate_User(UserManager.master, "AdventureModeration.bytes", "promoted", Load_Moderation_Complete);
    }

    /// <summary>
    /// Replaces the moderation list only when the data parses to a non-empty list. In every other
    /// case the list already in memory is kept.
    /// </summary>
    public void Load_Moderation_Complete(string data)
    {
        if (!string.IsNullOrEmpty(data))
        {
            IList<AdventureModeration> temp = new JsonReader(data).Deserialize<IList<AdventureModeration>>();
            
            if (temp.Count > 0)
            {
                AdventureManager.inst.moderation = new List<AdventureModeration>(temp);
                
                temp = null;

				uTools.Log("Loaded Adventure Moderation!", Color.magenta);
            }
            else
            {
				uTools.Log("No Adventure Moderation Found", Color.magenta);
            }
        }
        else
        {
			uTools.Log("Missing Adventure Moderation", Color.magenta);
        }
    }
    
    public void Save_Moderation()
    {
        // An empty moderation list returns before anything is written, so no empty moderation file
        // is saved.
        if (AdventureManager.inst.moderation.Count == 0)
        {
            return;
        }

        StringBuilder sb = new StringBuilder();
        new JsonWriter(sb).Write(AdventureManager.inst.moderation);
        byte[] raw = ZipHelper.CompressString(sb.ToString());
        FileIO.SaveBytesDualLoaction_User(UserManager.master, "AdventureModeration.bytes", raw);

		uTools.Log("Saved Adventure Moderation", Color.magenta);
    }
    // -----------------------------------------------

    public void GetOnlineRatings()
    {
        WWWForm form = new WWWForm();
        form.AddField("userid", UserManager.master.identifier);
        CoroutineHandler.DataConnection(form, "http://game-server.example/api/adventure_ratings.php", UpdateOnlineRatings);
    }

    /// <summary>
    /// The reply is parsed only when the call succeeded and the text contains "dislikes". Each
    /// entry is matched to the local ratings by id.
    /// </summary>
    public void UpdateOnlineRatings(string data, bool success)
    {
        if (success)
        {
            if (data.Contains("dislikes"))
            {
                IList<AdventureRatings> temp = new JsonReader(data).Deserialize<IList<AdventureRatings>>();
                foreach (AdventureRatings chunk in temp)
                {
                    // A matched entry gets only likes, dislikes and plays overwritten, so its
                    // other fields, such as tags and lastWeek, are kept.
                    AdventureRatings check = AdventureManager.inst.ratings.Find(p => p.id == chunk.id);
                    
                    if (check == null)
                    {
                        // A new entry is created with just id, likes, dislikes and plays copied
                        // from the server and appended to the ratings list.
                        check = new AdventureRatings();
                        check.id = chunk.id;
                        check.likes = chunk.likes;
                        check.dislikes = chunk.dislikes;
						check.plays = chunk.plays;
                        AdventureManager.inst.ratings.Add(check);
                    }
                    else if (check != null)
                    {
                        check.likes = chunk.likes;
                        check.dislikes = chunk.dislikes;
						check.plays = chunk.plays;
                    }
                    else
                    {
                        Debug.LogError("Failed to update Adventure Ratings for ID: " + chunk.id);
                    }
                }
            }
        }
        else
        {
            Debug.LogError("ERROR: Unable to retrieve online ratings");
        }
    }
    
    /// <summary>
    /// Runs the selection as a coroutine. Passing false skips the request for more adventures from
    /// the server.
    /// </summary>
    public void RetrieveNewAdventure(bool grabMore = true)
    {
        StartCoroutine(RetrieveNewAdventure_Nice(grabMore));
    }
    #region New Adventure Search
    /// <summary>
    /// Picks the next adventure from the shipping list and starts its download. A request for more
    /// adventures is sent when the list is short, but it runs asynchronously, so this pass still
    /// chooses from the list as it is now.
    /// </summary>
    IEnumerator RetrieveNewAdventure_Nice(bool grabMore = true)
    {
        // GRAB MORE, IF CAN GO ONLINE, CAN READ UGC AND IF SHIPPING IS LESS THAN 5
        if (grabMore && GM.canGoOnline == GM.TRISTATE.YES && GM.canUGC && AdventureManager.inst.adventuresShipping.Count < 5)
        {
            // Asks the server for five more adventures when online, user content is allowed and
            // fewer than five shipping adventures remain.
            RetrieveOnlineAdventures(5);
        }
        
        if (AdventureManager.inst.adventuresShipping.Count > 0)
        {
            Adventure grab = null;
            // hard code tutorial for new users
            int rand = 0;
            // New players get fixed adventures chosen by how many map adventures they have: 0 and
            // 1 pick two set ids and advance playedTutorials to 1 and 2. Once tutorials are past,
            // map counts 2 and 3 pick two more set ids. Any other count, or an id that is not
            // found, falls through to normal selection.
            if (UserManager.master.s.playedTutorials < 2)
            {
                if (AdventureManager.inst.adventuresMap.Count == 0)
                {
                    grab = AdventureManager.inst.adventuresShipping.Find(p => p.id == "d7e455c85cdb6937-22f1d8965f3f5c08");
                    UserManager.master.s.playedTutorials = 1;
                    UserManager.master.SaveSettings();
                }
                else if (AdventureManager.inst.adventuresMap.Count == 1)
                {
                    grab = AdventureManager.inst.adventuresShipping.Find(p => p.id == "7e61c7e9c4e49328-25ce3b17ce40c3e2");
                    UserManager.master.s.playedTutorials = 2;
                    UserManager.master.SaveSettings();
                }
            }
            else
            {
                if (UserManager.master.s.playedTutorials < 2)
                {
                    UserManager.master.s.playedTutorials = 2;
                    UserManager.master.SaveSettings();
                }

                if (AdventureManager.inst.adventuresMap.Count == 2)
                {
                    grab = AdventureManager.inst.adventuresShipping.Find(p => p.id == "ae7ea1c627d74543-c87dae238f4b4cba");
                }
                else if (AdventureManager.inst.adventuresMap.Count == 3)
                {
                    grab = AdventureManager.inst.adventuresShipping.Find(p => p.id == "d4cc599d773f0461-aff13bff23086d2f");
                }
            }

            if (grab == null)
            {
                // first make sure they are all non campaign adventures - CAMPAIGN ADVENTURES NEED TO BE GOT ON PURCHASE!
                for (int i=0; i<AdventureManager.inst.adventuresShipping.Count; i++)
                {
                    // Campaign adventures are removed from shipping here, so they are never picked
                    // by this selection.
                    if (!string.IsNullOrEmpty(AdventureManager.inst.adventuresShipping[i].campaignID))
                    {
                        AdventureManager.inst.adventuresShipping.RemoveAt(i);
                        // Steps the index back because RemoveAt shifts the next element into
                        // position i, which would otherwise be skipped.
                        i--;
                    }
                }

                if (AdventureManager.inst.adventuresShipping.Count == 0)
                {
                    // grab stays null, so the no-levels message is shown below.
                }
                else if (UserManager.master.s.advSearchOrder == 0)
                {
                    uTools.Log("EASIEST FIRST", Color.magenta);
                    // Order 0 sorts by the manager's difficulty comparer and takes the first
                    // entry.
                    AdventureManager.inst.adventuresShipping.Sort(AdventureManager.inst.SortOrderDifficulty);
                    grab = AdventureManager.inst.adventuresShipping[0];
                }
                else
                {
                    uTools.Log("RANDOM FIRST", Color.magenta);
                    AdventureManager.inst.adventuresShipping.Sort(AdventureManager.inst.SortOrder);
                    // UnityEngine.Random.Range with integers excludes the upper bound. Example: 4
                    // entries gives an index from 0 to 3.
                    rand = UnityEngine.Random.Range(0, AdventureManager.inst.adventuresShipping.Count);
                    grab = AdventureManager.inst.adventuresShipping[rand];
                }
            }

            // A reported value below 0 means the adventure is not blocked, so its data is loaded
            // from the cloud into the adventure and passed to RetrieveNewAdventure_Complete.
            if (grab != null && grab.reported < 0)
            {
                FileIO.LoadBytesFromCloudIntoAdventure_User(UserManager.master, grab, RetrieveNewAdventure_Complete);
            }
            else if (grab != null && grab.reported > -1)
            {
                Debug.LogError("****** FOUND BLOCKED ADVENTURE!! " + grab.name + grab.reported);
                GM.inst.ShowMessage("FOUND BLOCKED ADVENTURE!!!! TRYING AGAIN, PLEASE WAIT...", 0, 2f);
                
                // A blocked pick is removed from shipping and selection runs again. The server is
                // asked for more only when the list is now empty; otherwise the retry uses the
                // remaining entries.
                if (AdventureManager.inst.adventuresShipping.IndexOf(grab) > -1)
                {
                    AdventureManager.inst.adventuresShipping.Remove(grab);
                }

                if (AdventureManager.inst.adventuresShipping.Count == 0)
                {
                    RetrieveNewAdventure();
                }
                else
                {
                    RetrieveNewAdventure(false);
                }
            }
            else if (grab != null)
            {
                Debug.LogError("****** ADVENTURE DATA MISSING!!! " + (grab != null ? grab.name : rand.ToString()));
                GM.inst.ShowMessage("THERE WAS AN ISSUE LOADING THIS ADVENTURE, TRYING AGAIN, PLEASE WAIT...", 0, 2f);
                
                RetrieveNewAdventure(false);
            }
            else
            {
                Debug.LogError("****** NO MORE LEVELS LEFT!!!!!!!!!!");
                GM.inst.ShowMessage("THERE ARE CURRENTLY NO MORE ADVENTURES TO PLAY - TRY AGAIN LATER", 0, 2f);
            }
        }
        else
        {
            Debug.LogError("****** NO MORE LEVELS LEFT!!!!!!!!!!");
            GM.inst.ShowMessage("THERE ARE CURRENTLY NO MORE ADVENTURES TO PLAY - TRY AGAIN LATER", 0, 2f);
        }
        
        // The only yield is at the end, so all of the selection above runs in the frame the
        // coroutine starts.
        yield return null;
    }

    /// <summary>
    /// Handles the downloaded data for a chosen adventure. A null array does nothing. The text is
    /// treated as valid only when it contains both "tiledata" and "PlayerExit"; otherwise the
    /// adventure is blocked with code 2 and the email flag set.
    /// </summary>
    public void RetrieveNewAdventure_Complete(Adventure a, byte[] raw)
    {
        if (raw != null)
        {
            string message = ZipHelper.UncompressString(raw);

            if (message.Contains("tiledata") && message.Contains("PlayerExit"))
            {
                // If we find raw data and are able to insert the img data then woo hoo - let's set up this adventure and be done with it!
                AdventureData ad = new JsonReader(message, AdventureManager.inst.readerSettings).Deserialize<AdventureData>();
                
                // When deserialization returns null, nothing else happens, and no message or block
                // follows.
                if (ad != null)
                {
                    a.data = ad;
                    
                    {
                        // set it up so we can publish and set loading screen
                        if (AdventureManager.inst.adventuresMap == null || AdventureManager.inst.adventuresMap.Count == 0)
                        {
                            // Loads the saved map list first when it is empty, so the duplicate
                            // check below sees the adventures already on the map.
                            AdventureManager.inst.Load_MapAdventures();
                        }
                        
                        if (!AdventureExists(a, AdventureType.Map))
                        {
                            GM.inst.SetLoadingAdventure(a);

                            // The adventure moves from shipping to the map list, is recorded as
                            // last played and becomes the level to load. The map is saved before
                            // any scene load starts.
                            AdventureManager.inst.adventuresMap.Add(a);
                            
                            AdventureManager.inst.adventuresShipping.RemoveAll(p => p.id == a.id);
                            AdventureManager.inst.needsSaving = true;
                            UserManager.master.AddLastplayedAdventure(a.id);

                            GM.inst.adventureToLoad = a.id;
                            MenuManager.inst.loadIntoMapMarker.entry.a = a.id;
                            MapManager.inst.Save();

                            // In an online game only the master client sends the adventure and its
                            // raw bytes to the other players.
                            if (NM.inst.isOnlineGame && PhotonNetwork.isMasterClient)
                            {
                                NM.inst.CallLoadAdventureToAllPlayers_Complete(a, raw);
                            }

                            // In offline mode the adventure scene loads directly. This method does
                            // not start the load for online play.
                            if (PhotonNetwork.offlineMode)
                            {
                                GM.inst.LoadLevel("_Adventure", 0.66f);
                            }
                        }
                        else
                        {
                            Debug.LogError("Already in map list " + a.name);
                            GM.inst.ShowMessage("DUPLICATE ADVENTURE FOUND - WOOPS!", 0, 2f, false);
                            
                            // A duplicate is dropped from shipping, and the shipping list is saved
                            // at once rather than only being flagged through needsSaving.
                            AdventureManager.inst.adventuresShipping.RemoveAll(p => p.id == a.id);
                            AdventureManager.inst.Save_InternalAdventures(AdventureType.Shipping);

                            if (MenuManager.inst != null)
                            {
                                MenuManager.inst.UpdateMapStats();
                            }
                        }
                    }

                    // Reached only after the data deserialized. Both the new and the duplicate
                    // paths end here.
                    return;
                }
            }
            else
            {
                Debug.LogError("****** WE FOUND AN ADVENTURE BUT IT SEEMS TO BE BROKEN, SORRY! " + a.name + " " + a.id);
                GM.inst.ShowMessage("WE FOUND AN ADVENTURE BUT IT SEEMS TO BE BROKEN, SORRY!\nWE'VE BLOCKED IT AND LET BRASSWORK STUDIO KNOW :-)", 0, 5f);

                GM.inst.CLoseLoadingAdventureError();

                BlockAdventure(a.id, 2, true);
            }
        }
    }

    /// <summary>
    /// Requests one adventure by id. A valid reply is handled by
    /// RetrieveOnlineAdventureGrab_Complete.
    /// </summary>
    public void RetrieveSingleAdventure(string id, bool showinfo = false)
    {
        isGrabbingInEditor = true;
        uTools.Log(string.Format("ONLINE: GRABBING {0} {1}", id, isGrabbingInEditor), Color.magenta);
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        form.AddField("gv", GM.version.ToString());

        CoroutineHandler.DataConnection(form, "http://game-server.example/api/adventure_retrieve_GRAB.php", RetrieveOnlineAdventureGrab_Complete);
    }

    /// <summary>
    /// Same request as RetrieveSingleAdventure, but the reply goes to the Mods handlers, which
    /// fetch the data through GetAdventureDataMods.
    /// </summary>
    public void RetrieveSingleAdventureMods(string id, bool showinfo = false)
    {
        isGrabbingInEditor = true;
        uTools.Log(string.Format("ONLINE: GRABBING {0} {1}", id, isGrabbingInEditor), Color.magenta);
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        form.AddField("gv", GM.version.ToString());
        
        CoroutineHandler.DataConnection(form, "http://game-server.example/api/adventure_retrieve_GRAB.php", RetrieveOnlineAdventureGrabMods_Complete);
    }

    /// <summary>
    /// Asks the server for num adventures, using the user's current search order.
    /// </summary>
    public void RetrieveOnlineAdventures(int num, bool showinfo = false)
    {
        // make sure this wont get hit for retrieving online levels to use
        isGrabbingInEditor = false;

        uTools.Log(string.Format("ONLINE: GRABBING {0} NEW ADVENTURES ", num), Color.magenta);
        WWWForm form = new WWWForm();
        form.AddField("gv", GM.version.ToString());
        form.AddField("userid", UserManager.master.identifier);
        form.AddField("order", UserManager.master.s.advSearchOrder);
        form.AddField("quantity", num);
        
        CoroutineHandler.DataConnection(form, "http://game-server.example/api/adventure_retrieve13.php", RetrieveOnlineAdventure_Complete);
        
        // The order switch happens after the form is built, so it affects only later requests.
        // Example: on the first search with order 0, this request uses 0 and the next uses 5. The
        // setting is not saved here.
        if (num > 0 && UserManager.master.s.firstSearchChange && UserManager.master.s.advSearchOrder == 0)
        {
            UserManager.master.s.firstSearchChange = false;
            UserManager.master.s.advSearchOrder = 5;
        }
    }

    /// <summary>
    /// A reply counts as adventure data only when the call succeeded and the text contains
    /// "timeOfDay". Anything else is treated as no results.
    /// </summary>
    void RetrieveOnlineAdventure_Complete(string message, bool success)
    {
        if (success && message.Contains("timeOfDay")) // guard empty adventure
        {
            StartCoroutine(RetrieveOnlineAdventureData(message));
        }
        else
        {
            if (CameraManager.inst != null && CameraManager.inst.overHeadMode)
            {
                // In overhead camera mode, a failure with order 5 switches to order 6, saves it
                // and retries once. A failure with order 6 then shows the no-adventures message,
                // so the retry cannot repeat.
                if (UserManager.master.s.advSearchOrder == 5)
                {
                    UserManager.master.s.advSearchOrder = 6;
                    UserManager.master.SaveSettings();

                    RetrieveOnlineAdventures(5);
                }
                else
                {
                    GM.inst.ShowMessage("THERE ARE CURRENTLY NO MORE ADVENTURES TO PLAY - TRY AGAIN LATER", 0, 2f, false);
                }
            }
        }
    }

    /// <summary>
    /// Reply handler for RetrieveSingleAdventure. It uses the same "timeOfDay" test as the batch
    /// reply and shows the no-adventures message on failure in overhead mode.
    /// </summary>
    void RetrieveOnlineAdventureGrab_Complete(string message, bool success)
    {
        if (success && message.Contains("timeOfDay")) // guard empty adventure
        {
            StartCoroutine(RetrieveOnlineAdventureData(message));
        }
        else
        {
            if (CameraManager.inst != null && CameraManager.inst.overHeadMode)
            {
                GM.inst.ShowMessage("THERE ARE CURRENTLY NO MORE ADVENTURES TO PLAY - TRY AGAIN LATER", 0, 2f, false);
            }
        }
    }

    /// <summary>
    /// Reply handler for RetrieveSingleAdventureMods. It continues through
    /// RetrieveOnlineAdventureDataMods and shows its own failure message in overhead mode.
    /// </summary>
    void RetrieveOnlineAdventureGrabMods_Complete(string message, bool success)
    {
        if (success && message.Contains("timeOfDay")) // guard empty adventure
        {
            StartCoroutine(RetrieveOnlineAdventureDataMods(message));
        }
        else
        {
            if (CameraManager.inst != null && CameraManager.inst.overHeadMode)
            {
                GM.inst.ShowMessage("FAILED TO GRAB THE ADVENTURE, SORRY!", 0, 2f, false);
            }
        }
    }

    /// <summary>
    /// Parses the reply into adventures and requests data for each unreported one. A reported value
    /// other than -1 sends the entry to BlockAdventure with that value as its code.
    /// </summary>
    IEnumerator RetrieveOnlineAdventureData(string message)
    {
        IList<Adventure> temp = new JsonReader(message, AdventureManager.inst.readerSettings).Deserialize<IList<Adventure>>();

        if (temp.Count > 0)
        {
            foreach (Adventure ad in temp)
            {
                if (ad != null)
                {
                    if (ad.reported == -1)
                    {
                        CoroutineHandler.GetAdventureData(ad, string.Format("http://game-server.example/adventures/data_{0}", ad.id), GetAdventureData_Complete);

                        // Waits one second between data requests, so a batch of five takes about
                        // five seconds to issue.
                        yield return new WaitForSeconds(1); // slow draw down!
                    }
                    else
                    {
                        BlockAdventure(ad.id, ad.reported, false);
                    }
                }
                else
                {
                    Debug.LogError("BUSTED INLINE ADVENTURE!");
                }
            }
        }
        else
        {
            uTools.Log("DIDNT GET ANYTHING", Color.magenta);
        }
        
        yield return null;
    }

    /// <summary>
    /// Same loop as RetrieveOnlineAdventureData, but each request goes through
    /// CoroutineHandler.GetAdventureDataMods.
    /// </summary>
    IEnumerator RetrieveOnlineAdventureDataMods(string message)
    {
        IList<Adventure> temp = new JsonReader(message, AdventureManager.inst.readerSettings).Deserialize<IList<Adventure>>();
        
        if (temp.Count > 0)
        {
            foreach (Adventure ad in temp)
            {
                if (ad != null)
                {
                    if (ad.reported == -1)
                    {
                        CoroutineHandler.GetAdventureDataMods(ad, string.Format("http://game-server.example/adventures/data_{0}", ad.id), GetAdventureData_Complete);
                        
                        yield return new WaitForSeconds(1); // slow draw down!
                    }
                    else
                    {
                        BlockAdventure(ad.id, ad.reported, false);
                    }
                }
                else
                {
                    Debug.LogError("BUSTED INLINE ADVENTURE!");
                }
            }
        }
        else
        {
            uTools.Log("DIDNT GET ANYTHING", Color.magenta);
        }
        
        yield return null;
    }

    /// <summary>
    /// Shared callback for both data fetch paths. Only the failure path does anything here: it logs
    /// the adventure's name.
    /// </summary>
    void GetAdventureData_Complete(string message, byte[] rawData, bool success, Adventure a)
    {
        if (success && rawData != null)
        {
        }
        else
        {
            Debug.LogError("BUSTED ONLINE ADVENTURE DATA! FROM " + a.name);
        }
    }
    
    /// <summary>
    /// An adventure on the map only gets its reported code set and stays on the map, with no server
    /// call. One found only in shipping is removed and the server is asked to clear it for this
    /// user. An id in neither list is ignored.
    /// </summary>
    public void BlockAdventure(string id, int rep, bool email = false)
    {
        Adventure ia = AdventureManager.inst.adventuresMap.Find(p => p.id == id);
        
        if (ia != null)
        {
            ia.reported = rep;
            uTools.Log(string.Format("Blocked {0} with {1}", ia.name, rep), Color.magenta);
        }
        else
        {
            ia = AdventureManager.inst.adventuresShipping.Find(p => p.id == id);
            
            if (ia != null)
            {
                AdventureManager.inst.adventuresShipping.RemoveAll(p => p.id == id);
                uTools.Log(string.Format("Blocked removed {0} with {1}", ia.name, rep), Color.magenta);

                WWWForm form = new WWWForm();
                form.AddField("userid", UserManager.master.identifier);
                form.AddField("id", id);
                // The email field is added only when requested. Its value is a fixed string.
                if (email) form.AddField("email", "hi");
                
                CoroutineHandler.DataConnection(form, "http://game-server.example/api/adventure_clear_user.php", BlockClear_Complete);
            }
        }
    }

    public void BlockClear_Complete(string data, bool success)
    {
        if (success)
        {
            uTools.Log("CLEARED BLOCKED ADVENTURE FROM SHIPPING", Color.magenta);
        }
    }

    /// <summary>
    /// Downloads the "m_&lt;id&gt;.png" icon and saves it to user storage under the same name.
    /// Nothing is saved when WWW reports an error.
    /// </summary>
    IEnumerator GrabMap(string id)
    {
        string fileName = string.Format("m_{0}.png", id);
        
        WWW w = new WWW(string.Format("http://game-server.example/adventures/{0}", fileName));
        
        yield return w;
        
        if (string.IsNullOrEmpty(w.error))
        {
            FileIO.SaveBytesPersistent_User(UserManager.master, fileName, w.bytes);
            uTools.Log("PUBLISHING: WROTE MAP: " + fileName, Color.magenta);
        }
        else
        {
            Debug.LogError("Could not retrieve " + fileName);
        }
    }
    #endregion
    #region Adventure management

    /// <summary>
    /// Matches by id only in the list chosen by type. Any other type returns false.
    /// </summary>
    public bool AdventureExists(Adventure a, AdventureType type)
    {
        if (type == AdventureType.Map)
        {
            return (AdventureManager.inst.adventuresMap.Find(p => p.id == a.id) == null) ? false : true;
        }
        else if (type == AdventureType.Shipping)
        {
            return (AdventureManager.inst.adventuresShipping.Find(p => p.id == a.id) == null) ? false : true;
        }
        else if (type == AdventureType.Local)
        {
            return (AdventureManager.inst.adventuresLocal.Find(p => p.id == a.id) == null) ? false : true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Searches shipping for the requested difficulty and then steps through 0 to 3, wrapping
    /// around, for up to five tries in total. Example: a start of 2 tries 2, 3, 0, 1, 2, and a
    /// start of 5 tries 5, 0, 1, 2, 3. Returns null when nothing matches.
    /// </summary>
    public Adventure GetAdventureByDifficulty(int diff = -1)
    {
        // -1 means "use the player's current map difficulty setting".
        if (diff == -1)
        {
            diff = UserManager.master.s.currentMapDifficulty;
        }
        
        int count = 0;
        Adventure ia = AdventureManager.inst.adventuresShipping.Find(p => p.actualDiff == diff);
        
        while (ia == null && count < 4)
        {
            count++;
            
            if (diff < 3)
            {
                diff++;
            }
            else
            {
                diff = 0;
            }
            uTools.Log(string.Format("Count {0} diff {1}", count, diff), Color.yellow);
            ia = AdventureManager.inst.adventuresShipping.Find(p => p.actualDiff == diff);
        }
        
        return ia;
    }
    #endregion
    #region my queued up funcs from settings

    /// <summary>
    /// Starts two independent checks. Each callback fetches its part again only when the local copy
    /// is not found.
    /// </summary>
    public void CheckForLocalDataAndIcons(string id)
    {
        FileIO.CheckAdventureDataExists_User(UserManager.master, id, CheckForLocalData_Complete);
        FileIO.CheckAdventureIconExists_User(UserManager.master, id, CheckForLocalIcon_Complete);
    }

    /// <summary>
    /// A missing data file triggers a new download of that adventure's data through
    /// CoroutineHandler.
    /// </summary>
    public void CheckForLocalData_Complete(string id, bool found)
    {
        if (!found)
        {
            CoroutineHandler.GrabAdventureDataAgain(id);
            Debug.LogError("*** Downlaoding missing data for " + id);
        }
    }

    /// <summary>
    /// A missing icon triggers a new download of that adventure's map icon through
    /// CoroutineHandler.
    /// </summary>
    public void CheckForLocalIcon_Complete(string id, bool found)
    {
        if (!found)
        {
            CoroutineHandler.GrabMapAgain(id);
            Debug.LogError("*** Downlaoding missing icon for " + id);
        }
    }


    #endregion
}
