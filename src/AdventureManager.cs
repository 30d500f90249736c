/*
 * Keeps the player's adventure catalogues (local, map, shipping, deleted and campaign lists),
 * builds a level in the scene from an adventure's stored data, and turns the scene back into that
 * data when saving or publishing. Awake starts a load for each catalogue, and each load's callback
 * sets a completion flag. Start waits on those flags. When the game may go online, it then posts a
 * begin request, and Begin_Complete parses the reply into stats, report states, daily rewards and
 * notifications, queueing any adventure whose level file is missing for download. Start finishes
 * only when waitingForBegin is cleared: offline, after a reply that queues nothing, or when the
 * last queued download reports back. LoadAdventureNow and its home and lair variants place tiles
 * first, sort them by id, build the mesh and only then attach other objects by tile index, while
 * Save_Adventure, CheckForErrors and Verify_Adventure serialize the scene category by category
 * into shared error flags and the errors text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using System.Collections;
using Pathfinding.Serialization.JsonFx;

public partial class AdventureManager : MonoBehaviour {
    /// <summary>
    /// Set from the server's begin reply; int.TryParse writes 0 when its field does not parse, so a
    /// malformed header resets these counts rather than keeping the old values.
    /// </summary>
    public static int numberOnlineAdventures;       // A general GLOBAL count
    public static int numberOnlineCampaigns;       // A general GLOBAL count

    public AdventureTools adventureTools;

    /// <summary>
    /// GenerateDungeonNow hands the adventure this generator returns straight to LoadAdventure.
    /// </summary>
    public DungeonGenerator dungeonMaker;
    /// <summary>
    /// The adventure whose level is in the scene: set by LoadAdventureNow and LoadHomeNow, filled
    /// from the scene by Save_Adventure and read by the publish methods. CheckForErrors,
    /// SetUnsaved's callers and the publish callbacks use it directly, so it must be set before
    /// they run.
    /// </summary>
    public Adventure currentAdventure;
    public AdventureType currentAdventureType = AdventureType.Local;
    /// <summary>
    /// Template read from the DefaultLevel resource with id "default"; LoadAdventureNow never makes
    /// it current but loads a copy of it with a fresh id, and Publish refuses to run while it is
    /// current.
    /// </summary>
    public Adventure empty;
    /// <summary>
    /// Menu level built by Load_HomeAdventure and shown by LoadHome; when it has no data,
    /// LoadHomeNow fetches it from the user store before building.
    /// </summary>
    public Adventure home;
    /// <summary>
    /// Built by Load_LairAdventure and set back to null when its level data cannot be read, in
    /// which case LoadLair does nothing.
    /// </summary>
    public Adventure lair;

    // Local/tempoary states
    public int creatorRank = 0;
    public int creatorCount = 0;
    public int creatorFollowers = 0;

    /// <summary>
    /// Counts of notified adventures by platform friends and by favourite creators, recomputed on
    /// each begin reply that carries notifications; one notification can count toward both.
    /// </summary>
    public int newAdventuresCreators = 0;
    public int newAdventuresFriends = 0;
    public int newAdventuresAll = 0;

    /// <summary>
    /// Ids from the begin reply's daily section that were not yet in playedDailies when the reply
    /// arrived; HasDailyRewards recounts against playedDailies because entries can be played
    /// afterwards.
    /// </summary>
    public List<string> dailyRewardIDs = new List<string>();

    /// <summary>
    /// Each catalogue is persisted under its own key by Save_InternalAdventures: deleted DA, local
    /// IA, map MA, shipping SA, campaign CA. The load callbacks replace these lists only when the
    /// stored JSON parses to at least one entry.
    /// </summary>
    public List<Adventure> adventuresDeleted = new List<Adventure>();
    public List<Adventure> adventuresLocal = new List<Adventure>();
    public List<Adventure> adventuresMap = new List<Adventure>();
    public List<Adventure> adventuresShipping = new List<Adventure>();
    public List<Adventure> adventuresCampaign = new List<Adventure>();

    // Async data coming back from online version checking and web polling
    private IList<Adventure> temp = new List<Adventure>();
    /// <summary>
    /// CountTags sums the tag counts across these entries.
    /// </summary>
    public List<AdventureRatings> ratings = new List<AdventureRatings>();
    public List<AdventureStat> creatorStats = new List<AdventureStat>();
    public List<AdventureModeration> moderation = new List<AdventureModeration>();

    /// <summary>
    /// Replaced by the parsed list whenever a begin reply carries at least one notification;
    /// otherwise the previous list stays.
    /// </summary>
    public List<AdventureNotification> newNotifications = new List<AdventureNotification>();

    /// <summary>
    /// Starts at -1, outside the 0 to 2 range SetHomeState assigns, so the first SetHomeState call
    /// always counts as a switch and saves settings.
    /// </summary>
    private int currentHomeCached = -1;
    /// <summary>
    /// Built in Awake before any catalogue load starts, because every JSON parse here except the
    /// empty template's passes these three type converters.
    /// </summary>
    public JsonReaderSettings readerSettings;

    /// <summary>
    /// Singleton set in Awake; SetEffect and SetEffectAmount read currentAdventure through it.
    /// </summary>
    public static AdventureManager inst = null;

    // Network State
    public int network_MenuLevel = 0;
    public Adventure network_Adventure = null;

    /// <summary>
    /// True from the start of LoadAdventureNow until the level is built, and also cleared on its
    /// early exit when no data could be loaded; the home and lair loaders do not touch it.
    /// </summary>
    public bool isLoading = false;

    /// <summary>
    /// Error flags shared by Save_Adventure, CheckForErrors and Verify_Adventure: each is raised
    /// when its category's serialization throws or its check fails, and errors gathers the matching
    /// colour-tagged lines shown by UIACKError.
    /// </summary>
    public bool errorNeighbours = false;
    public bool errorProps = false;
    public bool errorMarkers = false;
    public bool errorEnemyMarkers = false;
    public bool errorNPC = false;
    public bool errorLogic = false;
    public bool errorSpawn = false;
    public bool errorExit = false;
    public bool errorSpawners = false;
    public bool errorWaterProps = false;
    public string errors = string.Empty;
    public bool needsSaving = false;

    /// <summary>
    /// Raised by SetHomeState when the home level changes and consumed by the next
    /// SwitchedHomeLevel call.
    /// </summary>
    bool didSwitchHomeLevel = false;

    public Color[] diffColours;

    public DifficultySettings networkDifficultySettings;
    DifficultySettings editorDifficultySettings;
    DifficultySettings emptyDifficultySettings;
    /// <summary>
    /// Chooses settings in priority order: online play uses networkDifficultySettings, the Test
    /// state uses the editor settings, otherwise the player's saved settings when the master user
    /// and its settings both exist, with the editor settings as the last fallback.
    /// </summary>
    public DifficultySettings difficultySettings {
        get {
            if (NM.inst.isOnline) {
                return networkDifficultySettings;
            }
            else if (GM.inst.state == GameState.Test) {
                return editorDifficultySettings;
            }
            else if (UserManager.master != null && UserManager.master.s.difficultySettings != null) {
                return UserManager.master.s.difficultySettings;
            }
            return editorDifficultySettings;
        } 
    }

    /// <summary>
    /// Download queue of adventures whose level data must be fetched. It is filled by
    /// CheckForMissingAdventureData and Begin_Complete, which use Contains to skip duplicates, and
    /// drained one entry per UpdateAdventureData_Complete callback.
    /// </summary>
    public List<Adventure> adventureListToGrab = new List<Adventure>();

    // Our local tasks

    bool deletedLoaded = false;
    bool mapLoaded = false;
    bool shippingLoaded = false;
    bool campaignLoaded = false;
    public bool foundShippingAdventures = false;
    bool internalLoaded = false;
    public bool ratingsLoaded = false;
    public bool copyCacheLoaded = false;
    /// <summary>
    /// True once the deleted, map, shipping and internal catalogue loads and the ratings have all
    /// reported done; Start blocks on it. campaignLoaded is not part of the condition.
    /// </summary>
    bool asyncLoadingData {
        get {
            return (deletedLoaded && mapLoaded && shippingLoaded && internalLoaded && ratingsLoaded);
        }
    }

    public bool findMissingAdventures = false;

    /// <summary>
    /// Handshake for LoadHomeNow and LoadAdventureNow: set before the data request and cleared by
    /// LoadAdventureData_Complete whether or not bytes arrived, so the waiting loop ends and the
    /// caller then inspects the adventure's data itself.
    /// </summary>
    bool loadingAdventureData = false;

    /// <summary>
    /// Holds the server's total from the begin reply until ProcessAdventureUpdateList overwrites it
    /// with the queue length, which then serves as the progress denominator.
    /// </summary>
    public int totalAdventuresToUpdate = 0;

    /// <summary>
    /// Start's last wait. Start sets it true again before sending the request, and it is cleared
    /// when offline, by Begin_Complete when nothing needs downloading, or by
    /// UpdateAdventureData_Complete when the queue empties.
    /// </summary>
    bool waitingForBegin = true;

    /// <summary>
    /// Raised by SetAdventureReported, so Begin_Complete resaves the map, shipping and deleted
    /// catalogues itself when no downloads are queued; with downloads, UpdateAdventureData_Complete
    /// saves them.
    /// </summary>
    bool managedReported = false;

    /// <summary>
    /// Filled by Load_AdventureTags and kept in alphabetical order.
    /// </summary>
    public List<string> adventureTags = new List<string>();

    public void KillAllDataForReset() {
        Debug.LogError(" *** KILL OFF ADVENTURE DATA!");
    }

    /// <summary>
    /// Registers the singleton, keeps the object across scene loads and prepares readerSettings,
    /// then launches the loads whose completion flags Start waits on. Ratings load only when
    /// GM.rVersion is at least the ratings version in the user's settings. UserManager.master must
    /// already exist here, since its settings are read directly.
    /// </summary>
    void Awake() {
        AdventureManager.inst = this;

        // Because the object survives LoadLevel, coroutines started on it, such as FailLoadNow,
        // keep running across the switch to the menu scene.
        DontDestroyOnLoad(this);

        readerSettings = new JsonReaderSettings();
        readerSettings.AddTypeConverter(new Pathfinding.Serialization.IntKeyDictionaryConverter());
        readerSettings.AddTypeConverter(new Pathfinding.Serialization.IntKeySortedDictionaryConverter());
        readerSettings.AddTypeConverter(new Pathfinding.Serialization.VectorConverter());

        if (GM.rVersion >= UserManager.master.s.ratingsVersion) {
            adventureTools.Load_Ratings();
        }

        Load_AdventureTags();

        // Each Load_ call clears its own flag before requesting data, so asyncLoadingData stays
        // false until each of these callbacks has come back.
        Load_DeletedAdventures();
        Load_InternalAdventures();
        Load_MapAdventures();
        Load_CampaignAdventures();
        Load_ShippingAdventures();

        editorDifficultySettings = new DifficultySettings();
        networkDifficultySettings = new DifficultySettings();
        emptyDifficultySettings = new DifficultySettings();
    }

    /// <summary>
    /// Sequences startup: catalogues loaded, cache copied, begin reply handled or skipped when
    /// offline, enemies ready, and finally a move to the menu when the setup scene is the one
    /// running.
    /// </summary>
    IEnumerator Start() {
        while (!asyncLoadingData) {
            yield return null;
        }
        // The cache copy starts only after every catalogue flag is set, and the next wait holds
        // until copyCacheLoaded becomes true.
        adventureTools.CopyDataToCache();
        while (!copyCacheLoaded) {
            yield return null;
        }
        // Check for new Daily Levels and Community Ratings ... the Begin function does both
        if (GM.canGoOnline == GM.TRISTATE.YES) {
            // Set before the request so the wait below holds until Begin_Complete or the download
            // queue clears it.
            waitingForBegin = true;

            WWWForm form = new WWWForm();
            form.AddField("userid", UserManager.master.identifier);
            form.AddField("gv", GM.version.ToString());
            // One-shot request: the setting is cleared and saved before force is sent, so a later
            // start does not send it again even if this request fails.
            if (UserManager.master.s.grabReportedAdventures) {
                UserManager.master.s.grabReportedAdventures = false;
                UserManager.master.SaveSettings();
                form.AddField("force", 1);
            }

            if (GM.inst.platformFriends.Count > 0) {
                // Friend ids are quoted and comma-joined, e.g. ids a and b become 'a','b'; the
                // field is left out when there are no friends.
                string friends = string.Format("'{0}'", string.Join("','", GM.inst.platformFriends.ToArray()));
                form.AddField("friends", friends);
            }

            // The reply arrives in Begin_Complete as the response text and a success flag.
            CoroutineHandler.DataConnection(form, "https://adventure-server.example/api/begin10.php", Begin_Complete);
        } else {
            waitingForBegin = false;
        }

        while (waitingForBegin || !EnemyManager.inst.enemiesReady) {
            yield return null;
        }

        // FIX FOR WIN PREVIEW
        if (Application.loadedLevelName == "__Setup04") {
            GM.inst.LoadLevel("_Menu");
        }
    }

    /// <summary>
    /// Rebuilds the list from scratch, so repeated calls never duplicate entries.
    /// </summary>
    void Load_AdventureTags() {
        adventureTags.Clear();

        adventureTags.Add("LTE PLATFORMING");   // 0
        adventureTags.Add("HVY PLATFORMING");   // 1
        adventureTags.Add("EXPLORATION");       // 2
        adventureTags.Add("SHORT");             // 3
        adventureTags.Add("LONG");              // 4
        adventureTags.Add("EXTERIOR");          // 5
        adventureTags.Add("INTERIOR");          // 6
        adventureTags.Add("DAYTIME");           // 7
        adventureTags.Add("NIGHTTIME");         // 8
        adventureTags.Add("LAVA");              // 9
        adventureTags.Add("WATER");             // 10
        adventureTags.Add("POISON");            // 11
        adventureTags.Add("MUD");               // 12
        adventureTags.Add("INTENSE");           // 13
        adventureTags.Add("FUNNY");             // 14
        adventureTags.Add("STORY");             // 15
        adventureTags.Add("PUZZLE");            // 16
        adventureTags.Add("HVY COMBAT");        // 17
        adventureTags.Add("VILLAGE");           // 18
        adventureTags.Add("FOREST");            // 19
        adventureTags.Add("DESERT");            // 20
        adventureTags.Add("DUNGEON");           // 21
        adventureTags.Add("CRYPT");             // 22
        adventureTags.Add("CASTLE");            // 23
        adventureTags.Add("TEMPLE");            // 24
        adventureTags.Add("SNOW");              // 25
        adventureTags.Add("ICE");               // 26
        adventureTags.Add("LTE COMBAT");        // 27
        adventureTags.Add("ARENA");             // 28
        adventureTags.Add("GAUNTLET");          // 29
        adventureTags.Add("NON-ENGLISH");       // 30
        adventureTags.Add("DREAMS");      // 31

        // The numbers beside each Add record insertion order only; after Sort the list is
        // alphabetical, so ARENA sits at 0 and WATER at 31, and anything indexing adventureTags
        // sees the sorted positions.
        adventureTags.Sort();
    }

    /// <summary>
    /// Rebuilds the download queue from scratch by queueing every map, shipping, deleted and
    /// campaign adventure that has no {id}.bytes file under GM.dataPath. Shipping and deleted lists
    /// are also edited in place: entries with a campaignID are removed from those catalogues before
    /// their files are checked. Only the in-memory lists change here; those catalogues are written
    /// when the download queue empties or when report states changed.
    /// </summary>
    void CheckForMissingAdventureData() {
        adventureListToGrab.Clear();

        // Sort through MAP Adventures
        if (adventuresMap.Count > 0) {
            for (int i = 0; i < adventuresMap.Count; i++) {
                // The file checked is the compressed level data SaveAdventureData writes, e.g. id
                // abc is looked up as <dataPath>/abc.bytes.
                if (!System.IO.File.Exists(string.Format("{0}/{1}.bytes", GM.dataPath, adventuresMap[i].id))) {
                    if (!adventureListToGrab.Contains(adventuresMap[i])) {
                        adventureListToGrab.Add(adventuresMap[i]);
                    }
                }
            }
        }

        // Sort through SHIPPING Adventures
        if (adventuresShipping.Count > 0) {
            // Fix problems
            for (int i = 0; i < adventuresShipping.Count; i++) {
                // After RemoveAt the next entry slides into slot i, so i-- makes the loop examine
                // it instead of skipping it; e.g. campaign entries at slots 2 and 3 are both
                // removed.
                if (!string.IsNullOrEmpty(adventuresShipping[i].campaignID)) {
                    adventuresShipping.RemoveAt(i);
                    i--;
                }
            }
            for (int i = 0; i < adventuresShipping.Count; i++) {
                if (!System.IO.File.Exists(string.Format("{0}/{1}.bytes", GM.dataPath, adventuresShipping[i].id))) {
                    if (!adventureListToGrab.Contains(adventuresShipping[i])) {
                        adventureListToGrab.Add(adventuresShipping[i]);

                    }
                }
            }
        }

        // Sort through DELETED Adventures
        if (adventuresDeleted.Count > 0) {
            // Fix problems
            for (int i = 0; i < adventuresDeleted.Count; i++) {
                if (!string.IsNullOrEmpty(adventuresDeleted[i].campaignID)) {
                    adventuresDeleted.RemoveAt(i);
                    i--;
                }
            }
            for (int i = 0; i < adventuresDeleted.Count; i++) {
                if (!System.IO.File.Exists(string.Format("{0}/{1}.bytes", GM.dataPath, adventuresDeleted[i].id))) {
                    if (!adventureListToGrab.Contains(adventuresDeleted[i])) {
                        adventureListToGrab.Add(adventuresDeleted[i]);
                    }
                }
            }
        }

        // Sort through CAMPAIGN Adventures
        if (adventuresCampaign.Count > 0) {
            for (int i = 0; i < adventuresCampaign.Count; i++) {
                if (!System.IO.File.Exists(string.Format("{0}/{1}.bytes", GM.dataPath, adventuresCampaign[i].id))) {
                    if (!adventureListToGrab.Contains(adventuresCampaign[i])) {
                        adventureListToGrab.Add(adventuresCampaign[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles the begin reply. A usable reply contains "country" and splits on "|||" into exactly
    /// seven sections: a header of seven '|' fields, map adventures JSON, shipping adventures JSON,
    /// campaign JSON, the server's adventure total, comma-separated daily ids and notifications
    /// JSON; any section may be the text NO RESULTS FOUND. Every path ends in the block at the
    /// bottom, which either starts the download coroutine or clears waitingForBegin.
    /// </summary>
    public void Begin_Complete(string data, bool success) {
        // A failed or empty reply only counts the failure and zeroes the total; it still reaches
        // the bottom block, so Start is released when the queue is empty.
        if (!success || string.IsNullOrEmpty(data)) {
            uTools.Log("ISSUE! " + data, Color.red);
            totalAdventuresToUpdate = 0;
            GM.internetFailCount++;
        } else {
            // The disk check runs before parsing, so missing files are queued even when the reply
            // turns out to be malformed.
            CheckForMissingAdventureData();
            if (data.Contains("country")) {
                // StringSplitOptions.None keeps empty sections, so the count check is exact: a
                // reply with one section too many or too few is rejected as a whole.
                string[] split = data.Split(new string[] { "|||" }, System.StringSplitOptions.None);
                if (split.Length == 7) {
                    // Header fields: 1 country code, 2 online adventure count, 3 online campaign
                    // count, 4 week, 5 month, 6 community flag, true only for exactly "1". Field 0
                    // is not read.
                    string[] bits = split[0].Split('|');
                    if (bits.Length == 7) {
                        UserManager.master.s.playerCountryCode = bits[1];

                        uTools.Log( string.Format("GOT COUNTRY CODE: {0}  ADVENTURES: {1}  WEEK: {2}  MONTH: {3}",UserManager.master.s.playerCountryCode,bits[2],bits[3],bits[4]),Color.yellow);

                        int.TryParse(bits[2], out numberOnlineAdventures);
                        int.TryParse(bits[3], out numberOnlineCampaigns);
                        int.TryParse(bits[4], out GM.currentWeek);
                        int.TryParse(bits[5], out GM.currentMonth);
                        GM.isCommunity = bits[6] == "1" ? true : false;  // Are they a community memvber
                        // Only community members load moderation data.
                        if (GM.isCommunity) {
                            Debug.LogError("*** COMMUNITY MEMBER");
                            adventureTools.Load_Moderation();
                        }
                    } else {
                        Debug.LogError("Wrong Bits Split - needed 7, got " + bits.Length);
                    }

                    // How many total on the server
                    int.TryParse(split[4], out totalAdventuresToUpdate);
                    uTools.Log("Number of adventures from online? " + totalAdventuresToUpdate,Color.green);

                    List<string> adIDS = new List<string>();

                    // MAP Adventures
                    if (split[1] != "NO RESULTS FOUND") {
                        // Map entries the server lists with reported below 0 are queued for
                        // download; any other value is copied onto the matching local catalogue
                        // entry instead, so those adventures are not fetched.
                        IList<Adventure> aArray = (IList<Adventure>)new JsonReader(split[1], readerSettings).Deserialize(typeof(IList<Adventure>));
                        if (aArray.Count > 0) {
                            foreach (Adventure a in aArray) {
                                if (a != null) {
                                    if (a.reported < 0) {
                                        if (!adventureListToGrab.Contains(a)) {
                                            adventureListToGrab.Add(a);
                                        }
                                    } else if (a.reported > -1) {
                                        SetAdventureReported(a.id, a.reported);
                                    }
                                }
                            }
                        }
                        aArray = null;
                    }

                    // SHIPPING Adventures
                    if (split[2] != "NO RESULTS FOUND") {
                        // Entries with reported below 0 are queued. For the others the adventure
                        // itself is not updated: the value goes onto the online campaign whose id
                        // equals the adventure's campaignID, if CampaignManager holds one.
                        temp = (IList<Adventure>)new JsonReader(split[2], readerSettings).Deserialize(typeof(IList<Adventure>));
                        if (temp.Count > 0) {
                            foreach (Adventure a in temp) {
                                if (a != null) {
                                    if (a.reported < 0) {
                                        if (!adventureListToGrab.Contains(a)) {
                                            adventureListToGrab.Add(a);
                                        }
                                    } else {
                                        Campaign c = CampaignManager.inst.onlineCampaigns.Find(prop => prop.id == a.campaignID);
                                        if (c != null) {
                                            c.reported = a.reported;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Campaign Adventures
                    if (split[3] != "NO RESULTS FOUND") {
                        // Each entry updates CampaignManager's online campaign with the same id
                        // and is skipped when none exists. Server fields are copied only when that
                        // campaign's reported is below 0. For the player's own campaigns the local
                        // copy then receives rep, the value read before CopyFromTemp ran.
                        IList<CampaignTemp> temp2 = (IList<CampaignTemp>)new JsonReader(split[3], readerSettings).Deserialize(typeof(IList<CampaignTemp>));
                        if (temp2.Count > 0) {
                            foreach (CampaignTemp a in temp2) {
                                if (a != null) {
                                    Campaign cc = CampaignManager.inst.onlineCampaigns.Find(prop => prop.id == a.id);
                                    if (cc == null) {
                                        continue;
                                    }
                                    int rep = cc.reported;
                                    if (cc != null && rep < 0) {
                                        cc.CopyFromTemp(a);
                                    }
                                    if (a.creatorid == UserManager.master.identifier) {
                                        cc = CampaignManager.inst.localCampaigns.Find(prop => prop.id == a.id);
                                        if (cc != null) {
                                            cc.reported = rep;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Daily Rewards
                    if (split[5] != "NO RESULTS FOUND") {
                        // Only unplayed ids are kept, and each also marks the map adventure with
                        // that id as carrying rewards. E.g. section "d1,d2" with d1 already in
                        // playedDailies leaves dailyRewardIDs holding d2 only. When the section is
                        // NO RESULTS FOUND the previous list is kept.
                        string[] dates = split[5].Split(new char[] { ',' });
                        dailyRewardIDs.Clear();
                        if (dates.Length > 0) {
                            foreach (string d in dates) {
                                string id = d;
                                if (!UserManager.master.s.playedDailies.Contains(id)) {
                                    dailyRewardIDs.Add(id);
                                    // Need to add to the adventure in the map thing
                                    Adventure a = adventuresMap.Find(prop => prop.id == id);
                                    if (a != null) {
                                        a.rewards = true;
                                    }
                                }
                            }
                        }
                    }
                    // GET NEW ADVENTURES
                    if (split[6] != "NO RESULTS FOUND") {
                        Debug.LogError("** NOTIFIED: " + split[6]);
                        // Creator and friend counts restart at 0 for each reply carrying
                        // notifications; newAdventuresAll is added to without being reset here.
                        newAdventuresCreators = 0;
                        newAdventuresFriends = 0;
                        IList<AdventureNotification> temp4 = (IList<AdventureNotification>)new JsonReader(split[6], readerSettings).Deserialize(typeof(IList<AdventureNotification>));
                        if (temp4.Count > 0) {
                            newNotifications = new List<AdventureNotification>(temp4);
                            foreach (AdventureNotification an in newNotifications) {
                                if (GM.inst.platformFriends.Contains(an.creatorid)) {
                                    newAdventuresFriends++;
                                }
                                if (UserManager.master.s.favouriteCreators.Contains(an.creatorid)) {
                                    newAdventuresCreators++;
                                }
                                newAdventuresAll++;
                            }
                        }
                    } else {
                        Debug.LogError("** NO NOTIFICATIONS");
                    }
                } else {
                    Debug.LogError("Wrong Split - needed 7, got " + split.Length);
                }
            }
        }

        uTools.Log("Number of adventures to update? " + adventureListToGrab.Count,Color.green);
        // If we have a list of adventures to grab, then lets start the coroutine
        if (adventureListToGrab.Count > 0) {
            StartCoroutine(ProcessAdventureUpdateList());
        } else {
            if (managedReported) {
                managedReported = false;
                Save_InternalAdventures(AdventureType.Map);
                Save_InternalAdventures(AdventureType.Shipping);
                Save_InternalAdventures(AdventureType.Deleted);
            }
            waitingForBegin = false;
        }
    }

    /// <summary>
    /// Starts one download for each id not already in adventuresCampaign; the completion only logs
    /// success, so nothing is added to the list by this method.
    /// </summary>
    public void CheckForMissingCampaignAdventures(List<string> ids) {
        for (int i = 0; i < ids.Count; i++) {
            // Find runs synchronously inside the loop, so the lambda reads the current ids[i].
            Adventure a = adventuresCampaign.Find(prop => prop.id == ids[i]);
            if (a == null) {

                CoroutineHandler.GrabCampaignAdventure(ids[i], CheckForMissingCampaignAdventures_Complete);
            }
        }
    }

    /// <summary>
    /// Only logs on success; a failure passes silently.
    /// </summary>
    public void CheckForMissingCampaignAdventures_Complete(bool success, string data) {
        if (success) {
            Debug.LogError("Got missing campaign adventure!");
        }
    }

    /// <summary>
    /// Applies a server report state to the first adventure with this id, searching map, then
    /// shipping, then deleted. managedReported is raised even when nothing matches, which still
    /// triggers the resave in Begin_Complete.
    /// </summary>
    void SetAdventureReported(string id, int rep) {
        Adventure a = adventuresMap.Find(prop => prop.id == id);
        if (a != null) {
            a.reported = rep;
        } else {
            a = adventuresShipping.Find(prop => prop.id == id);
            if (a != null) {
                a.reported = rep;
            } else {
                a = adventuresDeleted.Find(prop => prop.id == id);
                if (a != null) {
                    a.reported = rep;
                }
            }
        }
        managedReported = true;
    }

    /// <summary>
    /// Started by Begin_Complete: waits until the prop, enemy and item managers report ready and
    /// NM.inst.isSetup is 0, then shows progress and hands the queue to CoroutineHandler.
    /// </summary>
    IEnumerator ProcessAdventureUpdateList() {
        // Only do it when ready
        while (PropManager.inst == null || !PropManager.inst.propsReady ||
               EnemyManager.inst == null || !EnemyManager.inst.enemiesReady ||
               !Item.itemsReady || NM.inst.isSetup != 0) {
            yield return null;
        }
        Debug.LogError("** STARTING");

        UIProgressIndicator.inst.Show("DOWNLOADING UPDATED ADVENTURES, PLEASE WAIT...", string.Format("DOWNLOADING {0}", adventureListToGrab.Count));

        // Fixes the progress denominator at the queue length when downloading starts.
        totalAdventuresToUpdate = adventureListToGrab.Count;

        // CoroutineHandler receives a copy, so the removals UpdateAdventureData_Complete makes
        // from adventureListToGrab do not alter the list it works through.
        List<Adventure> theList = new List<Adventure>(adventureListToGrab);

        CoroutineHandler.UpdateAdventureList(theList, UpdateAdventureData_Complete);

        yield return null;
    }

    /// <summary>
    /// Called for each finished download, successful or not, since the success flag is not checked.
    /// Once the queue empties it closes the progress indicator, releases Start and saves the map,
    /// shipping and deleted catalogues; the campaign catalogue is not saved here.
    /// </summary>
    void UpdateAdventureData_Complete(Adventure a, bool success) {
        if (adventureListToGrab.Contains(a)) {
            adventureListToGrab.Remove(a);
        }
        if (adventureListToGrab.Count > 0) {
            // Fraction done: with 4 queued at start and 1 left, 1 - 1/4 = 0.75. The 1f makes the
            // division floating point; in integers 1/4 is 0 and the bar would read 1 until the
            // end.
            float leftToDo = 1 - (1f * adventureListToGrab.Count / totalAdventuresToUpdate);
            UIProgressIndicator.inst.UpdateProgress(string.Format("LEFT TO DOWNLOAD {0}", adventureListToGrab.Count), leftToDo);
        } else {
            UIProgressIndicator.inst.Close();
            waitingForBegin = false;

            Save_InternalAdventures(AdventureType.Map);
            Save_InternalAdventures(AdventureType.Shipping);
            Save_InternalAdventures(AdventureType.Deleted);
        }
    }

    /// <summary>
    /// Sum of the tag counts of every rating entry; 0 when there are no ratings.
    /// </summary>
    public int CountTags() {
        int t = 0;
        for (int i = 0; i < ratings.Count; i++) {
            t += ratings[i].tags.Count;
        }
        return t;
    }


    /// <summary>
    /// Number of daily reward ids still unplayed, recounted on each call against playedDailies; 0
    /// means none. It can be below dailyRewardIDs.Count once a daily has been played since the last
    /// begin reply.
    /// </summary>
    public int HasDailyRewards() {
        int r = 0;
        for (int i = 0; i < dailyRewardIDs.Count; i++) {
            if (!UserManager.master.s.playedDailies.Contains(dailyRewardIDs[i])) {
                r++;
            }
        }
        return r;
    }

    /// <summary>
    /// Derives the home level from tutorials played: below 1 gives 0, exactly 1 gives 1, 2 or more
    /// gives 2. Settings are saved and the switch flag raised only when the level differs from the
    /// cached one, which is always so on the first call.
    /// </summary>
    public void SetHomeState() {
        // 0 - never played
        // 1 - played first tutorial
        // 2 - played second tutorial

        if (UserManager.master.s.playedTutorials < 1) {
            UserManager.master.s.currentHomeLevel = 0;
        } else if (UserManager.master.s.playedTutorials < 2) {
            UserManager.master.s.currentHomeLevel = 1;
        } else {
            UserManager.master.s.currentHomeLevel = 2;
        }
        if (currentHomeCached != UserManager.master.s.currentHomeLevel) {
            didSwitchHomeLevel = true;
            currentHomeCached = UserManager.master.s.currentHomeLevel;
            UserManager.master.SaveSettings();
        }
    }

    /// <summary>
    /// One-shot query: returns the new home level after a switch to level 1 or 2, otherwise -1. The
    /// flag is consumed even when the new level is 0, so a later call also returns -1.
    /// </summary>
    public int SwitchedHomeLevel() {
        if (didSwitchHomeLevel) {
            didSwitchHomeLevel = false;
            if (UserManager.master.s.currentHomeLevel>0) {
                return UserManager.master.s.currentHomeLevel;
            }
        }
        return -1;
    }

    /// <summary>
    /// Starts a new adventure from the template, reading it from resources on first use. Passing
    /// the template itself lets LoadAdventureNow recognise it and build a copy with its own id and
    /// level data, so the template is left as it is apart from the two fields set here.
    /// </summary>
    public void CreateAdventure() {
        if (empty == null) {
            Load_EmptyAdventure();
        }
        empty.unsaved = false;
        empty.creatorid = UserManager.master.identifier;
        LoadAdventure(empty);
    }

    /// <summary>
    /// Marks the current adventure dirty once; the editor label gets the (UNSAVED) suffix only when
    /// it lacks it, so repeated calls never stack suffixes.
    /// </summary>
    public void SetUnsaved() {
        if (currentAdventure != null && !currentAdventure.unsaved) {
            currentAdventure.unsaved = true;
            if (UIEditorStats.inst != null && !UIEditorStats.inst.adventureLabel.text.Contains("(UNSAVED)")) {
                UIEditorStats.inst.adventureLabel.text = string.Format("{0} (UNSAVED)", UIEditorStats.inst.adventureLabel.text);
            }
        }
    }

    /// <summary>
    /// Stores the effect type and amount on the current adventure and in one per-camera cache slot,
    /// slot 0 when camera is -1, has the camera manager apply it, then gives every WindController a
    /// matching wind. Strength is amount + 0.1 clamped to 0..1: amount 0.5 gives 0.6 and wind (0.3,
    /// 0.18), and with envEffect 3 the wind becomes (-0.45, 0). Any amount of 0.9 or more gives
    /// full strength 1.
    /// </summary>
    public void SetEffect(EnvEffectType effectID, float effectAmount, int camera = -1) {
        if (inst.currentAdventure != null) {
            inst.currentAdventure.envEffect = (int)effectID;
            inst.currentAdventure.envEffectAmount = effectAmount;
            if (camera == -1) {
                inst.currentAdventure.cachedEffectType[0] = (int)effectID;
                inst.currentAdventure.cachedEffectIntensity[0] = effectAmount;
                CameraManager.inst.SetEvnEffects(true, 0);
            } else {
                inst.currentAdventure.cachedEffectType[camera] = (int)effectID;
                inst.currentAdventure.cachedEffectIntensity[camera] = effectAmount;
                CameraManager.inst.SetEvnEffects(true, camera);
            }

            if (WindController.staticList != null && WindController.staticList.Count > 0) {
                float windStrength = Mathf.Clamp(effectAmount + 0.1f, 0f, 1f);
                Vector2 wind = new Vector2(0.5f * windStrength, 0.3f * windStrength);
                if (inst.currentAdventure.envEffect == 3) {
                    wind = new Vector2(-0.75f * windStrength, 0);
                }
                float windSpeed = 0.2f;
                for (int i = 0; i < WindController.staticList.Count; i++) {
                    WindController.staticList[i].SetWind(wind, windSpeed);
                }
            }
        }
    }

    /// <summary>
    /// Like SetEffect but changes only the intensity, always in cache slot 0, keeping the current
    /// envEffect; the wind is recomputed the same way, so envEffect 3 still gives the sideways
    /// wind.
    /// </summary>
    public void SetEffectAmount(float effectAmount) {
        if (inst.currentAdventure != null) {
            inst.currentAdventure.envEffectAmount = effectAmount;
            inst.currentAdventure.cachedEffectIntensity[0] = effectAmount;
            CameraManager.inst.SetEvnEffects(true, 0);

            if (WindController.staticList != null && WindController.staticList.Count > 0) {
                float windStrength = Mathf.Clamp(effectAmount + 0.1f, 0f, 1f);
                Vector2 wind = new Vector2(0.5f * windStrength, 0.3f * windStrength);
                if (inst.currentAdventure.envEffect == 3) {
                    wind = new Vector2(-0.75f * windStrength, 0);
                }
                float windSpeed = 0.2f;
                for (int i = 0; i < WindController.staticList.Count; i++) {
                    WindController.staticList[i].SetWind(wind, windSpeed);
                }
            }
        }
    }

    // Convenience methods START

    public void LoadHome() {
        // Does nothing until Load_HomeAdventure has set home.
        if (home != null) {
            StartCoroutine(LoadHomeNow());
        }
    }
    /// <summary>
    /// Builds the menu level from home. Data is fetched from the user store only when home has
    /// none, and a failed fetch logs and stops before the scene is touched. Every tile uses the
    /// menu tile prefab, and placement follows the order tiles, mesh, props, markers, NPCs, seams.
    /// Unlike LoadAdventureNow it clears only the mesh builder's level data before building.
    /// </summary>
    IEnumerator LoadHomeNow() {
        if (home.data == null) {
            loadingAdventureData = true;
            FileIO.LoadBytesFromCloudIntoAdventure_User(UserManager.master, home, LoadAdventureData_Complete);
            while (loadingAdventureData) {
                yield return null;
            }
            if (home.data == null) {
                uTools.LogError("NO HOME ADVENTURE DATA", Color.red);
                yield break;
            }
        }

        MeshBuilder.inst.ClearLevelData(true);

        currentAdventure = home;
        ThemeManager.inst.SetCurrentTheme(0);

        foreach (TileData td in home.data.tiledata) {
            GameObject go = (GameObject)Instantiate(MenuManager.inst.tilePrefab, td.cB, Quaternion.identity);
            Tile t = go.GetComponent<Tile>();
            if (t != null) {
                td.GetTileFromData(ref t);
                // FIX FOR FLYING TILES
                if (td.t == 1) {
                    t._centerTop.y += 0.5f;
                    t._centerBottom.y += 0.5f;
                    t._transform.position += new Vector3(0, 0.5f, 0);
                }
                t.Load(false);
            }
        }
        // Sorting by _ID makes list positions match the tile ids stored in the prop, marker and
        // NPC data read below; Tile._counter is then set to the tile total.
        MeshBuilder.inst._tiles.Sort(SortTileID);
        Tile._counter = MeshBuilder.inst._tiles.Count;

        MeshBuilder.inst.centerOfTiles = Vector3.zero;
        // centerOfTiles becomes the mean of the tiles' bottom centres with y forced to -1.5; e.g.
        // two tiles at x 0 and x 4 give x 2.
        for (int i = 0; i < Tile._counter; i++) {
            Tile t = MeshBuilder.inst._tiles[i];
            MeshBuilder.inst.centerOfTiles += t._centerBottom;
            t.CullAfterLoad();
        }
        MeshBuilder.inst.centerOfTiles /= Tile._counter;
        MeshBuilder.inst.centerOfTiles.y = -1.5f;

        // Objects are placed only after MeshBuilder is ready and the mesh is built.
        while (!MeshBuilder.inst.ready) {
            yield return null;
        }
        MeshBuilder.inst.BuildMesh();

        foreach (PropData pd in home.data.propdata) {
            // PlayerSpawn entries are not placed in the home level.
            if (pd.a == "PlayerSpawn") { ; } else {
                Prop loaded = PropManager.inst.AddProp(pd.a, ((PropType)pd.t).ToString(), MeshBuilder.inst._tiles[pd.tID], false, true);
                if (loaded != null) {
                    pd.GetPropFromData(ref loaded);
                    if (loaded.blocksTile) {
                        loaded.SetupTileExtents();
                    }
                    loaded.SetSelected(false);

                    // Runs after GetPropFromData, so this fixed 45 degree yaw replaces whatever
                    // rotation the data stored for that prop.
                    if (pd.a == "Statue07_a") {
                        loaded._transform.localEulerAngles = new Vector3(0, 45, 0);
                    }
                }
            }
        }

        foreach (MarkerData m in home.data.markerData) {
            Marker load = MarkerManager.inst.AddMarker(m.t, MeshBuilder.inst._tiles[m.tID], false);
            if (load != null) {
                // Each marker placed here is switched into gameplay straight away;
                // LoadAdventureNow does not do this.
                load.OnEnterGameplay();
            }
        }

        NPCMarker nload = null;
        // currentAdventure is home at this point, so this reads the home data like the loops
        // above; NPCs whose tile id is out of range are skipped.
        foreach (NPCMarkerData n in currentAdventure.data.npcMarkerData) {
            if (MeshBuilder.inst._tiles.Count > n.tID && n.tID > -1) {
                nload = NPCManager.inst.AddNPC(n.n, MeshBuilder.inst._tiles[n.tID], false);
                if (nload != null) {
                    n.GetMarkerFromData(ref nload);
                }
            }
        }

        // Seams are found for dirt and grass only after every tile and object is in place.
        MeshBuilder.inst.FindSeams(MaterialCategories.Dirt);
        MeshBuilder.inst.FindSeams(MaterialCategories.Grass);
    }

    public void LoadLair() {
        if (lair != null) {
            StartCoroutine(LoadLairNow());
        }
    }

    /// <summary>
    /// Builds the dragon lair from lair, which must already hold data from Load_LairAdventure. Tile
    /// types 0, 1 and 2 pick tilePrefab, tileWaterPrefab and tileLavaPrefab. Markers are not placed
    /// as markers: only each PlayerSpawn marker becomes a hidden PlayerSpawn prop on its tile, and
    /// LevelManager.LoadDragonLair finishes the setup.
    /// </summary>
    IEnumerator LoadLairNow() {
        ThemeManager.inst.SetCurrentTheme(0);

        MeshBuilder.inst.ClearLevelData(true);

        DayNightManager.inst.Begin(lair.timeOfDay);

        foreach (TileData td in lair.data.tiledata) {
            GameObject go = null;
            if (td.t == 0) {
                go = (GameObject)Instantiate(LevelManager.inst.tilePrefab, td.cB, Quaternion.identity);
            } else if (td.t == 1) {
                go = (GameObject)Instantiate(LevelManager.inst.tileWaterPrefab, td.cB, Quaternion.identity);
            } else if (td.t == 2) {
                go = (GameObject)Instantiate(LevelManager.inst.tileLavaPrefab, td.cB, Quaternion.identity);
            }
            Tile t = go.GetComponent<Tile>();
            if (t != null) {
                td.GetTileFromData(ref t);
                t.Load(false);
            }
        }
        // Sorting by _ID lets the prop and marker tile ids below index _tiles directly.
        MeshBuilder.inst._tiles.Sort(SortTileID);
        Tile._counter = MeshBuilder.inst._tiles.Count;
        foreach (Tile t in MeshBuilder.inst._tiles) {
            t.CullAfterLoad();
        }

        while (!MeshBuilder.inst.ready) {
            yield return null;
        }
        MeshBuilder.inst.BuildMesh();

        // 1) Props -- make TRIGGER
        foreach (PropData pd in lair.data.propdata) {
            Prop loaded = PropManager.inst.AddProp(pd.a, ((PropType)pd.t).ToString(), MeshBuilder.inst._tiles[pd.tID], false, true);
            if (loaded != null) {
                pd.GetPropFromData(ref loaded);
                if (loaded.blocksTile) {
                    loaded.SetupTileExtents();
                }
                loaded.SetSelected(false);
            }
        }

        foreach (MarkerData m in lair.data.markerData) {
            if (MeshBuilder.inst._tiles.Count > m.tID && m.tID > -1) {
                if (m.t == "PlayerSpawn") {
                    PropManager.inst.AddProp("PlayerSpawn", "HIDDEN", MeshBuilder.inst._tiles[m.tID], false, true);
                }
            }
        }

        LevelManager.inst.LoadDragonLair();
    }

    /// <summary>
    /// Loads the entry at index from the list for type; an index at or beyond the count does
    /// nothing, and types without a list here, such as Deleted, are ignored.
    /// </summary>
    public void LoadAdventure(int index, AdventureType type = AdventureType.Local) {
        if (type == AdventureType.Local) {
            if (adventuresLocal.Count > index) {
                LoadAdventure(adventuresLocal[index]);
            }
        } else if (type == AdventureType.Map) {
            if (adventuresMap.Count > index) {
                LoadAdventure(adventuresMap[index]);
            }
        } else if (type == AdventureType.Shipping) {
            if (adventuresShipping.Count > index) {
                LoadAdventure(adventuresShipping[index]);
            }
        } else if (type == AdventureType.Campaign) {
            if (adventuresCampaign.Count > index) {
                LoadAdventure(adventuresCampaign[index]);
            }
        }
    }

    /// <summary>
    /// Looks up by name first, compared upper-cased so case does not matter, then by exact id; the
    /// first match wins when names repeat. Local and Map re-request their catalogue when the list
    /// is empty, Campaign matches by id only, and other types do nothing.
    /// </summary>
    public void LoadAdventure(string aname, AdventureType type = AdventureType.Local) {
        if (type == AdventureType.Local) {
            if (adventuresLocal == null || adventuresLocal.Count == 0) {
                Load_InternalAdventures();
            }
            // Try name first
            Adventure a = adventuresLocal.Find(prop => prop.name.ToUpper() == aname.ToUpper());
            if (a != null) {
                StartCoroutine(LoadAdventureNow(a));
            } else {
                a = adventuresLocal.Find(prop => prop.id == aname);
                if (a != null) {
                    StartCoroutine(LoadAdventureNow(a));
                }
            }
        } else if (type == AdventureType.Map) {
            if (adventuresMap == null || adventuresMap.Count == 0) {
                Load_MapAdventures();
            }
            // Try name first
            Adventure a = adventuresMap.Find(prop => prop.name.ToUpper() == aname.ToUpper());
            if (a != null) {
                StartCoroutine(LoadAdventureNow(a));
            } else {
                a = adventuresMap.Find(prop => prop.id == aname);
                if (a != null) {
                    StartCoroutine(LoadAdventureNow(a));
                }
            }
        } else if (type == AdventureType.Campaign) {
            Adventure a = adventuresCampaign.Find(prop => prop.id == aname);
            if (a != null) {
                StartCoroutine(LoadAdventureNow(a));
            }
        }
    }

    /// <summary>
    /// Fetches the adventure's stored bytes for an online session; the completion parses them and
    /// passes both the adventure and the raw bytes to the network manager.
    /// </summary>
    public void GetAdventureForOnlinePlay(Adventure a) {
        FileIO.LoadBytesFromCloudIntoAdventure_User(UserManager.master, a, GetAdventureForOnlinePlay_Complete);
    }
    /// <summary>
    /// Only text containing tiledata is treated as level data; anything else sends the player back
    /// to the menu through FailLoadNow.
    /// </summary>
    public void GetAdventureForOnlinePlay_Complete(Adventure a, byte[] rawData) {
        string value = ZipHelper.UncompressString(rawData);
        if (value.Contains("tiledata")) {
            a.data = (AdventureData)new JsonReader(value, readerSettings).Deserialize(typeof(AdventureData));
            NM.inst.CallLoadAdventureToAllPlayers_Complete(a, rawData);
        } else {
            StartCoroutine(FailLoadNow(a));
        }
    }

    /// <summary>
    /// Shows the error, waits 2 seconds, loads the menu, waits 3 more, then closes the campaign
    /// loader and the loading screen if they are still open. The coroutine keeps running after the
    /// menu load because this object is kept across scene loads.
    /// </summary>
    IEnumerator FailLoadNow(Adventure a) {
        GM.inst.ShowMessage(string.Format("ERROR: NO ADVENTURE DATA FOUND FOR {0}", a.name.ToUpper()), 0, 3);
        yield return new WaitForSeconds(2);
        GM.inst.LoadLevel("_Menu");
        yield return new WaitForSeconds(3);
        uTools.LogError("NO ADVENTURE DATA for " + a.id, Color.red);
        if (UICampaignLoader.inst.root.activeInHierarchy) {
            UICampaignLoader.inst.Close();
        }
        if (GM.inst.loadingAdventureRoot.activeInHierarchy) {
            GM.inst.CloseLoadingAdventure(true);
        }
    }

    /// <summary>
    /// Null only logs; otherwise the load runs as a coroutine, so the level is not built yet when
    /// this returns.
    /// </summary>
    public void LoadAdventure(Adventure a) {
        if (a == null) {
            uTools.LogError("BAD DATA", Color.red);
            return;
        }

        StartCoroutine(LoadAdventureNow(a));
    }

    /// <summary>
    /// Loads an adventure into the level for play (an adventure to load is queued, or an online
    /// game) or for editing. The data comes from its file when not held. The old level is cleared,
    /// then tiles, props, markers, enemies, NPCs, triggers, logic, gates and spawners are placed in
    /// that order, so each finds the tiles and props it refers to. isLoading is set throughout.
    /// </summary>
    IEnumerator LoadAdventureNow(Adventure a) {
        isLoading = true;
        // Play mode is chosen when an adventure is queued to load or an online game runs; it
        // decides the failure handling below and whether the editor takes over at the end.
        bool play = !string.IsNullOrEmpty(GM.inst.adventureToLoad) || NM.inst.isOnlineGame;

        if (a.data == null) {
            loadingAdventureData = true;
            // Requests the stored data and spins until LoadAdventureData_Complete clears the flag;
            // data still null afterwards means the bytes were missing or held no tiledata.
            FileIO.LoadBytesFromCloudIntoAdventure_User(UserManager.master, a, LoadAdventureData_Complete);
            while (loadingAdventureData) {
                yield return null;
            }
            if (a.data == null) {
                // In play the player is sent back to the menu; in the editor only a message is
                // shown. The scene is left untouched either way.
                if (play) {
                    yield return StartCoroutine(FailLoadNow(a));
                } else {
                    GM.inst.ShowMessage(string.Format("ERROR: NO ADVENTURE DATA FOUND FOR {0}", a.name.ToUpper()), 0, 3);
                }
                isLoading = false;
                yield break;
            }
        }

        // Every object kind from the previous level is destroyed before the mesh data is cleared,
        // so nothing from it remains when the new tiles are placed.
        PropManager.inst.DestroyAllProps();
        MarkerManager.inst.DestroyAllMarkers();
        EnemyManager.inst.DestroyAllMarkers();
        NPCManager.inst.DestroyAllMarkers();
        LevelTriggerManager.inst.DestroyAllTriggers();
        LogicBlock.DestroyAllLogicBlocks();
        LogicSwitch.DestroyAllLogicSwitches();
        LogicRandom.DestroyAllLogicRandoms();
        LogicVFX.DestroyAllLogicVFX();
        LogicCameraShake.DestroyAllCameraShakes();
        LogicAudioClip.DestroyAllLogicAudios();
        NotificationNode.DestroyAllNotificationNodes();
        // Iterates a copy so the loop is unaffected when RemoveGoToNode changes goToNodes;
        // changing a List during a foreach over it throws.
        foreach (GoToNode g in new List<GoToNode>(GoToNode.goToNodes)) {
            GoToNode.RemoveGoToNode(g);
        }
        MeshBuilder.inst.ClearLevelData(true);

        // A new adventure is a copy of the empty template with an id and level data of its own, so
        // saving it writes neither over the template nor under its id "default".
        if (a == empty) {
            a = new Adventure();
            a.CopyFrom(empty);
            a.id = Pathfinding.Util.Guid.NewGuid().ToString();
            a.data = LoadAdventureDataFromResources("AdventureData/DefaultLevelData");
        }
        currentAdventure = a;
        // Theme, time of day and environment effect are applied before any tile is created;
        // SetEffect's default camera argument writes cache slot 0.
        ThemeManager.inst.SetCurrentTheme(a.themeid);
        DayNightManager.inst.Begin(a.timeOfDayCached);
        SetEffect((EnvEffectType)a.envEffect, a.envEffectAmount);

        LevelManager lm = LevelManager.inst;
        foreach (TileData td in a.data.tiledata) {
            TileType tt = (TileType)td.t;
            // Each tile type selects its prefab, e.g. TileType.Mud gives tileMudPrefab; any type
            // not listed, including the Bridge and Steps types Save_Adventure never writes, uses
            // tilePrefab.
            GameObject prefab = tt == TileType.Water ? lm.tileWaterPrefab : tt == TileType.Lava ? lm.tileLavaPrefab :
                tt == TileType.Toxic ? lm.tileToxicPrefab : tt == TileType.Mud ? lm.tileMudPrefab : tt == TileType.Swamp ? lm.tileSwampPrefab :
                tt == TileType.DarkWater ? lm.tileDarkWaterPrefab : tt == TileType.BrownWater ? lm.tileBrownWaterPrefab : lm.tilePrefab;
            Tile t = ((GameObject)Instantiate(prefab, td.cB, Quaternion.identity)).GetComponent<Tile>();
            if (t != null) {
                td.GetTileFromData(ref t);
                t.Load(false);
            }
        }
        // Sorted by _ID, list positions match the tile ids that everything below stores.
        List<Tile> tiles = MeshBuilder.inst._tiles;
        tiles.Sort(SortTileID);
        Tile._counter = tiles.Count;
        MeshBuilder.inst.centerOfTiles = Vector3.zero;
        foreach (Tile t in tiles) {
            MeshBuilder.inst.centerOfTiles += t._centerBottom;
            t.CullAfterLoad();
        }
        // Guards the mean against an empty level; with no tiles the centre stays at zero before y
        // is set.
        if (tiles.Count > 0) {
            MeshBuilder.inst.centerOfTiles /= tiles.Count;
        }
        MeshBuilder.inst.centerOfTiles.y = -1.5f;

        while (!MeshBuilder.inst.ready) {
            yield return null;
        }
        // BuildMesh runs once MeshBuilder reports ready and before any object is attached to a
        // tile.
        MeshBuilder.inst.BuildMesh();

        // Returns the tile for an id only when it lies in 0..Count-1; with 10 tiles, ids -1 and 10
        // both give null, and each loop below skips such entries rather than failing.
        Func<int, Tile> tileAt = id => id > -1 && id < tiles.Count ? tiles[id] : null;

        // Props come first so the logic gates and spawners at the end can find them through each
        // tile's AttachedProp.
        foreach (PropData pd in a.data.propdata) {
            if (tileAt(pd.tID) == null) continue;
            Prop p = PropManager.inst.AddProp(pd.a, ((PropType)pd.t).ToString(), tileAt(pd.tID), false, true);
            if (p != null) {
                pd.GetPropFromData(ref p);
                if (p.blocksTile) {
                    p.SetupTileExtents();
                }
                p.SetSelected(false);
            }
        }
        foreach (MarkerData m in a.data.markerData) {
            if (tileAt(m.tID) != null) MarkerManager.inst.AddMarker(m.t, tileAt(m.tID), false);
        }
        foreach (EnemyMarkerData em in a.data.enemyMarkerData) {
            if (tileAt(em.tID) == null) continue;
            // The stored enemy type number is turned into its enum name, which AddEnemyMarker
            // takes along with the stored name and data.
            EnemyMarker e = EnemyManager.inst.AddEnemyMarker(em.n, ((EnemyType)em.t).ToString(), tileAt(em.tID), em.data, false);
            if (e != null) em.GetMarkerFromData(ref e);
        }
        foreach (NPCMarkerData nd in a.data.npcMarkerData) {
            if (tileAt(nd.tID) == null) continue;
            NPCMarker n = NPCManager.inst.AddNPC(nd.n, tileAt(nd.tID), false);
            if (n != null) nd.GetMarkerFromData(ref n);
        }
        foreach (LevelTriggerData ld in a.data.levelTriggerData) {
            if (tileAt(ld.tID) == null) continue;
            // b equal to 1 restores a blocker; any other value restores a trigger.
            LevelTrigger lt = ld.b == 1 ? LevelTriggerManager.inst.AddBlocker(tileAt(ld.tID), false) : LevelTriggerManager.inst.AddTrigger(tileAt(ld.tID), false);
            if (lt != null) ld.GetLevelTriggerFromData(ref lt);
        }
        foreach (LogicBlockData d in a.data.logicBlocks) {
            LogicBlock o = tileAt(d.tID) != null ? LogicBlock.AddLogicBlock(tileAt(d.tID)) : null;
            if (o != null) d.GetLogicBlockFromData(ref o);
        }
        foreach (LogicSwitchData d in a.data.logicSwitches) {
            LogicSwitch o = tileAt(d.tID) != null ? LogicSwitch.AddLogicSwitch(tileAt(d.tID)) : null;
            if (o != null) d.GetLogicSwitchFromData(ref o);
        }
        foreach (LogicRandomData d in a.data.logicRandoms) {
            LogicRandom o = tileAt(d.tID) != null ? LogicRandom.AddLogicRandom(tileAt(d.tID)) : null;
            if (o != null) d.GetLogicRandomFromData(ref o);
        }
        foreach (LogicVFXData d in a.data.logicVFXs) {
            LogicVFX o = tileAt(d.tID) != null ? LogicVFX.AddLogicVFX(tileAt(d.tID)) : null;
            if (o != null) d.GetLogicVFXFromData(ref o);
        }
        foreach (LogicCameraShakeData d in a.data.cameraShakes) {
            LogicCameraShake o = tileAt(d.tID) != null ? LogicCameraShake.AddCameraShake(tileAt(d.tID)) : null;
            if (o != null) d.GetCameraShakeFromData(ref o);
        }
        foreach (LogicAudioClipData d in a.data.audioClips) {
            LogicAudioClip o = tileAt(d.tID) != null ? LogicAudioClip.AddLogicAudio(tileAt(d.tID)) : null;
            if (o != null) d.GetAudioClipFromData(ref o);
        }
        foreach (NotificationData d in a.data.notifications) {
            NotificationNode o = tileAt(d.tID) != null ? NotificationNode.AddNotificationNode(tileAt(d.tID)) : null;
            // Notification nodes are restored field by field: name, message, duration and colour.
            if (o != null) {
                o.SetCustomName(d.n);
                o.message = d.m;
                o.messageDuration = d.d;
                o.colour = d.c;
            }
        }
        // A go-to node's tgt is a tile id. The node targets the NPC marker on that tile, else its
        // enemy marker, else nothing, which is why NPCs and enemies are placed earlier.
        foreach (GoToNodeData d in a.data.goToNodes) {
            GoToNode o = tileAt(d.tID) != null ? GoToNode.AddGoToNode(tileAt(d.tID)) : null;
            if (o == null) continue;
            o.nodeType = (GoToNodeType)d.t;
            Marker target = tileAt(d.tgt) != null ? tileAt(d.tgt)._marker : null;
            if (target != null && target._NPCMarker != null) {
                o.AssignTarget(target._NPCMarker);
            } else if (target != null && target._EnemyMarker != null) {
                o.AssignTarget(target._EnemyMarker);
            }
        }
        // Gates are not created here but found on the prop attached to their tile, then restored
        // and reconnected; a tile without such a prop or gate is skipped.
        foreach (LogicGateData d in a.data.logicGateData) {
            Prop p = tileAt(d.tID) != null ? tileAt(d.tID).AttachedProp : null;
            LogicGate g = p != null ? p.logicGate : null;
            if (g != null) {
                d.RestoreGate(ref g);
                g.SetConnections(true);
            }
        }
        // Settings are copied onto the spawner attached to the tile's prop; the onKilled list from
        // the data is assigned as it is and then each entry's OnLoaded runs.
        foreach (EnemySpawnerData d in a.data.spawnerData) {
            Prop p = tileAt(d.tID) != null ? tileAt(d.tID).AttachedProp : null;
            EnemySpawner es = p != null ? p.attachedEnemySpawner : null;
            if (es == null) continue;
            es.chosenEnemy1 = d.e1;
            es.chosenEnemy2 = d.e2;
            es.spawnCap = d.cap;
            es.spawnFrequency = d.f;
            es.allowEasy = d.easy;
            es.allowNormal = d.normal;
            es.allowHard = d.hard;
            es.onKilled = d.killed;
            for (int i = 0; i < es.onKilled.Count; i++) {
                es.onKilled[i].OnLoaded();
            }
        }

        // Played levels keep the current game state; editing switches to the editor, closes the
        // message and refreshes the editor stats.
        if (!play) {
            // Loaded for editing: the editor takes over the level.
            GM.inst.state = GameState.Editor;
            GM.inst.CloseMessage();
            if (UIEditorStats.inst != null) {
                UIEditorStats.inst.UpdateStats();
            }
        }
        isLoading = false;
    }

    /// <summary>
    /// Clearing means loading a fresh copy of the empty template.
    /// </summary>
    public void ClearCurrentAdventure() {
        uTools.Log("Clear Adventure", Color.cyan);
        CreateAdventure();
    }

    public void GenerateDungeon() {
        StartCoroutine(GenerateDungeonNow());
    }

    /// <summary>
    /// Yields a frame after showing the message so it is drawn before generation runs. The load is
    /// itself a coroutine, so the message closes two frames later, not when the level is finished.
    /// </summary>
    IEnumerator GenerateDungeonNow() {
        GM.inst.ShowMessage("GENERATING PROCEDURAL DUNGEON", 0);
        yield return null;
        LoadAdventure(dungeonMaker.GenerateDungeon());
        yield return null;
        GM.inst.CloseMessage();
        yield return null;
    }

    /// <summary>
    /// Serializes the scene into currentAdventure.data and, unless specialSave, writes the data
    /// file and the catalogue for type. Each category is collected in its own try block, so a throw
    /// in one raises only its flag, keeps what was collected before the throw and lets the others
    /// run. noErrors skips the error text, leaving hasErrors false; specialSave stops after
    /// refreshing the data, with no version bump or file write.
    /// </summary>
    public void Save_Adventure(bool specialSave = false, AdventureType type = AdventureType.Local, bool noErrors = false) {
        if (currentAdventure == null) {
            Debug.LogError("This should never happen now!");
            GM.inst.ShowMessage("ERROR SAVING ADVENTURE, PLEASE CONTACT NORTHWIND GAMES!", 0, 5);
            return;
        }

        // Reset
        currentAdventure.hasErrors = false;

        errorNeighbours = false;
        errorProps = false;
        errorMarkers = false;
        errorEnemyMarkers = false;
        errorNPC = false;
        errorLogic = false;
        errorSpawn = false;
        errorExit = false;
        errorWaterProps = false;
        errors = string.Empty;

        Debug.Log("SAVING: " + currentAdventure.name + " ( " + currentAdventure.id + " )");

        // Grab lists of error
        errorSpawn = MarkerPlayerSpawn.currentMarker == null;
        errorExit = MarkerPlayerExit.currentExit == null;

        // Verify against catalogue
        if (!AdventureExists(currentAdventure, type)) {
            uTools.Log("Adding current adventure to Adventure list before save...", Color.cyan);
            if (type == AdventureType.Local) {
                adventuresLocal.Add(currentAdventure);
            } else if (type == AdventureType.Map) {
                adventuresMap.Add(currentAdventure);
            }
        }

        currentAdventure.creator = UserManager.master.s.playername;
        currentAdventure.creatorid = UserManager.master.identifier;

        // Fix display
        for (int i = 0; i < MeshBuilder.inst._tiles.Count; i++) {
            MeshBuilder.inst._tiles[i]._ID = i;
        }

        // 1) Tiles
        List<TileData> tiles = new List<TileData>();
        try {
            for (int i = 0; i < MeshBuilder.inst._tiles.Count; i++) {
                Tile t = MeshBuilder.inst._tiles[i];
                // Bridge and Steps tiles are left out of the saved tiles.
                if (t != null && t._Type != TileType.Bridge && t._Type != TileType.Steps) {
                    tiles.Add(new TileData(MeshBuilder.inst._tiles[i]));
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING TILES");
            Debug.Log(e.ToString());
            errorNeighbours = true;
        }
        // The data lists are always replaced, even when a category threw partway through; the
        // earlier list is not kept.
        currentAdventure.data.tiledata = new List<TileData>(tiles);

        // 2) Props
        List<PropData> props = new List<PropData>();
        try {
            for (int i = 0; i < PropManager.inst._props.Count; i++) {
                if (PropManager.inst._props[i] != null) {
                    props.Add(new PropData(PropManager.inst._props[i]));
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING PROPS");
            Debug.Log(e.ToString());
            errorProps = true;
        }
        currentAdventure.data.propdata = new List<PropData>(props);

        // 3) Markers
        List<MarkerData> markers = new List<MarkerData>();
        try {
            for (int i = 0; i < MarkerManager.inst._markers.Count; i++) {
                if (MarkerManager.inst._markers[i] != null) {
                    MarkerData m = new MarkerData(MarkerManager.inst._markers[i]);
                    markers.Add(m);
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING MARKERS");
            Debug.Log(e.ToString());
            errorMarkers = true;
        }
        currentAdventure.data.markerData = new List<MarkerData>(markers);

        // 4) Enemy Markers
        List<EnemyMarkerData> emarkers = new List<EnemyMarkerData>();
        try {
            for (int i = 0; i < EnemyManager.inst.enemyMarkers.Count; i++) {
                if (EnemyManager.inst.enemyMarkers[i] != null) {
                    EnemyMarkerData m = new EnemyMarkerData(EnemyManager.inst.enemyMarkers[i]);
                    emarkers.Add(m);
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING ENEMIES");
            Debug.Log(e.ToString());
            errorEnemyMarkers = true;
        }
        currentAdventure.data.enemyMarkerData = new List<EnemyMarkerData>(emarkers);

        // 5) NPCs
        List<NPCMarkerData> nmarkers = new List<NPCMarkerData>();
        try {
            for (int i = 0; i < NPCManager.inst.markers.Count; i++) {
                // Unity's bool conversion is false for destroyed objects as well as null, so
                // destroyed NPC markers are skipped too.
                if (NPCManager.inst.markers[i]) {
                    NPCMarkerData m = new NPCMarkerData(NPCManager.inst.markers[i]);
                    nmarkers.Add(m);
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING NPCs");
            Debug.Log(e.ToString());
            errorNPC = true;
        }
        currentAdventure.data.npcMarkerData = new List<NPCMarkerData>(nmarkers);

        // 6) Logic Gates
        List<LogicGateData> gates = new List<LogicGateData>();
        try {
            foreach (LogicGate g in LogicGate.activeGates) {
                // Only gates linked to a prop that sits on a tile are saved, which matches
                // loading, where a gate is found through its tile's attached prop.
                if (g != null && g.linkedProp != null && g.linkedProp.tile != null) {
                    LogicGateData gateData = new LogicGateData(g);
                    if (gateData != null) {
                        gates.Add(gateData);
                    }
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING LOGIC GATES");
            Debug.Log(e.ToString());
            errorLogic = true;
        }
        currentAdventure.data.logicGateData = new List<LogicGateData>(gates);

        // 7) Level Trigger
        List<LevelTriggerData> triggers = new List<LevelTriggerData>();
        // Level triggers share errorLogic, and logic blocks, VFX, camera shakes and audio clips
        // share errorSpawners; failures in switches, notifications, go-to nodes and randoms are
        // only logged.
        try {
            foreach (LevelTrigger t in LevelTriggerManager.inst.triggers) {
                if (t != null) {
                    LevelTriggerData tt = new LevelTriggerData(t);
                    if (tt != null) {
                        triggers.Add(tt);
                    }
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING LEVEL TRIGGERS");
            Debug.Log(e.ToString());
            errorLogic = true;
        }
        currentAdventure.data.levelTriggerData = new List<LevelTriggerData>(triggers);

        // 8) Enemy Spawners
        List<EnemySpawnerData> spawners = new List<EnemySpawnerData>();
        try {
            foreach (EnemySpawner item in EnemySpawner.spawners) {
                if (item != null) {
                    EnemySpawnerData dd = new EnemySpawnerData(item);
                    if (dd != null) {
                        spawners.Add(dd);
                    }
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING ENEMY SPAWNERS");
            Debug.Log(e.ToString());
            errorSpawners = true;
        }
        currentAdventure.data.spawnerData = new List<EnemySpawnerData>(spawners);

        // 9) Logic Blocks
        List<LogicBlockData> blocks = new List<LogicBlockData>();
        try {
            foreach (LogicBlock item in LogicBlock.logicBlocks) {
                if (item != null) {
                    LogicBlockData dd = new LogicBlockData(item);
                    if (dd != null) {
                        blocks.Add(dd);
                    }
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING LOGIC BLOCKS");
            Debug.Log(e.ToString());
            errorSpawners = true;
        }
        currentAdventure.data.logicBlocks = new List<LogicBlockData>(blocks);

        // 10) Logic Switches
        List<LogicSwitchData> switches = new List<LogicSwitchData>();
        try {
            foreach (LogicSwitch item in LogicSwitch.logicSwitches) {
                if (item != null) {
                    LogicSwitchData dd = new LogicSwitchData(item);
                    if (item != null) {
                        switches.Add(dd);
                    }
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING LOGIC SWITCHES");
            Debug.Log(e.ToString());
        }
        currentAdventure.data.logicSwitches = new List<LogicSwitchData>(switches);

        // 11) Notifications
        List<NotificationData> notifications = new List<NotificationData>();
        try {
            foreach (NotificationNode item in NotificationNode.notificationNodes) {
                if (item != null) {
                    NotificationData dd = new NotificationData(item);
                    if (item != null) {
                        notifications.Add(dd);
                    }
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING NOTIFICAITON NODES");
            Debug.Log(e.ToString());
        }
        currentAdventure.data.notifications = new List<NotificationData>(notifications);

        // 12) GoToNodes
        List<GoToNodeData> gotos = new List<GoToNodeData>();
        try {
            foreach (GoToNode item in GoToNode.goToNodes) {
                if (item != null) {
                    GoToNodeData dd = new GoToNodeData(item);
                    if (dd != null) {
                        gotos.Add(dd);
                    }
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING GOTO NODES");
            Debug.Log(e.ToString());
        }
        currentAdventure.data.goToNodes = new List<GoToNodeData>(gotos);

        // Logic Randoms
        List<LogicRandomData> randoms = new List<LogicRandomData>();
        try {
            foreach (LogicRandom item in LogicRandom.randoms) {
                if (item != null) {
                    LogicRandomData dd = new LogicRandomData(item);
                    if (dd != null) {
                        randoms.Add(dd);
                    }
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING LOGIC RANDOMS");
            Debug.Log(e.ToString());
        }
        currentAdventure.data.logicRandoms = new List<LogicRandomData>(randoms);

        // VFX Nodes
        List<LogicVFXData> vfxs = new List<LogicVFXData>();
        try {
            foreach (LogicVFX item in LogicVFX.logicVFXs) {
                if (item != null) {
                    LogicVFXData dd = new LogicVFXData(item);
                    if (dd != null) {
                        vfxs.Add(dd);
                    }
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING LOGIC VFX NODE");
            Debug.Log(e.ToString());
            errorSpawners = true;
        }
        currentAdventure.data.logicVFXs = new List<LogicVFXData>(vfxs);

        // Camera shakes
        List<LogicCameraShakeData> shakes = new List<LogicCameraShakeData>();
        try {
            foreach (LogicCameraShake item in LogicCameraShake.cameraShakes) {
                if (item != null) {
                    LogicCameraShakeData dd = new LogicCameraShakeData(item);
                    if (dd != null) {
                        shakes.Add(dd);
                    }
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING CAMERA SHAKES");
            Debug.Log(e.ToString());
            errorSpawners = true;
        }
        currentAdventure.data.cameraShakes = new List<LogicCameraShakeData>(shakes);

        // Audio Clips
        List<LogicAudioClipData> audios = new List<LogicAudioClipData>();
        try {
            foreach (LogicAudioClip item in LogicAudioClip.logicAudios) {
                if (item != null) {
                    LogicAudioClipData dd = new LogicAudioClipData(item);
                    if (dd != null) {
                        audios.Add(dd);
                    }
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING LOGIC AUDIO CLIPS");
            Debug.Log(e.ToString());
            errorSpawners = true;
        }
        currentAdventure.data.audioClips = new List<LogicAudioClipData>(audios);

        // Check for water tile errors in advance
        for (int i = 0; i < PropManager.inst._props.Count; i++) {
            // Flags the first prop that does not allow water but sits on a water tile; after that
            // the check is skipped for the remaining props.
            if (!errorWaterProps && PropManager.inst._props[i] != null && !PropManager.inst._props[i].allowWater && PropManager.inst._props[i].tile.IsWater()) {
                errorWaterProps = true;

            }
        }

        // Bleat
        if (!noErrors) {
            // With noErrors, as the publish methods pass, no message is built and hasErrors stays
            // false.
            if (errorSpawn) {
                // The spawn message starts the text and later messages are appended, those from
                // props onward each on a new line.
                errors = "[ff4444]ERROR [ffffff]NO PLAYER SPAWN MARKER FOUND";
            }
            if (errorExit) {
                errors += "[ff4444]ERROR [ffffff]NO PLAYER EXIT MARKER FOUND";
            }
            if (errorNeighbours) {
                errors += "[ff4444]ERROR [ffffff]SOME TILES DIDN'T SERIALIZE PROPERLY";
            }
            if (errorProps) {
                errors += "\n[ff4444]ERROR [ffffff]SOME PROPS DIDN'T SERIALIZE PROPERLY";
            }
            if (errorMarkers) {
                errors += "\n[ff4444]ERROR [ffffff]SOME MARKERS DIDN'T SERIALIZE PROPERLY";
            }
            if (errorEnemyMarkers) {
                errors += "\n[ff4444]ERROR [ffffff]SOME ENEMIES DIDN'T SERIALIZE PROPERLY";
            }
            if (errorNPC) {
                errors += "\n[ff4444]ERROR [ffffff]SOME NPCS DIDN'T SERIALIZE PROPERLY";
            }
            if (errorLogic) {
                errors += "\n[ff4444]ERROR [ffffff]SOME LOGIC GATES DIDN'T SERIALIZE PROPERLY";
            }
            if (errorSpawners) {
                errors += "\n[ff4444]ERROR [ffffff]SOME ENEMY SPAWNERS DIDN'T SERIALIZE PROPERLY";
            }
            if (errorWaterProps) {
                errors += "\n[ff4444]ERROR [ffffff]SOME PROPS ARE ON WATER WHEN THEY ARE NO LONGER ALLOWED TO BE";
            }

            // Any message shows the error dialog, in the editor only, clears LevelManager's
            // hasSaved and sets hasErrors; the save still goes ahead below.
            if (!string.IsNullOrEmpty(errors)) {
                errors += "\n\n[44ff44] THERE WERE POSSIBLE ISSUES WITH SOMETHING IN YOUR ADVENTURE DATA\n\n"
                    + "YOUR ADVENTURE HAS BEEN SAVED\n\n";

                if (UIACKError.inst != null && GM.inst.state == GameState.Editor) {
                    UIACKError.inst.ShowError(errors, 0);
                    Debug.Log(errors);
                }

                LevelManager.inst.hasSaved = false;
                currentAdventure.hasErrors = true;
            }
        }
        // Save to file
        if (!specialSave) {
            // Update meta
            currentAdventure.creatorid = UserManager.master.identifier;
            // Each full save bumps internalVersion and copies it into the data, so the file
            // carries the same number as the catalogue entry; e.g. 4 becomes 5 in both.
            currentAdventure.gameversion = GM.version;
            currentAdventure.internalVersion += 1;
            // Update it
            currentAdventure.data.internalVersion = currentAdventure.internalVersion;
            // Reset this
            currentAdventure.playableFromChange = false;
            // The cached time of day and cycle values become the saved ones; playableFromChange
            // stays cleared until the next successful publish sets it.
            currentAdventure.timeOfDay = currentAdventure.timeOfDayCached;
            currentAdventure.timeCyclesFloat = currentAdventure.timeCyclesFloatCached;

            // A userdiff of -1 means none chosen, leaving diff as it was.
            if (currentAdventure.userdiff > -1) {
                currentAdventure.diff = currentAdventure.userdiff;
            }

            // Data file first, then the catalogue for type; only a Local save also refreshes the
            // map copy below.
            SaveAdventureData();
            Save_InternalAdventures(type);

            // Update ourselves after a save in-game!
            if (type == AdventureType.Local) {
                // A map entry with the same id also loses playableFromChange.
                Adventure a = adventuresMap.Find(prop => prop.id == currentAdventure.id);
                if (a != null) {
                    a.playableFromChange = false;
                }
            }
        }
    }

    // Quick check WITHOUT any saving
    public bool CheckForErrors() {
        // Reset
        currentAdventure.hasErrors = false;

        // Runs the spawn, exit, first six serialization and water checks of Save_Adventure and
        // returns hasErrors, without touching currentAdventure.data or any file; the lists built
        // here only catch exceptions and are then dropped. Unlike a save it leaves tile ids alone,
        // and its message says publishing is blocked.
        errorNeighbours = false;
        errorProps = false;
        errorMarkers = false;
        errorEnemyMarkers = false;
        errorNPC = false;
        errorLogic = false;
        errorSpawn = false;
        errorExit = false;
        errorWaterProps = false;
        errors = string.Empty;

        // Grab lists of error
        errorSpawn = MarkerPlayerSpawn.currentMarker == null;
        errorExit = MarkerPlayerExit.currentExit == null;

        // 1) Tiles
        List<TileData> tiles = new List<TileData>();
        try {
            for (int i = 0; i < MeshBuilder.inst._tiles.Count; i++) {
                Tile t = MeshBuilder.inst._tiles[i];
                if (t != null && t._Type != TileType.Bridge && t._Type != TileType.Steps) {
                    tiles.Add(new TileData(MeshBuilder.inst._tiles[i]));
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING TILES");
            Debug.Log(e.ToString());
            errorNeighbours = true;
        }

        // 2) Props
        List<PropData> props = new List<PropData>();
        try {
            for (int i = 0; i < PropManager.inst._props.Count; i++) {
                if (PropManager.inst._props[i] != null) {
                    props.Add(new PropData(PropManager.inst._props[i]));
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING PROPS");
            Debug.Log(e.ToString());
            errorProps = true;
        }

        // 3) Markers
        List<MarkerData> markers = new List<MarkerData>();
        try {
            for (int i = 0; i < MarkerManager.inst._markers.Count; i++) {
                if (MarkerManager.inst._markers[i] != null) {
                    MarkerData m = new MarkerData(MarkerManager.inst._markers[i]);
                    markers.Add(m);
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING MARKERS");
            Debug.Log(e.ToString());
            errorMarkers = true;
        }

        // 4) Enemy Markers
        List<EnemyMarkerData> emarkers = new List<EnemyMarkerData>();
        try {
            for (int i = 0; i < EnemyManager.inst.enemyMarkers.Count; i++) {
                if (EnemyManager.inst.enemyMarkers[i] != null) {
                    EnemyMarkerData m = new EnemyMarkerData(EnemyManager.inst.enemyMarkers[i]);
                    emarkers.Add(m);
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING ENEMIES");
            Debug.Log(e.ToString());
            errorEnemyMarkers = true;
        }

        // 5) NPCs
        List<NPCMarkerData> nmarkers = new List<NPCMarkerData>();
        try {
            for (int i = 0; i < NPCManager.inst.markers.Count; i++) {
                if (NPCManager.inst.markers[i]) {
                    NPCMarkerData m = new NPCMarkerData(NPCManager.inst.markers[i]);
                    nmarkers.Add(m);
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING NPCs");
            Debug.Log(e.ToString());
            errorNPC = true;
        }

        // 6) Logic Gates
        List<LogicGateData> gates = new List<LogicGateData>();
        try {
            foreach (LogicGate g in LogicGate.activeGates) {
                if (g != null && g.linkedProp != null && g.linkedProp.tile != null) {
                    LogicGateData gateData = new LogicGateData(g);
                    if (gateData != null) {
                        gates.Add(gateData);
                    }
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING LOGIC GATES");
            Debug.Log(e.ToString());
            errorLogic = true;
        }

        // Check for water tile errors in advance
        for (int i = 0; i < PropManager.inst._props.Count; i++) {
            if (!errorWaterProps && PropManager.inst._props[i] != null && !PropManager.inst._props[i].allowWater && PropManager.inst._props[i].tile.IsWater()) {
                errorWaterProps = true;
            }
        }

        // Bleat
        if (errorSpawn) {
            errors = "[ff4444]ERROR [ffffff]NO PLAYER SPAWN MARKER FOUND";
        }
        if (errorExit) {
            errors += "[ff4444]ERROR [ffffff]NO PLAYER EXIT MARKER FOUND";
        }
        if (errorNeighbours) {
            errors += "[ff4444]ERROR [ffffff]SOME TILES DIDN'T SERIALIZE PROPERLY";
        }
        if (errorProps) {
            errors += "\n[ff4444]ERROR [ffffff]SOME PROPS DIDN'T SERIALIZE PROPERLY";
        }
        if (errorMarkers) {
            errors += "\n[ff4444]ERROR [ffffff]SOME MARKERS DIDN'T SERIALIZE PROPERLY";
        }
        if (errorEnemyMarkers) {
            errors += "\n[ff4444]ERROR [ffffff]SOME ENEMIES DIDN'T SERIALIZE PROPERLY";
        }
        if (errorNPC) {
            errors += "\n[ff4444]ERROR [ffffff]SOME NPCS DIDN'T SERIALIZE PROPERLY";
        }
        if (errorLogic) {
            errors += "\n[ff4444]ERROR [ffffff]SOME LOGIC GATES DIDN'T SERIALIZE PROPERLY";
        }
        if (errorWaterProps) {
            errors += "\n[ff4444]ERROR [ffffff]SOME PROPS ARE ON WATER WHEN THEY ARE NO LONGER ALLOWED TO BE";
        }

        // hasErrors becomes true only when some message was built; the dialog appears only in the
        // editor.
        if (!string.IsNullOrEmpty(errors)) {
            errors += "\n\n[44ff44] THERE WERE POSSIBLE ISSUES WITH SOMETHING IN YOUR ADVENTURE DATA\n\n"
                + "YOU CANNOT PUBLISH WITH ERRORS\n\n";

            if (UIACKError.inst != null && GM.inst.state == GameState.Editor) {
                UIACKError.inst.ShowError(errors, 0);
            }
            currentAdventure.hasErrors = true;
        }
        return currentAdventure.hasErrors;
    }


    /// <summary>
    /// Serializes tiles, props, markers, enemies, NPCs and gates only to see whether any category
    /// throws, then shows the result. It leaves currentAdventure.data and hasErrors alone but
    /// renumbers tile ids like Save_Adventure, and it runs no spawn, exit or water checks.
    /// </summary>
    public void Verify_Adventure() {
        if (currentAdventure == null) {
            Debug.LogError("This should never happen now!");
            // Debug.Break pauses the Unity editor; the method itself carries on.
            Debug.Break();
        }

        errorNeighbours = false;
        errorProps = false;
        errorMarkers = false;
        errorEnemyMarkers = false;
        errorNPC = false;
        errorLogic = false;
        errors = string.Empty;

        uTools.Log("VERIFYING: " + currentAdventure.name + " ( " + currentAdventure.id + " )");
        uTools.Log("SORTING TILES");
        // Fix display
        for (int i = 0; i < MeshBuilder.inst._tiles.Count; i++) {
            MeshBuilder.inst._tiles[i]._ID = i;
        }

        // 1) Tiles
        List<TileData> tiles = new List<TileData>();
        try {
            uTools.Log("SERIALISING TILES");
            for (int i = 0; i < MeshBuilder.inst._tiles.Count; i++) {
                if (MeshBuilder.inst._tiles[i] != null && MeshBuilder.inst._tiles[i]._Type != TileType.Bridge && MeshBuilder.inst._tiles[i]._Type != TileType.Steps) {
                    tiles.Add(new TileData(MeshBuilder.inst._tiles[i]));
                }
            }


        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING TILES");
            Debug.Log(e.ToString());
            errorNeighbours = true;
        }

        // 2) Props
        List<PropData> props = new List<PropData>();
        try {
            uTools.Log("SERIALISING PROPS");
            for (int i = 0; i < PropManager.inst._props.Count; i++) {
                if (PropManager.inst._props[i] != null) {
                    props.Add(new PropData(PropManager.inst._props[i]));
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING PROPS");
            Debug.Log(e.ToString());
            errorProps = true;
        }

        // 3) Markers
        List<MarkerData> markers = new List<MarkerData>();
        try {
            uTools.Log("SERIALISING MARKERS");
            for (int i = 0; i < MarkerManager.inst._markers.Count; i++) {
                if (MarkerManager.inst._markers[i] != null) {
                    MarkerData m = new MarkerData(MarkerManager.inst._markers[i]);
                    markers.Add(m);
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING MARKERS");
            Debug.Log(e.ToString());
            errorMarkers = true;
        }

        // 4) Enemy Markers
        List<EnemyMarkerData> emarkers = new List<EnemyMarkerData>();
        try {
            uTools.Log("SERIALISING ENEMIES");
            for (int i = 0; i < EnemyManager.inst.enemyMarkers.Count; i++) {
                if (EnemyManager.inst.enemyMarkers[i] != null) {
                    EnemyMarkerData m = new EnemyMarkerData(EnemyManager.inst.enemyMarkers[i]);
                    emarkers.Add(m);
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING ENEMIES");
            Debug.Log(e.ToString());
            errorEnemyMarkers = true;
        }

        // 5) NPCs
        List<NPCMarkerData> nmarkers = new List<NPCMarkerData>();
        try {
            uTools.Log("SERIALISING NPCs");
            for (int i = 0; i < NPCManager.inst.markers.Count; i++) {
                if (NPCManager.inst.markers[i]) {
                    NPCMarkerData m = new NPCMarkerData(NPCManager.inst.markers[i]);
                    nmarkers.Add(m);
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING NPCs");
            Debug.Log(e.ToString());
            errorNPC = true;
        }

        // 6) Logic Gates
        List<LogicGateData> gates = new List<LogicGateData>();
        try {
            uTools.Log("SERIALISING LOGIC GATES");
            foreach (LogicGate g in LogicGate.activeGates) {
                if (g != null && g.linkedProp != null && g.linkedProp.tile != null) {
                    LogicGateData gateData = new LogicGateData(g);
                    if (gateData != null) {
                        gates.Add(gateData);
                    }
                }
            }
        } catch (Exception e) {
            Debug.LogError("ERROR: SERIALISING LOGIC GATES");
            Debug.Log(e.ToString());
            errorLogic = true;
        }

        // Bleat
        if (errorNeighbours) {
            errors = "[ff4444]ERROR [ffffff]SOME TILES DIDN'T SERIALIZE PROPERLY";
        }
        if (errorProps) {
            errors += "\n[ff4444]ERROR [ffffff]SOME PROPS DIDN'T SERIALIZE PROPERLY";
        }
        if (errorMarkers) {
            errors += "\n[ff4444]ERROR [ffffff]SOME MARKERS DIDN'T SERIALIZE PROPERLY";
        }
        if (errorEnemyMarkers) {
            errors += "\n[ff4444]ERROR [ffffff]SOME ENEMIES DIDN'T SERIALIZE PROPERLY";
        }
        if (errorNPC) {
            errors += "\n[ff4444]ERROR [ffffff]SOME NPCS DIDN'T SERIALIZE PROPERLY";
        }
        if (errorLogic) {
            errors += "\n[ff4444]ERROR [ffffff]SOME LOGIC GATES DIDN'T SERIALIZE PROPERLY";
        }

        if (!string.IsNullOrEmpty(errors)) {
            errors += "\n\n[44ff44] THERE WERE ISSUES SAVING YOUR ADVENTURE DATA\nPLEASE SEND NORTHWIND GAMES YOUR OUTPUT_LOG.TXT FILE!";

            if (UIACKError.inst != null && GM.inst.state == GameState.Editor) {
                UIACKError.inst.ShowError(errors, 0);
            }
        } else {
            uTools.Log("VERIFIED: NO ERRORS!");
        }
    }

    /// <summary>
    /// Looks up by id in the local or map list; any other type returns false.
    /// </summary>
    public bool AdventureExists(Adventure a, AdventureType type = AdventureType.Local) {
        if (type == AdventureType.Local) {
            Adventure aa = adventuresLocal.Find(prop => prop.id == a.id);
            return aa != null;
        } else if (type == AdventureType.Map) {
            Adventure aa = adventuresMap.Find(prop => prop.id == a.id);
            return aa != null;
        }
        return false;
    }

    // SETUP for LOADING Data

    public void Load_LairAdventure() {
        // Uses the dragon's arena level to pick which lair data to read.
        Load_LairAdventure(UserManager.master.dragon.GetDragonArenaLevel());
    }

    /// <summary>
    /// Reads the lair's metadata from the dragonlair text resource and its level data from a
    /// compressed resource named with the level in two digits, e.g. level 3 reads
    /// DragonLairDataNew03. Text without themeid, including an absent resource, is logged as
    /// corrupt and leaves lair as it was.
    /// </summary>
    public void Load_LairAdventure(int level) {
        string text = string.Empty;
        TextAsset ta;
        ta = (TextAsset)Resources.Load("AdventureData/dragonlair", typeof(TextAsset));
        if (ta != null) {
            text = ta.text;
        } else {
            Debug.LogError("No resource data LAIR");
        }

        if (text.Contains("themeid")) {
            lair = (Adventure)new JsonReader(text, readerSettings).Deserialize(typeof(Adventure));
            if (lair != null) {
                uTools.Log("Lair META LOADED", Color.cyan);

                if (lair != null) {
                    string targ = string.Format("AdventureData/DragonLairDataNew{0:00}", level);
                    uTools.Log("Loading LAIR DATA: " + targ, Color.cyan);
                    lair.data = LoadAdventureDataBytesFromResources(targ);
                    if (lair.data != null) {
                        Debug.LogWarning("Dragon level loaded!");
                    } else {
                        Debug.LogError("Error loading Dragon level data!");
                        // A lair without level data is dropped, so LoadLair then does nothing.
                        lair = null;
                    }
                }
            }
        } else {
            Debug.LogError("Lair data corrupt");
        }
    }

    /// <summary>
    /// Refreshes the home state first, so -1 picks the level just set. Metadata comes from MainMenu
    /// and data from MainMenuData, both with the level in two digits, e.g. level 2 reads MainMenu02
    /// and MainMenuData02; unlike the lair, the data resource is plain JSON text.
    /// </summary>
    public void Load_HomeAdventure(int level = -1) {
        SetHomeState();

        if (level == -1) {
            level = UserManager.master.s.currentHomeLevel;
        }

        string text = string.Empty;
        TextAsset ta;
        string targ = string.Format("AdventureData/MainMenu{0:00}",level);
        ta = (TextAsset)Resources.Load(targ, typeof(TextAsset));
        if (ta != null) {
            text = ta.text;
        } else {
            Debug.LogError("No resource data home");
        }

        if (text.Contains("themeid")) {
            home = (Adventure)new JsonReader(text, readerSettings).Deserialize(typeof(Adventure));

            if (home != null) {
                home.data = LoadAdventureDataFromResources(string.Format("AdventureData/MainMenuData{0:00}", level));
            } else {
                Debug.LogError("HOME adventure data busted!");
            }
        } else {
            Debug.LogError("Home data corrupt or missing = " + targ);
        }
    }

    /// <summary>
    /// Same as Load_HomeAdventure but for an explicit level, and without updating the home state or
    /// the player's settings.
    /// </summary>
    public void Load_HomeAdventure_Network(int level) {
        string text = string.Empty;
        TextAsset ta;
        string targ = string.Format("AdventureData/MainMenu{0:00}", level);
        ta = (TextAsset)Resources.Load(targ, typeof(TextAsset));
        if (ta != null) {
            text = ta.text;
        } else {
            Debug.LogError("No resource data home");
        }

        if (text.Contains("themeid")) {
            home = (Adventure)new JsonReader(text, readerSettings).Deserialize(typeof(Adventure));

            if (home != null) {
                home.data = LoadAdventureDataFromResources(string.Format("AdventureData/MainMenuData{0:00}", level));
            } else {
                Debug.LogError("HOME adventure data busted!");
            }
        } else {
            Debug.LogError("Home data corrupt or missing = " + targ);
        }
    }

    /// <summary>
    /// Loads the new-adventure template and fixes its id to "default"; its JSON is read without
    /// readerSettings. A missing resource leaves empty unchanged.
    /// </summary>
    public void Load_EmptyAdventure() {
        TextAsset ta;
        ta = (TextAsset)Resources.Load("AdventureData/DefaultLevel", typeof(TextAsset));
        if (ta == null) {
            Debug.LogError("No resource data EMPTY");
            return;
        }
        string text = ta.text;

        if (text.Contains("themeid")) {
            empty = (Adventure)new JsonReader(text).Deserialize(typeof(Adventure));
            if (empty != null) {
                empty.id = "default";
                empty.data = LoadAdventureDataFromResources("AdventureData/DefaultLevelData");
                if (empty.data == null) {
                    Debug.LogError("Error loading Default Empty level data!");
                }
            }
        } else {
            Debug.LogError("Empty data corrupt or missing");
        }
    }

    // First Time HOME level load and save
    public void LoadSpecial(int id) {
        // Reloads home for the given level and opens it through LoadAdventure, so it is built by
        // LoadAdventureNow rather than LoadHomeNow.
        Load_HomeAdventure(id);
        LoadAdventure(home);
    }
    /// <summary>
    /// specialSave refreshes currentAdventure.data from the scene without bumping versions or
    /// writing the user's files; the resource name then carries the level in two digits, e.g. level
    /// 1 gives MainMenuData01.
    /// </summary>
    public void SaveSpecial(int level) {
        Save_Adventure(true);

        SaveAdventureDataFromResources(string.Format("MainMenuData{0:00}",level));
    }

    public void SaveSpecialEmpty() {
        Save_Adventure(true);
        SaveAdventureDataFromResources("DefaultLevelData");
    }


    /// <summary>
    /// Loads the lair for the given level and opens it through LoadAdventure.
    /// </summary>
    public void LoadSpecial_Dragon(int id) {
        Debug.LogError("**** Special Dragon Load "+id);
        Load_LairAdventure(id);
        LoadAdventure(lair);
    }
    /// <summary>
    /// The name carries the level in two digits, e.g. level 7 gives DragonLairDataNew07.
    /// </summary>
    public void SaveSpecial_Dragon(int level) {
        Debug.LogError("**** Special Dragon Save " + level);
        Save_Adventure(true);
        SaveAdventureDataBytesFromResources(string.Format("DragonLairDataNew{0:00}",level));
    }

    /// <summary>
    /// Reads the lair for the dragon's arena level only when none is held.
    /// </summary>
    public void LoadSpecialDragon() {
        if (lair==null) {
            Load_LairAdventure();
        }
        LoadAdventure(lair);
    }
    public void SaveSpecialDragon() {
        Save_Adventure(true);
        SaveAdventureDataBytesFromResources("DragonLairData");
    }

    // Saving and Loading User local data to one file

    public void Load_InternalAdventures() {
        // Clears internalLoaded so asyncLoadingData waits, then reads the IA entry;
        // Load_InternalAdventures_Complete sets the flag again.
        internalLoaded = false;
        FileIO.LoadBytesFromCloud_Validate_User(UserManager.master, "IA", "description", Load_InternalAdventures_Complete);
    }

    /// <summary>
    /// Fills adventuresLocal from the stored IA JSON. With no stored data it falls back to the
    /// DEMO_IA resource and, when that parses to entries, writes it straight back under IA so later
    /// starts read the player's own store. The list is sorted by name and each entry's demo flag
    /// comes from comparing its creatorid with a fixed id. An empty parse leaves the current list
    /// unchanged, and internalLoaded is set in every case.
    /// </summary>
    public void Load_InternalAdventures_Complete(string data) {
        bool isDemo = false;
        if (string.IsNullOrEmpty(data)) {
            // If we don't have one then loading has failed and we should check for old data first
            TextAsset ta;
            ta = (TextAsset)Resources.Load("AdventureData/DEMO_IA", typeof(TextAsset));
            if (ta != null) {
                                data = ta.text;
                isDemo = true;
                uTools.Log("LOADING DEMO DATA", Color.magenta);
            } else {
                uTools.Log("NO DEMO DATA", Color.magenta);
            }
        }

        if (!string.IsNullOrEmpty(data)) {
            uTools.Log("Found persistent data local", Color.magenta);

            IList<Adventure> aArray = (IList<Adventure>)new JsonReader(data, readerSettings).Deserialize(typeof(IList<Adventure>));
            if (aArray.Count > 0) {
                adventuresLocal = new List<Adventure>(aArray);
                adventuresLocal.Sort(SortName);
                aArray = null;
                // Internal tells us which are community ones
                for (int i = 0; i < adventuresLocal.Count; i++) {
                    adventuresLocal[i].demo = adventuresLocal[i].creatorid == "SOLLERIO";
                }

                if (isDemo) {
                    Save_InternalAdventures(AdventureType.Local);
                }

            } else {
                uTools.Log("0 LOCAL adventure data", Color.magenta);
            }
        }
        internalLoaded = true;
    }
    public void Load_DeletedAdventures() {
        // Clears deletedLoaded and reads the DA entry.
        deletedLoaded = false;
        FileIO.LoadBytesFromCloud_Validate_User(UserManager.master, "DA", "description", Load_DeletedAdventures_Complete_String);
    }
    /// <summary>
    /// Replaces adventuresDeleted only when the JSON holds entries, and with GM.resetReportid every
    /// entry's report state goes back to -1; deletedLoaded is set in every case.
    /// </summary>
    public void Load_DeletedAdventures_Complete_String(string data) {
        if (!string.IsNullOrEmpty(data)) {
            IList<Adventure> aArray = (IList<Adventure>)new JsonReader(data, readerSettings).Deserialize(typeof(IList<Adventure>));
            if (aArray.Count > 0) {
                uTools.Log("Deleted Adventures Found: " + aArray.Count, Color.magenta);
                adventuresDeleted = new List<Adventure>(aArray);
                if (GM.resetReportid) {
                    for (int i = 0; i < adventuresDeleted.Count; i++) {
                        adventuresDeleted[i].reported = -1;
                    }
                }
                aArray = null;
            } else {
                uTools.Log("0 DELETED adventure data", Color.magenta);
            }
        } else {
            uTools.Log("Missing players DELETED adventure data", Color.magenta);
        }
        deletedLoaded = true;
    }

    public void Load_MapAdventures() {
        mapLoaded = false;
        FileIO.LoadBytesFromCloud_Validate_User(UserManager.master, "MA", "description", Load_MapAdventures_Complete);
    }
    /// <summary>
    /// Same pattern as the deleted catalogue, plus one rule: holding more than two map adventures
    /// counts as having finished both tutorials, which makes SetHomeState choose home level 2 from
    /// then on.
    /// </summary>
    public void Load_MapAdventures_Complete(string data) {
        if (!string.IsNullOrEmpty(data)) {
            IList<Adventure> aArray = (IList<Adventure>)new JsonReader(data, readerSettings).Deserialize(typeof(IList<Adventure>));
            if (aArray.Count > 0) {
                uTools.Log("Map Adventures Found: " + aArray.Count, Color.magenta);
                adventuresMap = new List<Adventure>(aArray);
                if (GM.resetReportid) {
                    for (int i = 0; i < adventuresMap.Count; i++) {
                        adventuresMap[i].reported = -1;
                    }
                }

                // Coded to change story level when downloading more than 2 adventures
                if (adventuresMap.Count > 2 && UserManager.master.s.playedTutorials < 2) {
                    UserManager.master.s.playedTutorials = 2;
                    UserManager.master.SaveSettings();
                }

                aArray = null;

            } else {
                uTools.Log("0 MAP adventure data", Color.magenta);
            }
        } else {
            uTools.Log("Missing players MAP adventure data", Color.magenta);
        }
        mapLoaded = true;
    }

    /// <summary>
    /// Clears shippingLoaded and reads the SA entry.
    /// </summary>
    public void Load_ShippingAdventures() {
        shippingLoaded = false;
        FileIO.LoadBytesFromCloud_Validate_User(UserManager.master, "SA", "description", Load_ShippingAdventures_Complete);
    }
    /// <summary>
    /// Same pattern as the map catalogue; foundShippingAdventures is raised when at least one entry
    /// parses.
    /// </summary>
    public void Load_ShippingAdventures_Complete(string data) {
        if (!string.IsNullOrEmpty(data)) {
            IList<Adventure> aArray = (IList<Adventure>)new JsonReader(data, readerSettings).Deserialize(typeof(IList<Adventure>));
            if (aArray.Count > 0) {
                uTools.Log("SHIPPING Adventures Found: " + aArray.Count, Color.magenta);
                foundShippingAdventures = true;
                adventuresShipping = new List<Adventure>(aArray);
                if (GM.resetReportid) {
                    for (int i = 0; i < adventuresShipping.Count; i++) {
                        adventuresShipping[i].reported = -1;
                    }
                }

                aArray = null;

            } else {
                uTools.Log("NO SHIPPING adventure data", Color.magenta);
            }
        } else {
            uTools.Log("Missing SHIPPING adventure data", Color.magenta);
        }
        shippingLoaded = true;
    }

    /// <summary>
    /// Reads the CA entry; Load_CampaignAdventures_Complete sets campaignLoaded when it returns.
    /// </summary>
    public void Load_CampaignAdventures() {
        shippingLoaded = false;
        FileIO.LoadBytesFromCloud_Validate_User(UserManager.master, "CA", "description", Load_CampaignAdventures_Complete);
    }

    /// <summary>
    /// Loads the campaign list sorted by name, keeps one entry per id, appends qualifying local
    /// adventures, resaves when anything changed and finally resets report states when
    /// GM.resetReportid is set.
    /// </summary>
    public void Load_CampaignAdventures_Complete(string data) {
        if (!string.IsNullOrEmpty(data)) {
            IList<Adventure> aArray = (IList<Adventure>)new JsonReader(data, readerSettings).Deserialize(typeof(IList<Adventure>));
            if (aArray.Count > 0) {
                uTools.Log("CAMPAIGN Adventures Found: " + aArray.Count, Color.magenta);
                adventuresCampaign = new List<Adventure>(aArray);
                adventuresCampaign.Sort(SortName);
                // Dedupe campaign stuff and lose old versions
                List<Adventure> aH = new List<Adventure>();
                Adventure dup = null;
                // Sorting by name puts duplicates next to each other. A later entry with the same
                // id and an equal or higher version replaces the earlier one, a lower one is dropped.
                // For example, A v1 and A v2 keep only v2 in either order.
                for (int j = 0; j < adventuresCampaign.Count; j++) {
                    dup = aH.Find(prop => prop.id == adventuresCampaign[j].id);
                    if (dup != null) {
                        if (dup.version > adventuresCampaign[j].version) {
                            continue;
                        }
                        aH.RemoveAll(prop => prop.id == adventuresCampaign[j].id);
                    }
                    aH.Add(adventuresCampaign[j]);
                }
                uTools.Log("CAMPAIGN Adventures DeDuped Found: " + aH.Count, Color.magenta);
                adventuresCampaign = new List<Adventure>(aH);

                bool hasLocalCampaignAdverturesToAdd = false;

                // Check for unPublished on our local copy
                for (int i = 0; i < adventuresLocal.Count; i++) {
                    if (!string.IsNullOrEmpty(adventuresLocal[i].campaignID)) {
                        if (adventuresLocal[i].state == 1) {
                            dup = adventuresCampaign.Find(prop => (prop.id == adventuresLocal[i].id));
                            if (dup == null) {
                                // GOT IT!
                                adventuresCampaign.Add(adventuresLocal[i]);
                                hasLocalCampaignAdverturesToAdd = true;
                            }
                        }
                    }
                }
                // Resave saved data to fix missing values and remove old versions
                if (aH.Count < aArray.Count || hasLocalCampaignAdverturesToAdd) {
                    uTools.Log("Re-Saving CAMPAIGN Adventures after DeDupe or Missing!", Color.magenta);
                    Save_InternalAdventures(AdventureType.Campaign);
                }
                // Report states are reset after the resave, so the written file keeps the stored
                // values.
                if (GM.resetReportid) {
                    for (int i = 0; i < adventuresCampaign.Count; i++) {
                        adventuresCampaign[i].reported = -1;
                    }
                }

                aArray = null;

            } else {
                uTools.Log("NO SHIPPING adventure data", Color.magenta);
            }
        } else {
            uTools.Log("Missing SHIPPING adventure data", Color.magenta);
        }
        campaignLoaded = true;
    }
    /// <summary>
    /// Writes the chosen catalogue as compressed JSON under its two-letter key through
    /// FileIO.SaveBytesDualLoaction_User; a null list or a type without a key writes nothing.
    /// </summary>
    public void Save_InternalAdventures(AdventureType type = AdventureType.Local) {
        StringBuilder json = new StringBuilder();
        if (type == AdventureType.Local) {
            if (adventuresLocal != null) {
                new JsonWriter(json).Write(adventuresLocal);
                byte[] data = ZipHelper.CompressString(json.ToString());
                FileIO.SaveBytesDualLoaction_User(UserManager.master,"IA",data);
                uTools.Log("Saved Adventure Data - " + adventuresLocal.Count + " LOCAL adventures in database", Color.magenta);
            }
        } else if (type == AdventureType.Map) {
            if (adventuresMap != null) {
                new JsonWriter(json).Write(adventuresMap);
                byte[] data = ZipHelper.CompressString(json.ToString());
                FileIO.SaveBytesDualLoaction_User(UserManager.master,"MA", data);
                uTools.Log("Saved Adventure Data - " + adventuresMap.Count + " MAP adventures in database", Color.magenta);
            }
        } else if (type == AdventureType.Shipping) {
            if (adventuresShipping != null) {
                new JsonWriter(json).Write(adventuresShipping);
                byte[] data = ZipHelper.CompressString(json.ToString());
                FileIO.SaveBytesDualLoaction_User(UserManager.master,"SA", data);
                uTools.Log("Saved Adventure Data - " + adventuresShipping.Count + " SHIPPING adventures in database", Color.magenta);
            }
        } else if (type == AdventureType.Deleted) {
            if (adventuresDeleted != null) {
                new JsonWriter(json).Write(adventuresDeleted);
                byte[] data = ZipHelper.CompressString(json.ToString());
                FileIO.SaveBytesDualLoaction_User(UserManager.master,"DA", data);
                uTools.Log("Saved Adventure Data - " + adventuresDeleted.Count + " DELETED adventures in database", Color.magenta);
            }
        } else if (type == AdventureType.Campaign) {
            if (adventuresCampaign != null) {
                new JsonWriter(json).Write(adventuresCampaign);
                byte[] data = ZipHelper.CompressString(json.ToString());
                FileIO.SaveBytesDualLoaction_User(UserManager.master,"CA", data);
                uTools.Log("Saved Adventure Data - " + adventuresCampaign.Count + " CAMPAIGN adventures in database", Color.magenta);
            }
        }
    }
    /// <summary>
    /// Completion for stored level data: parses it only when the decompressed text contains
    /// tiledata, otherwise the adventure's data is left as it was. The flag is cleared on every
    /// path, since LoadHomeNow and LoadAdventureNow spin until it is.
    /// </summary>
    public void LoadAdventureData_Complete(Adventure a, byte[] rawData) {
        if (rawData != null) {
            string value = ZipHelper.UncompressString(rawData);
            if (value.Contains("tiledata")) {
                a.data = (AdventureData)new JsonReader(value, readerSettings).Deserialize(typeof(AdventureData));
            }
        }
        loadingAdventureData = false;
    }


    // Save and Load Adventure Data
    public byte[] LoadAdventureDataBytesOnly(string aid) {
        // Returns the still-compressed level bytes for the id from persistent storage, e.g. id abc
        // reads abc.bytes.
        string fileName = string.Format("{0}.bytes",aid);
        return FileIO.LoadBytesFromPersistent(fileName);
    }

    /// <summary>
    /// Reads a plain JSON level resource; null when it is missing or lacks tiledata.
    /// </summary>
    AdventureData LoadAdventureDataFromResources(string levelname) {
        TextAsset ta;
        ta = (TextAsset)Resources.Load(levelname, typeof(TextAsset));
        if (ta != null && ta.text.Contains("tiledata")) {
            return (AdventureData)new JsonReader(ta.text, readerSettings).Deserialize(typeof(AdventureData));
        }

        return null;
    }

    /// <summary>
    /// Same for a resource stored compressed, which is decompressed before the tiledata check.
    /// </summary>
    AdventureData LoadAdventureDataBytesFromResources(string levelname) {
        TextAsset ta;
        ta = (TextAsset)Resources.Load(levelname, typeof(TextAsset));
        if (ta != null) {
            string text = ZipHelper.UncompressString(ta.bytes);
            if (text.Contains("tiledata")) {
                return (AdventureData)new JsonReader(text, readerSettings).Deserialize(typeof(AdventureData));
            }
        }

        return null;
    }


    /// <summary>
    /// Writes the current adventure's level data as compressed JSON to {id}.bytes, first stamping
    /// the id into the data so the file names its adventure; nothing happens without data.
    /// </summary>
    void SaveAdventureData() {
        if (currentAdventure != null && currentAdventure.data != null) {
            string fileName = string.Format("{0}.bytes", currentAdventure.id);

            currentAdventure.data.id = currentAdventure.id;

            StringBuilder json = new StringBuilder();
            new JsonWriter(json).Write(currentAdventure.data);

            byte[] data = ZipHelper.CompressString(json.ToString());
            FileIO.SaveAdventureDataDualLoaction_User(UserManager.master,fileName, data);
            uTools.Log("SAVED: " + currentAdventure.data.id + " " + currentAdventure.name, Color.cyan);
        }
    }

    void SaveAdventureDataFromResources(string fname) {
    }

    void SaveAdventureDataBytesFromResources(string fname) {
    }

    // Sorting stuff

    public int SortOrderDifficulty(Adventure x, Adventure y) {
        return x.actualDiff.CompareTo(y.actualDiff);
    }
    public int SortOrder(Adventure x, Adventure y) {
        return x.displayOrder.CompareTo(y.displayOrder);
    }
    /// <summary>
    /// Entries with demo false come before demo true, since false compares lower; ties are ordered
    /// by displayOrder ascending.
    /// </summary>
    public int SortOrderInternal(Adventure x, Adventure y) {
        //first sort on demo, then sort by displayorder
        int v = x.demo.CompareTo(y.demo);
        if (v == 0) {
            v = x.displayOrder.CompareTo(y.displayOrder);
        }
        return v;
    }
    /// <summary>
    /// Culture-aware comparison of names, used for the local and campaign lists; the campaign
    /// dedupe runs on the list sorted this way.
    /// </summary>
    public int SortName(Adventure x, Adventure y) {
        return x.name.CompareTo(y.name);
    }
    public int SortNameInternal(Adventure x, Adventure y) {
        return x.demo.CompareTo(y.demo);
    }

    /// <summary>
    /// Restores list order to tile ids after loading, so list positions match stored tile
    /// references.
    /// </summary>
    public int SortTileID(Tile x, Tile y) {
        return x._ID.CompareTo(y._ID);
    }


    /// <summary>
    /// Compressed JSON of the whole Adventure object, while CompressAdventureData covers only its
    /// data; the two Serialize methods return the same JSON uncompressed.
    /// </summary>
    public byte[] CompressAdventure(Adventure adventure) {
        StringBuilder json = new StringBuilder();
        new JsonWriter(json).Write(adventure);
        return ZipHelper.CompressString(json.ToString());
    }
    public byte[] CompressAdventureData(Adventure adventure) {
        StringBuilder json = new StringBuilder();
        new JsonWriter(json).Write(adventure.data);
        return ZipHelper.CompressString(json.ToString());
    }
    public string SerializeAdventureData(Adventure adventure) {
        StringBuilder json = new StringBuilder();
        new JsonWriter(json).Write(adventure.data);
        return json.ToString();
    }
    public string SerializeAdventure(Adventure adventure) {
        StringBuilder json = new StringBuilder();
        new JsonWriter(json).Write(adventure);
        return json.ToString();
    }

    public void Publish() {
        // Refuses when nothing real is loaded, including the empty template; adventures with a
        // campaign id go to the campaign upload, others to the standalone one.
        if (currentAdventure == null || currentAdventure.data == null || currentAdventure == empty) {
            uTools.Log("No adventure data to publish!", Color.red);
            GM.inst.ShowMessage("NO ADVENTURE TO PUBLISH", 0, 2);
            return;
        }
        if (String.IsNullOrEmpty(currentAdventure.campaignID)) {
            PublishOnline();
        } else {
            PublishOnline_Campaign_Adventure();
        }
    }

    /// <summary>
    /// Bumps version and saves locally with noErrors before building the form, so the uploaded data
    /// and the local copy share the new version. Sends metadata, the compressed level data and,
    /// when LevelTools returns any, the level map bytes.
    /// </summary>
    void PublishOnline() {
        uTools.Log("PUBLISHING: SERIALISING " + currentAdventure.name,Color.magenta);
        GM.inst.ShowMessage(string.Format("PUBLISHING {0}", currentAdventure.name), 0);

        currentAdventure.version++;
        Save_Adventure(false, AdventureType.Local, true);


        WWWForm form = new WWWForm();
        form.AddField("id", currentAdventure.id);
        form.AddField("name", currentAdventure.name);
        form.AddField("description", currentAdventure.description);
        form.AddField("creator", UserManager.master.s.playername);
        form.AddField("creatorid", currentAdventure.creatorid);
        form.AddField("version", currentAdventure.version.ToString());
        form.AddField("gv", string.Format("{0:0.0}", GM.version));
        form.AddField("platform", UserManager.master.s.platformID);

        form.AddField("themeid", currentAdventure.themeid);
        form.AddField("musicid", currentAdventure.musicid);
        form.AddField("timeOfDay", currentAdventure.timeOfDayCached.ToString());
        form.AddField("timeCycles", currentAdventure.timeCycles.ToString());
        form.AddField("timeCyclesFloat", currentAdventure.timeCyclesFloatCached.ToString());
        form.AddField("envEffect", currentAdventure.envEffect.ToString());
        form.AddField("envEffectAmount", currentAdventure.envEffectAmount.ToString());
        form.AddField("mod1", currentAdventure.mod1);
        form.AddField("mod2", currentAdventure.mod2);
        form.AddField("mod3", currentAdventure.mod3);
        // The standalone upload sends actualDiff as diff, while the campaign upload sends diff.
        form.AddField("diff", currentAdventure.actualDiff);

        form.AddBinaryData("datazipped", CompressAdventureData(currentAdventure));


        byte[] bytes = LevelTools.WriteLevelMap(true);
        if (bytes != null) {
            form.AddBinaryData("map", bytes);
        }
        CoroutineHandler.DataConnection(form, "https://adventure-server.example/api/adventure_publish8.php", PublishOnline_Complete);
        uTools.Log("PUBLISHING: UPLOADING " + currentAdventure.name,Color.magenta);
    }

    /// <summary>
    /// On success marks the adventure published, setting state 1 unless it is already 1 or 5, saves
    /// the local catalogue, then refreshes whichever list holds it. A map copy is updated and any
    /// shipping copy removed; otherwise the shipping copy is updated or the adventure added to
    /// shipping. The result message shows either way.
    /// </summary>
    void PublishOnline_Complete(string message, bool success) {
        uTools.Log("PUBLISHING: RESULT: " + (success ? "SUCCESS" : "FAILED"),Color.magenta);
        uTools.Log("PUBLISHING: RESPONSE: " + message,Color.magenta);

        if (success) {
            if (currentAdventure.state != 1 && currentAdventure.state != 5) {
                currentAdventure.state = 1;
            }
            currentAdventure.playableFromChange = true;
            Save_InternalAdventures(AdventureType.Local);

            // update our map adventures if we already have it there
            Adventure a = adventuresMap.Find(prop => prop.id == currentAdventure.id);
            if (a != null) {
                currentAdventure.isNew = true;
                currentAdventure.playableFromChange = true;


                a.UpdateFrom(currentAdventure);
                Save_InternalAdventures(AdventureType.Map);
                // Remove from shipping if it was then updated
                
                if (adventuresShipping.Find(prop => prop.id == currentAdventure.id) != null) {
                    adventuresShipping.RemoveAll(prop => prop.id == currentAdventure.id);

                    Save_InternalAdventures(AdventureType.Shipping);
                }
            } else {
                a = adventuresShipping.Find(prop => prop.id == currentAdventure.id);
                if (a != null) {
                    a.UpdateFrom(currentAdventure);
                } else {
                    // The object added is currentAdventure itself, so later changes to it also
                    // show in the shipping entry.
                    adventuresShipping.Add(currentAdventure);
                }
                Save_InternalAdventures(AdventureType.Shipping);
            }

        }

        GM.inst.ShowMessage(string.Format("PUBLISHING {0} :: {1}", currentAdventure.name, success ? "SUCCESS" : "FAILED"), 0, 3);
    }

    /// <summary>
    /// Same flow as PublishOnline with the campaign id added and its own endpoint; the form leaves
    /// out mod1 to mod3.
    /// </summary>
    void PublishOnline_Campaign_Adventure() {

        uTools.Log("PUBLISHING: SERIALISING " + currentAdventure.name,Color.magenta);
        GM.inst.ShowMessage(string.Format("PUBLISHING {0}", currentAdventure.name), 0);

        currentAdventure.version++;
        Save_Adventure(false, AdventureType.Local, true);


        WWWForm form = new WWWForm();
        form.AddField("id", currentAdventure.id);
        form.AddField("campaignid", currentAdventure.campaignID);
        form.AddField("name", currentAdventure.name);
        form.AddField("description", currentAdventure.description);
        form.AddField("creator", UserManager.master.s.playername);
        form.AddField("creatorid", currentAdventure.creatorid);
        form.AddField("version", currentAdventure.version.ToString());
        form.AddField("gv", string.Format("{0:0.0}", GM.version));
        form.AddField("platform", UserManager.master.s.platformID);

        form.AddField("themeid", currentAdventure.themeid);
        form.AddField("musicid", currentAdventure.musicid);
        form.AddField("timeOfDay", currentAdventure.timeOfDayCached.ToString());
        form.AddField("timeCycles", currentAdventure.timeCycles.ToString());
        form.AddField("timeCyclesFloat", currentAdventure.timeCyclesFloatCached.ToString());
        form.AddField("envEffect", currentAdventure.envEffect.ToString());
        form.AddField("envEffectAmount", currentAdventure.envEffectAmount.ToString());
        form.AddField("diff", currentAdventure.diff);
        uTools.Log("PUBLISHING: CAMPAIGNID " + currentAdventure.campaignID, Color.magenta);
        form.AddBinaryData("datazipped", CompressAdventureData(currentAdventure));

        byte[] bytes = LevelTools.WriteLevelMap(true);
        if (bytes != null) {
            form.AddBinaryData("map", bytes);
        }

        CoroutineHandler.DataConnection(form, "https://adventure-server.example/api/campaign_adventure_publish1.php", PublishOnline_CampaignAdventure_Complete);

        uTools.Log("PUBLISHING: UPLOADING " + currentAdventure.name,Color.magenta);

    }

    void PublishOnline_CampaignAdventure_Complete(string message, bool success) {
        uTools.Log("PUBLISHING: RESULT: " + (success ? "SUCCESS" : "FAILED"),Color.magenta);
        uTools.Log("PUBLISHING: RESPONSE: " + message,Color.magenta);

        // Only a successful upload marks the adventure published and updates or adds the entry in
        // the campaign list.
        if (success) {
            // Unlike the standalone path, state becomes 1 whatever value it held.
            currentAdventure.state = 1;
            currentAdventure.playableFromChange = true;
            Save_InternalAdventures(AdventureType.Local);

            // Also add it to our other campaign array though!
            Adventure a = adventuresCampaign.Find(prop => prop.id == currentAdventure.id);
            if (a != null) {
                a.UpdateFrom(currentAdventure);
                // Resave all adventures
                Save_InternalAdventures(AdventureType.Campaign);
            } else {
                adventuresCampaign.Add(currentAdventure);
                // Resave all adventures
                Save_InternalAdventures(AdventureType.Campaign);
            }
        }
        GM.inst.ShowMessage(string.Format("PUBLISHING {0} :: {1}", currentAdventure.name, success ? "SUCCESS" : "FAILED"), 0, 3);

    }

    /// <summary>
    /// Removes every local entry with the id and saves the local catalogue; the adventure is not
    /// moved to adventuresDeleted, and other types only log.
    /// </summary>
    public void DeleteAdventure(string adventureID, AdventureType adventureType) {
        if (adventureType == AdventureType.Local) {
            adventuresLocal.RemoveAll(prop => prop.id == adventureID);
            Save_InternalAdventures(AdventureType.Local);
        } else {
            Debug.LogError("Can't delete adventure of type: " + adventureType);
        }
    }
}
