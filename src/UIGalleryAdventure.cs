/*
 * Runs the adventure and campaign gallery panel: it opens and closes the panel, lists adventure
 * stubs for the chosen search type, and places a picked one on a map marker. Each search type is a
 * string key into cachedStubs. Local types are filled from AdventureManager's shipping and deleted
 * lists, world-map types by SearchMapAdventures over adventuresMap, and online types by a form
 * posted through CoroutineHandler whose callback deserializes the JSON reply. LoadCachedStub turns
 * a cached list into pooled item views in a three-column grid and wires controller navigation
 * between them. grabbingAdventures is set while a search runs, and the OnClicked handlers and page
 * buttons return early until LoadCachedStub or an online callback clears it.
 */
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using System;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

public class UIGalleryAdventure : MonoBehaviour
{
    /// <summary>
    /// Pool of item views reused across searches. LoadCachedStub activates one per result and
    /// clones stubs[0] under grid when more are needed, so the pool only grows. Toggle indexes the
    /// first three entries as the top grid row, so the pool must hold at least three.
    /// </summary>
    public List<UIGalleryAdventureItem> stubs = new List<UIGalleryAdventureItem>();
    public UIToggle[] filterToggles;
    /// <summary>
    /// Awake stores this instance here, and the class itself reads mainResultInfo through it; if
    /// several instances wake, the last one is kept.
    /// </summary>
    public static UIGalleryAdventure inst;
    public GameObject root;
    public UIContainer container;
    public GameObject filtersOnline;
    public GameObject filtersLocal;
    /// <summary>
    /// Key into cachedStubs for the list being shown, such as "LOCAL", "NEW" or "SEARCH".
    /// GrabOnlineAdventure reads it to decide between downloading a chosen item and moving a local
    /// one.
    /// </summary>
    public string currentSearchType = string.Empty;
    /// <summary>
    /// Search mode used by SEARCH: "S_NAME", "S_TAG" or "S_CREATOR". It is sent as searchname
    /// online and picks which field SearchMapAdventures matches on the world map.
    /// </summary>
    public string currentSearchName = string.Empty;
    /// <summary>
    /// Set by LoadCachedStub to the size of the cached list, null entries included.
    /// </summary>
    public int currentStubCount;
    /// <summary>
    /// Stubs built once from the shipping adventures. cachedStubs["LOCAL"] holds this same list
    /// object, so removals here also change what the LOCAL view shows.
    /// </summary>
    public List<AdventureStub> localAdventures = new List<AdventureStub>();
    /// <summary>
    /// Subset of localAdventures created by the current user, holding the same stub objects; cached
    /// as "LOCAL_OWN".
    /// </summary>
    public List<AdventureStub> localAdventuresOwn = new List<AdventureStub>();
    /// <summary>
    /// Stubs for deleted adventures, cached by reference as "LOCAL_DELETED" like the other local
    /// lists.
    /// </summary>
    public List<AdventureStub> localAdventuresDeleted = new List<AdventureStub>();
    public Transform mover;
    /// <summary>
    /// Position mover is sent to when the panel opens; posClosed is set in Awake and used again
    /// when closing.
    /// </summary>
    public Vector3 posOpen;
    public Vector3 posClosed;
    /// <summary>
    /// Set by Toggle, and cleared again by the marker callbacks after an item is chosen.
    /// </summary>
    public bool open;
    public GameObject mkbRoot;
    public GameObject advancedButton;
    public Color colorOnline;
    public Color colorWorld;
    /// <summary>
    /// One result list per search-type key. Switching galleries, PanelClosed and the marker
    /// callbacks clear it all; ClearOnlineCaches and paging drop single keys. GetAdventures also
    /// removes its key before each request, so an online list lasts only until the next query of
    /// that type.
    /// </summary>
    public Dictionary<string, List<AdventureStub>> cachedStubs = new Dictionary<string, List<AdventureStub>>();

    [InspectorNote("Pagination", "")]
    public bool notePagination;
    public bool showPagination = true;
    /// <summary>
    /// Zero-based page index sent with online queries; each page holds up to 36 results.
    /// </summary>
    public int currentPage;
    public UILabel currentPageInfo;
    public GameObject paginationRoot;
    /// <summary>
    /// Every icon gets the controller brand in Toggle. Entries 0 and 1 are dimmed in
    /// OnSetPageDetails when there is no previous or no next page.
    /// </summary>
    public UIGamepadIconSwitcherForce[] controllerIcons;
    /// <summary>
    /// With mouse input, entry 0 covers the previous-page control and entry 1 the next-page
    /// control.
    /// </summary>
    public GameObject[] paginationButtonBlockers;
    public GameObject mouseKBButtons;

    [InspectorNote("UI Leaderboards", "")]
    public bool noteLeaderboards;
    public GameObject leaderboardBlocker;
    public GameObject loaclBlocker;
    public UIControllerKeys[] leaderboardKeys;

    [InspectorNote("UI Hookups", "")]
    public bool noteUI;
    public UIScrollView panel;
    public GameObject grid;
    public UILabel searchResultInfo;
    public UILabel mainResultInfo;
    public UIControllerKeys firstKey;
    public UIControllerKeys localButton;
    public UIToggle localToggle;
    public UIControllerKeys localOwnButton;
    public UIControllerKeys newItemsButton;
    public UIToggle newItemsToggle;
    public UIControllerKeys favouritesButton;
    public UIInputData searchTerm;
    public UIInputData searchTermMap;
    public UILabel searchAdventureLabel;
    public UILabel helpInfo;
    public UIControllerKeys hardKeyOnline;
    public UIControllerKeys hardKeyLocal;
    public UIControllerKeys defaultKeyOnline;
    public UIControllerKeys defaultKeyLocal;
    /// <summary>
    /// Quoted, comma-joined tag exclusions sent as "tags". The string is built on first use and
    /// then reused for the life of this component. Example: exclusions a and b give 'a','b'.
    /// </summary>
    private string _tags = string.Empty;
    /// <summary>
    /// Platform friends in the same quoted form, sent as "friends" and also built only once.
    /// </summary>
    private string _friends = string.Empty;
    public Color[] diffColours;
    /// <summary>
    /// Marker from the last Toggle call that passed one. The completion callbacks write the chosen
    /// item into it without a null check, so a marker must have been given before an item is
    /// chosen.
    /// </summary>
    private MapMarker cachedMapMarker;

    // For Daily Rewards
    public GameObject rewardsRoot;
    public GameObject dreamsRoot;

    /// <summary>
    /// True from the start of GetAdventures or GetAdventures_WorldMap until LoadCachedStub or an
    /// online completion callback clears it.
    /// </summary>
    private bool grabbingAdventures = false;

    /// <summary>
    /// True when Toggle opened the panel with isOnline false; the search handlers then search
    /// adventuresMap instead of the server.
    /// </summary>
    public bool worldMapMode = false;

    [InspectorNote("Campaign Hookups", "")]
    public bool noteCampaignUI;
    /// <summary>
    /// Index 0 marks the adventures gallery and index 1 the campaigns gallery.
    /// </summary>
    public GameObject[] switchCheckMarks;
    public UILabel switchHeading;
    public UIControllerKeys[] switchButtons;
    /// <summary>
    /// Toggle does not reset this, so reopening the online gallery returns to whichever of
    /// campaigns or adventures was chosen last.
    /// </summary>
    public bool isCampaigns = false;
    public UIControllerKeys[] nonCampaignButtons;

    // Use this for initialization
    void Awake()
    {
        inst = this;
        // ClearStubs also resets searchResultInfo and hides helpInfo, so the panel starts with no
        // results displayed.
        ClearStubs();
        cachedStubs.Clear();
        localAdventures.Clear();
        localAdventuresOwn.Clear();
        localAdventuresDeleted.Clear();
        // Defaults before the first Toggle. Toggle overwrites the search type, while S_CREATOR
        // stays the search mode until a search button changes it.
        currentSearchType = "LOCAL";
        currentSearchName = "S_CREATOR";
        // Starting at posClosed means the first opening tween moves the panel in from the closed
        // position.
        mover.localPosition = posClosed;
        NGUITools.SetActive(helpInfo.cachedGameObject, false);
    }

    // Called from switch toggle only when its for user adventures
    public void OnSwitchToAdventures()
    {
        // Shows the user-adventure gallery. It marks the switch, re-enables the buttons that
        // campaigns disable, clears every cached list, rebuilds the local ones and starts on the
        // local view.
        switchCheckMarks[0].SetActive(true);
        switchCheckMarks[1].SetActive(false);
        isCampaigns = false;

        switchHeading.text = "ADVENTURE GALLERY [FC9000]ONLINE MODE";
        searchAdventureLabel.text = "BY ADVENTURE NAME";
        foreach (var item in nonCampaignButtons)
        {
            item.SetDisabled(false);
            item.OnHover(false);
        }

        // Clearing drops the LOCAL keys too. The two Grab calls below re-add the local lists,
        // which persist between calls, so the local views come back without rebuilding their
        // stubs.
        cachedStubs.Clear();
        ClearStubs();

        GrabDeletedAdventures();
        GrabLocalAdventures();

        // The local button is pressed and its toggle set so the gallery starts on the local list;
        // with a controller, focus moves to it as well.
        localButton.OnClick();
        localToggle.value = true;
        if (GM.theCharacter.inputMode == InputMode.Controller)
        {
            container.SetCurrentControl(localButton);
        }

        // Undoes OnSwitchToCampaigns: both blockers are hidden and the leaderboard keys enabled
        // again.
        leaderboardBlocker.SetActive(false);
        loaclBlocker.SetActive(false);
        foreach (var item in leaderboardKeys)
        {
            item.SetDisabled(false);
        }
    }

    // Called from switch toggle only when its for campaigns
    public void OnSwitchToCampaigns()
    {
        // Shows the campaign gallery. It disables the adventure-only buttons, clears all caches
        // without rebuilding any local list, starts on the new-items view and blocks the
        // leaderboard controls.
        switchCheckMarks[0].SetActive(false);
        switchCheckMarks[1].SetActive(true);
        isCampaigns = true;

        switchHeading.text = "CAMPAIGN GALLERY [FC9000]ONLINE MODE";
        searchAdventureLabel.text = "BY CAMPAIGN NAME";
        foreach (var item in nonCampaignButtons)
        {
            item.SetDisabled(true);
        }

        cachedStubs.Clear();
        ClearStubs();

        // The campaign view starts on new items rather than a local list.
        newItemsButton.OnClick();
        newItemsToggle.value = true;
        if (GM.theCharacter.inputMode == InputMode.Controller)
        {
            container.SetCurrentControl(newItemsButton);
        }

        // Both blockers stay shown and the leaderboard keys disabled until OnSwitchToAdventures
        // reverses this.
        leaderboardBlocker.SetActive(true);
        loaclBlocker.SetActive(true);
        foreach (var item in leaderboardKeys)
        {
            item.SetDisabled(true);
        }
    }

    /// <summary>
    /// Builds localAdventures and localAdventuresOwn from the shipping list, but only while
    /// localAdventures is empty, so later calls reuse the existing stubs. Adventures whose reported
    /// value is zero or more, or that have a campaignID, are skipped. If none pass the filter,
    /// nothing is cached and the local views show no results.
    /// </summary>
    public void GrabLocalAdventures()
    {
        //Grab all the local content
        if (localAdventures.Count == 0 && AdventureManager.inst.adventuresShipping.Count > 0)
        {
            AdventureStub stub = null;
            foreach (var item in AdventureManager.inst.adventuresShipping)
            {
                if (item.reported < 0 && string.IsNullOrEmpty(item.campaignID))
                {
                    stub = new AdventureStub();
                    stub.id = item.id;
                    stub.name = item.name;
                    stub.creator = item.creator;
                    stub.creatorid = item.creatorid;
                    // Shipping stubs take actualDiff, while deleted stubs in GrabDeletedAdventures
                    // take diff.
                    stub.diff = item.actualDiff;
                    localAdventures.Add(stub);
                    // Own adventures are matched by creatorid against
                    // UserManager.master.identifier and share the stub object with
                    // localAdventures.
                    if (item.creatorid == UserManager.master.identifier)
                    {
                        localAdventuresOwn.Add(stub);
                    }
                }
            }
        }

        if (localAdventures.Count > 0)
        {
            // Removing first is needed because Dictionary.Add throws on an existing key, which
            // happens when this runs again after an earlier call cached the lists.
            if (cachedStubs.ContainsKey("LOCAL"))
            {
                cachedStubs.Remove("LOCAL");
            }
            if (cachedStubs.ContainsKey("LOCAL_OWN"))
            {
                cachedStubs.Remove("LOCAL_OWN");
            }
            cachedStubs.Add("LOCAL", localAdventures);
            // LOCAL_OWN is cached even when it is empty, so that view reports zero adventures
            // rather than no results displayed.
            cachedStubs.Add("LOCAL_OWN", localAdventuresOwn);
        }
    }

    /// <summary>
    /// Same build-once pattern and same reported and campaignID filter as GrabLocalAdventures,
    /// applied to the deleted list and cached as LOCAL_DELETED.
    /// </summary>
    public void GrabDeletedAdventures()
    {
        //Grab all the local content
        if (localAdventuresDeleted.Count == 0 && AdventureManager.inst.adventuresDeleted.Count > 0)
        {
            AdventureStub stub = null;
            foreach (var item in AdventureManager.inst.adventuresDeleted)
            {
                if (item.reported < 0 && string.IsNullOrEmpty(item.campaignID))
                {
                    stub = new AdventureStub();
                    stub.id = item.id;
                    stub.name = item.name;
                    stub.creator = item.creator;
                    stub.creatorid = item.creatorid;
                    stub.diff = item.diff;
                    localAdventuresDeleted.Add(stub);
                }
            }
        }
        
        if (localAdventuresDeleted.Count > 0)
        {
            if (cachedStubs.ContainsKey("LOCAL_DELETED"))
            {
                cachedStubs.Remove("LOCAL_DELETED");
            }           
            cachedStubs.Add("LOCAL_DELETED", localAdventuresDeleted);
        }
    }

    /// <summary>
    /// Opens the gallery when state is true and closes it otherwise. A non-null marker replaces
    /// cachedMapMarker; a null one keeps the previous marker. isOnline false opens world-map mode
    /// with the local filters and FAVOURITES as the search type. Closing only starts the closing
    /// tween; hiding the panel and clearing caches wait for PanelClosed.
    /// </summary>
    public void Toggle(bool state, MapMarker c = null, bool isOnline = true)
    {
        if (c != null) cachedMapMarker = c;

        open = state;
        if (GM.theCharacter.controller != null) GM.theCharacter.controller.inMenu = state;

        if (state)
        {
            if (controllerIcons != null && controllerIcons.Length > 0)
            {
                // The brand is fetched once and handed to every icon.
                int controllerBrand = IC.inst.GetControllerBrand(GM.theCharacter.controllerID);

                for (int icon = 0; icon < controllerIcons.Length; icon++)
                {
                    controllerIcons[icon].ShowIcon(controllerBrand);
                }
            }

            mouseKBButtons.SetActive(GM.theCharacter.inputMode == InputMode.Mouse);

            NGUITools.SetActive(filtersOnline, isOnline);
            NGUITools.SetActive(filtersLocal, !isOnline);
            MenuManager.inst.ShowMapCounter(false);
            worldMapMode = !isOnline;
            if (isOnline)
            {
                // The first three stubs form the top grid row, and moving up from them goes to the
                // hard key of the active filter set.
                stubs[0].key.selectOnUp = hardKeyOnline;
                stubs[1].key.selectOnUp = hardKeyOnline;
                stubs[2].key.selectOnUp = hardKeyOnline;
                currentSearchType = "LOCAL";
            }
            else
            {
                stubs[0].key.selectOnUp = hardKeyLocal;
                stubs[1].key.selectOnUp = hardKeyLocal;
                stubs[2].key.selectOnUp = hardKeyLocal;
                currentSearchType = "FAVOURITES";
            }
            NGUITools.SetActive(advancedButton, false);
            inst.mainResultInfo.text = string.Empty;
            NGUITools.SetActive(root, true);
            NGUITools.SetActive(mkbRoot, GM.theCharacter.inputMode == InputMode.Mouse);
            for (int t = 0; t < filterToggles.Length; t++)
            {
                // Every filter toggle's active sprite takes colorOnline or colorWorld, so the two
                // modes look different.
                filterToggles[t].activeSprite.color = isOnline ? colorOnline : colorWorld;
            }
            Go.killAllTweensWithTarget(mover);
            Go.to(mover, 0.5f, new GoTweenConfig().localPosition(posOpen).setEaseType(GoEaseType.QuadInOut).setDelay(0.1f));

            GM.theCharacter.controller.inMenu = true;
            GamepadManager.inst.SetUIContainer(GM.theCharacter.controllerID, container, true, false, true);
            // The character panels for the current camera and for index 1 are hidden while the
            // gallery is open; PanelClosed shows them again.
            UICharacterPanelMenu.characterPanelsMenu[GM.theCharacter.cameraID].TogglePanel(false);
            UICharacterPanelMenu.characterPanelsMenu[1].TogglePanel(false);

            // World-map mode clicks defaultKeyLocal and focuses it. Otherwise the gallery chosen
            // last through isCampaigns is set up again, which clears all caches.
            if (worldMapMode)
            {
                defaultKeyLocal.OnClick();
                container.SetCurrentControl(defaultKeyLocal);
            }
            else if (isCampaigns)
            {
                OnSwitchToCampaigns();
            }
            else
            {
                OnSwitchToAdventures();
            }
        }
        else
        {
            UIControllerDisplay.inst(0).HideDisplay();
            Go.killAllTweensWithTarget(mover);
            // PanelClosed is the onComplete of the closing tween config, so the root stays active
            // until that tween ends. open is already false at this point.
            Go.to(mover, 0.5f, new GoTweenConfig().localPosition(posClosed).setEaseType(GoEaseType.QuadInOut).onComplete(PanelClosed));
            MenuManager.inst.UpdateControllerHelp(true);
            MenuManager.inst.ShowMapCounter(true);
        }
    }

    /// <summary>
    /// Completion callback of the closing tween. It hides the root and restores the character
    /// panels unless overhead mode is on, showing panel 1 only when there is exactly one
    /// split-screen character. It shows the advancedButton that opening hid and clears every cached
    /// list, so the next opening rebuilds them.
    /// </summary>
    public void PanelClosed(AbstractGoTween tween)
    {
        NGUITools.SetActive(root, false);
        GM.theCharacter.controller.OnClosedAdventureGallery();
        if (!CameraManager.inst.overHeadMode)
        {
            UICharacterPanelMenu.characterPanelsMenu[GM.theCharacter.cameraID].TogglePanel(true);

            if (GM.splitScreenChar.Count == 1)
            {
                UICharacterPanelMenu.characterPanelsMenu[1].TogglePanel(true);
            }
        }
        NGUITools.SetActive(advancedButton, true);
        cachedStubs.Clear();
    }

    /// <summary>
    /// Drops the sixteen online and world-map search keys listed below, so the next search of those
    /// types fetches again. Keys not listed, such as the local ones, SEARCH, FRIENDS and REWARDS,
    /// stay cached. Keys that are absent are skipped.
    /// </summary>
    public void ClearOnlineCaches()
    {
        if (cachedStubs.ContainsKey("FAVCREATOR"))
        {
            cachedStubs.Remove("FAVCREATOR");
        }
        if (cachedStubs.ContainsKey("NEW"))
        {
            cachedStubs.Remove("NEW");
        }
        if (cachedStubs.ContainsKey("POPULAR"))
        {
            cachedStubs.Remove("POPULAR");
        }
        if (cachedStubs.ContainsKey("LEAST"))
        {
            cachedStubs.Remove("LEAST");
        }
        if (cachedStubs.ContainsKey("RECENT"))
        {
            cachedStubs.Remove("RECENT");
        }
        if (cachedStubs.ContainsKey("EASY"))
        {
            cachedStubs.Remove("EASY");
        }
        if (cachedStubs.ContainsKey("MEDIUM"))
        {
            cachedStubs.Remove("MEDIUM");
        }
        if (cachedStubs.ContainsKey("HARD"))
        {
            cachedStubs.Remove("HARD");
        }
        if (cachedStubs.ContainsKey("EXTREME"))
        {
            cachedStubs.Remove("EXTREME");
        }
        if (cachedStubs.ContainsKey("FEATURED"))
        {
            cachedStubs.Remove("FEATURED");
        }
        if (cachedStubs.ContainsKey("WEEKLY"))
        {
            cachedStubs.Remove("WEEKLY");
        }
        if (cachedStubs.ContainsKey("MONTHLY"))
        {
            cachedStubs.Remove("MONTHLY");
        }
        if (cachedStubs.ContainsKey("FAVOURITES"))
        {
            cachedStubs.Remove("FAVOURITES");
        }
        if (cachedStubs.ContainsKey("RECENTPLAYS"))
        {
            cachedStubs.Remove("RECENTPLAYS");
        }
        if (cachedStubs.ContainsKey("COMPLETED"))
        {
            cachedStubs.Remove("COMPLETED");
        }
        if (cachedStubs.ContainsKey("UNCOMPLETED"))
        {
            cachedStubs.Remove("UNCOMPLETED");
        }
    }

    /// <summary>
    /// Closes the gallery and sets MenuManager.inst.blockedInput to 0.5, the same sequence as
    /// OnLostContainerFocus.
    /// </summary>
    public void OnB()
    {
        Toggle(false);
        MenuManager.inst.blockedInput = 0.5f;
    }

    #region Search funcs
    /// <summary>
    /// Local views need no fetch: they reset paging with pagination hidden and show the cached
    /// local list. Campaign mode reads the _C variant of the key instead.
    /// </summary>
    public void OnClicked_Local()
    {
        if (grabbingAdventures) return;

        OnResetPage(false);

        if (isCampaigns)
        {
            currentSearchType = "LOCAL_C";
        }
        else
        {
            currentSearchType = "LOCAL";
        }

        LoadCachedStub();
    }

    /// <summary>
    /// Same as OnClicked_Local, for the list of the user's own shipping adventures.
    /// </summary>
    public void OnClicked_LocalOwn()
    {
        if (grabbingAdventures) return;

        OnResetPage(false);

        if (isCampaigns)
        {
            currentSearchType = "LOCAL_OWN_C";
        }
        else
        {
            currentSearchType = "LOCAL_OWN";
        }

        LoadCachedStub();
    }

    /// <summary>
    /// Same as OnClicked_Local, for deleted adventures; choosing one in GrabOnlineAdventure puts it
    /// back on the map.
    /// </summary>
    public void OnClicked_LocalDeleted()
    {
        if (grabbingAdventures) return;

        OnResetPage(false);

        if (isCampaigns)
        {
            currentSearchType = "LOCAL_DELETED_C";
        }
        else
        {
            currentSearchType = "LOCAL_DELETED";
        }

        LoadCachedStub();
    }

    /// <summary>
    /// Types offered in both modes pick their source by worldMapMode: adventuresMap through
    /// SearchMapAdventures, or the server through GetAdventures. Pagination is requested here, but
    /// the world-map path hides it again through OnResetPage(false).
    /// </summary>
    public void OnClicked_Friends()
    {
        if (grabbingAdventures) return;

        OnResetPage(true);

        currentSearchType = "FRIENDS";
        if(worldMapMode)
        {
            GetAdventures_WorldMap();
        }
        else
        {
            GetAdventures();
        }
    }

    public void OnClicked_FavCreator()
    {
        if (grabbingAdventures) return;

        OnResetPage(true);

        currentSearchType = "FAVCREATOR";
        if (worldMapMode)
        {
            GetAdventures_WorldMap();
        }
        else
        {
            GetAdventures();
        }
    }

    public void OnClicked_RecentlyPlayed()
    {
        if (grabbingAdventures) return;

        OnResetPage(true);

        currentSearchType = "RECENTPLAYS";
        if (worldMapMode)
        {
            GetAdventures_WorldMap();
        }
    }

    /// <summary>
    /// Server-only types like this go straight to GetAdventures, which sends currentPage, reset to
    /// 0 just above.
    /// </summary>
    public void OnClicked_New()
    {
        if (grabbingAdventures) return;

        OnResetPage(true);

        currentSearchType = "NEW";
        GetAdventures();
    }

    public void OnClicked_Popular()
    {
        if (grabbingAdventures) return;

        OnResetPage(true);

        currentSearchType = "POPULAR";
        GetAdventures();
    }

    public void OnClicked_LeastPlayed()
    {
        if (grabbingAdventures) return;

        OnResetPage(true);

        currentSearchType = "LEAST";
        GetAdventures();
    }

    public void OnClicked_Recent()
    {
        if (grabbingAdventures) return;

        OnResetPage(true);

        currentSearchType = "RECENT";
        GetAdventures();
    }

    public void OnClicked_Advent2015()
    {
        if (grabbingAdventures) return;

        OnResetPage(true);

        currentSearchType = "AC2015";
        GetAdventures();
    }

    /// <summary>
    /// DREAMS2017 also controls dreamsRoot in GetAdventures, its callback and LoadCachedStub.
    /// </summary>
    public void OnClicked_Dreams()
    {
        if (grabbingAdventures) return;

        OnResetPage(true);

        currentSearchType = "DREAMS2017";
        GetAdventures();
    }

    /// <summary>
    /// On the world map, the four difficulty types match actualDiff 0 to 3 in SearchMapAdventures.
    /// </summary>
    public void OnClicked_Easy()
    {
        if (grabbingAdventures) return;

        OnResetPage(true);

        currentSearchType = "EASY";
        if (worldMapMode)
        {
            GetAdventures_WorldMap();
        }
        else
        {
            GetAdventures();
        }
    }

    public void OnClicked_Medium()
    {
        if (grabbingAdventures) return;

        OnResetPage(true);

        currentSearchType = "MEDIUM";
        if (worldMapMode)
        {
            GetAdventures_WorldMap();
        }
        else
        {
            GetAdventures();
        }
    }

    public void OnClicked_Hard()
    {
        if (grabbingAdventures) return;

        OnResetPage(true);

        currentSearchType = "HARD";
        if (worldMapMode)
        {
            GetAdventures_WorldMap();
        }
        else
        {
            GetAdventures();
        }
    }

    public void OnClicked_Extreme()
    {
        if (grabbingAdventures) return;

        OnResetPage(true);

        currentSearchType = "EXTREME";
        if (worldMapMode)
        {
            GetAdventures_WorldMap();
        }
        else
        {
            GetAdventures();
        }
    }

    public void OnClicked_Featured()
    {
        if (grabbingAdventures) return;

        OnResetPage(true);

        currentSearchType = "FEATURED";
        GetAdventures();
    }

    /// <summary>
    /// WEEKLY and MONTHLY are the ranked types: LoadCachedStub passes each item its 1-based
    /// position.
    /// </summary>
    public void OnClicked_Weekly()
    {
        if (grabbingAdventures) return;

        OnResetPage(true);

        currentSearchType = "WEEKLY";
        GetAdventures();
    }

    public void OnClicked_Monthly()
    {
        if (grabbingAdventures) return;

        OnResetPage(true);

        currentSearchType = "MONTHLY";
        GetAdventures();
    }

    /// <summary>
    /// REWARDS shows rewardsRoot for adventures; for campaigns GetAdventures sends no request and
    /// reports a failure instead.
    /// </summary>
    public void OnClicked_Rewards()
    {
        if (grabbingAdventures) return;

        OnResetPage(true);

        currentSearchType = "REWARDS";
        GetAdventures();
    }

    /// <summary>
    /// World-map-only types skip OnResetPage here because GetAdventures_WorldMap resets the page
    /// itself.
    /// </summary>
    public void OnClicked_Completed()
    {
        if (grabbingAdventures) return;

        currentSearchType = "COMPLETED";
        GetAdventures_WorldMap();
    }

    public void OnClicked_UnCompleted()
    {
        if (grabbingAdventures) return;

        currentSearchType = "UNCOMPLETED";
        GetAdventures_WorldMap();
    }

    public void OnClicked_Favourites()
    {
        if (grabbingAdventures) return;

        currentSearchType = "FAVOURITES";
        GetAdventures_WorldMap();
    }

    /// <summary>
    /// The three search-mode handlers only choose the field to match; nothing is fetched until
    /// OnClicked_SearchGo.
    /// </summary>
    public void OnClicked_SearchName()
    {
        if (grabbingAdventures) return;

        currentSearchName = "S_NAME";
    }

    public void OnClicked_SearchTag()
    {
        if (grabbingAdventures) return;

        currentSearchName = "S_TAG";
    }

    public void OnClicked_SearchCreator()
    {
        if (grabbingAdventures) return;

        currentSearchName = "S_CREATOR";
    }

    /// <summary>
    /// Runs a name, tag or creator search after stripping single quotes from both input fields. A
    /// fetch happens only when the input for the current mode reports isValid; otherwise the type
    /// changes to SEARCH and nothing is fetched.
    /// </summary>
    public void OnClicked_SearchGo()
    {
        if (grabbingAdventures) return;

        currentSearchType = "SEARCH";
        searchTerm.uiInput.value = searchTerm.uiInput.value.Replace("'", string.Empty);
        searchTermMap.uiInput.value = searchTermMap.uiInput.value.Replace("'", string.Empty);

        if (worldMapMode)
        {
            if (searchTermMap.isValid)
            {
                GetAdventures_WorldMap();
            }
        }
        else
        {
            if (searchTerm.isValid)
            {
                GetAdventures();
            }
        }
    }

    /// <summary>
    /// Handles the id of a chosen item. Online types download it, as a campaign after preloading
    /// the campaign loader or as an adventure, and continue in the matching _Complete callback. In
    /// adventure mode, local types move the Adventure from the deleted or shipping list into
    /// adventuresMap, drop its stub, save that list and call GrabOnlineAdventure_Complete directly
    /// with success. A null or empty id does nothing; any other id clears the displayed items right
    /// after.
    /// </summary>
    public void GrabOnlineAdventure(string id, AdventureStub stub = null)
    {
        if (!string.IsNullOrEmpty(id))
        {
            // Any type other than the six local keys counts as online, world-map types included,
            // so choosing a world-map result also downloads it by id.
            if (currentSearchType != "LOCAL" && currentSearchType != "LOCAL_OWN" && currentSearchType != "LOCAL_DELETED" && currentSearchType != "LOCAL_C" && currentSearchType != "LOCAL_OWN_C" && currentSearchType != "LOCAL_DELETED_C")
            {
                if (isCampaigns)
                {
                    UICampaignLoader.inst.Preload(stub);
                    CoroutineHandler.GrabSpecificCampaign(id, GrabOnlineCampaign_Complete);
                }
                else
                {  
                    CoroutineHandler.GrabSpecificAdventure(id, GrabOnlineAdventure_Complete);                  
                }

            }
            else if(!isCampaigns)// Local
            {
                Adventure it = null;
                if (currentSearchType == "LOCAL_DELETED")
                {
                    it = AdventureManager.inst.adventuresDeleted.Find(p => p.id == id);
                    if (it != null)
                    {
                        AdventureManager.inst.adventuresMap.Add(it);
                        AdventureManager.inst.adventuresDeleted.Remove(it);
                        // localAdventuresDeleted is the LOCAL_DELETED cache entry itself, so
                        // removing the stub here also takes it out of that view.
                        localAdventuresDeleted.RemoveAll(p => p.id == it.id);
                        AdventureManager.inst.Save_InternalAdventures(AdventureType.Deleted);
                        GrabOnlineAdventure_Complete(true, id);
                    }
                }
                else if (currentSearchType == "LOCAL" || currentSearchType == "LOCAL_OWN")
                {
                    it = AdventureManager.inst.adventuresShipping.Find(p => p.id == id);
                    if (it != null)
                    {
                        AdventureManager.inst.adventuresMap.Add(it);
                        AdventureManager.inst.adventuresShipping.Remove(it);
                        // localAdventures is the LOCAL cache list itself; own adventures are also
                        // taken out of localAdventuresOwn, the LOCAL_OWN entry.
                        localAdventures.RemoveAll(p => p.id == it.id);
                        AdventureManager.inst.Save_InternalAdventures(AdventureType.Shipping);

                        if (it.creatorid == UserManager.master.identifier)
                        {
                            localAdventuresOwn.RemoveAll(p => p.id == it.id);
                        }
                        GrabOnlineAdventure_Complete(true, id);
                    }
                }
            }

            ClearStubs();
        }
    }

    /// <summary>
    /// On success it writes the id into cachedMapMarker, unblocks the marker, loads its preview
    /// image and starts the tween configured to posClosed with ClickMarker as its onComplete. That
    /// path does not go through Toggle(false), so ClickMarker handles the closed state. On failure
    /// it only logs and shows a message, leaving the gallery open.
    /// </summary>
    public void GrabOnlineAdventure_Complete(bool success, string id)
    {
        if (success)
        {
            // cachedMapMarker must have been set through Toggle before an item is chosen, because
            // it is used here without a check.
            cachedMapMarker.entry.a = id;
            cachedMapMarker.blocked = false;

            //Populate the mapmarker with a preview image for the online adventure
            cachedMapMarker.PopulateImage(id);

            //Hoorah, now click the map marker
            Go.to(mover, 0.5f, new GoTweenConfig().localPosition(posClosed).setEaseType(GoEaseType.QuadInOut).onComplete(ClickMarker));
            inst.mainResultInfo.text = string.Concat("LOADING ADVENTURE...");
        }
        else
        {
            Debug.LogError("FAILED TO GET ADVENTURE FROM GALLERY: " + id);
            inst.mainResultInfo.text = string.Concat("FAILED TO DOWNLOAD ADVENTURE, SORRY!");
        }
    }

    /// <summary>
    /// Campaign download callback. SwapToLand returns a marker at the old marker's position, and
    /// cachedMapMarker is replaced with it, so the writes that follow go to the returned marker. On
    /// success the loader is populated, the online campaigns and the Campaign adventure list are
    /// saved, and ClickMarkerCampaign runs when the tween ends. On failure, or when the campaign is
    /// null, the error goes to the campaign loader along with its close button.
    /// </summary>
    public void GrabOnlineCampaign_Complete(bool success, string id, string mapid, Campaign c)
    {
        if (success && c != null)
        {
            //Lets load it as a campaign!
            cachedMapMarker = MapManager.inst.SwapToLand(cachedMapMarker._transform.localPosition, cachedMapMarker, c);

            cachedMapMarker.entry.a = id;
            cachedMapMarker.entry.camp = true;
            cachedMapMarker.blocked = false;
            cachedMapMarker._campaign = c;

            //Hoorah, now close the gallery
            Go.to(mover, 0.5f, new GoTweenConfig().localPosition(posClosed).setEaseType(GoEaseType.QuadInOut).onComplete(ClickMarkerCampaign));

            inst.mainResultInfo.text = string.Concat("LOADING CAMPAIGN...");
            UICampaignLoader.inst.Populate(c, false);
            CampaignManager.inst.SaveCampaigns_Online();
            AdventureManager.inst.Save_InternalAdventures(AdventureType.Campaign);
        }
        else
        {
            Debug.LogError("FAILED TO GET CAMPAIGN FROM GALLERY: " + id);
            UICampaignLoader.inst.downloadingMessage.text = string.Concat("FAILED TO DOWNLOAD CAMPAIGN, SORRY!");
            UICampaignLoader.inst.ShowCloseButton();
        }
    }

    /// <summary>
    /// Runs when the tween after a successful adventure pick ends. It marks the gallery closed and
    /// saves the map adventures, to which GrabOnlineAdventure may have added a local one, and the
    /// map. It then clears caches and passes the marker to MenuManager.
    /// </summary>
    public void ClickMarker(AbstractGoTween tween)
    {
        open = false;
        AdventureManager.inst.Save_InternalAdventures(AdventureType.Map);
        MapManager.inst.Save();

        cachedStubs.Clear();

        MenuManager.inst.OnSelectedMapTile(cachedMapMarker);
    }

    /// <summary>
    /// Campaign counterpart of ClickMarker: it saves the map and clears caches without passing the
    /// marker on.
    /// </summary>
    public void ClickMarkerCampaign(AbstractGoTween tween)
    {
        open = false;
        MapManager.inst.Save();
        cachedStubs.Clear();
    }

    #region Server Interaction
    /// <summary>
    /// World-map search, done synchronously. It hides pagination, clears the items, builds the list
    /// with SearchMapAdventures when the type is not cached, and shows it through LoadCachedStub,
    /// which clears grabbingAdventures before returning.
    /// </summary>
    public void GetAdventures_WorldMap()
    {
        grabbingAdventures = true;

        OnResetPage(false);
        ClearStubs();

        // SEARCH depends on the typed term, so its entry is always rebuilt; other types reuse
        // their list until the cache is cleared.
        if (currentSearchType == "SEARCH") cachedStubs.Remove(currentSearchType);

        if (!cachedStubs.ContainsKey(currentSearchType))
        {
            //Search the local worldmap!
            searchResultInfo.text = "[999999]SEARCHING WORLD MAP...";
            cachedStubs.Add(currentSearchType, SearchMapAdventures(currentSearchType));
        }
        LoadCachedStub();
    }

    /// <summary>
    /// Online search: posts a form for currentSearchType and currentPage through CoroutineHandler.
    /// GetAdventures_Complete or GetCampaigns_Complete then caches the reply and clears
    /// grabbingAdventures.
    /// </summary>
    public void GetAdventures()
    {
        grabbingAdventures = true;

        ClearStubs();

        rewardsRoot.SetActive(currentSearchType == "REWARDS" && !isCampaigns);
        dreamsRoot.SetActive(currentSearchType == "DREAMS2017" && !isCampaigns);

        // Dropping the entry first makes every call query the server, and lets the callback Add
        // the key without hitting a duplicate.
        cachedStubs.Remove(currentSearchType);
        if (!cachedStubs.ContainsKey(currentSearchType))
        {
            searchResultInfo.text = "[999999]SEARCHING ONLINE...";

            // Call to Server API
            WWWForm form = new WWWForm();
            form.AddField("gv", GM.version.ToString());
            form.AddField("userid", UserManager.master.identifier);
            form.AddField("searchtype", currentSearchType);
            form.AddField("searchname", currentSearchName);
            form.AddField("searchterm", searchTerm.uiInput.value);
            // 36 is the page size: OnSetPageDetails and OnPageUp treat a full list of 36 as a sign
            // that another page may exist.
            form.AddField("quantity", 36);
            form.AddField("page", currentPage);

            if (UserManager.master.s.tagExclusions.Count > 0)
            {
                if (string.IsNullOrEmpty(_tags))
                {
                    _tags = string.Format("'{0}'", string.Join("','", UserManager.master.s.tagExclusions.ToArray()));
                }
                form.AddField("tags", _tags);
            }
            if (GM.inst.platformFriends.Count > 0)
            {
                if (string.IsNullOrEmpty(_friends))
                {
                    _friends = string.Format("'{0}'", string.Join("','", GM.inst.platformFriends.ToArray()));
                }
                form.AddField("friends", _friends);
            }

            if (isCampaigns)
            {
                // Campaign REWARDS is not requested. The campaign callback gets null data and
                // failure, so it shows the download error and clears grabbingAdventures.
                if (currentSearchType == "REWARDS")
                {
                    GetCampaigns_Complete(null, false);
                }
                else
                {
                    CoroutineHandler.GrabGalleryCampaigns(form, GetCampaigns_Complete);
                }
            }
            else
            {
                CoroutineHandler.GrabGalleryAdventures(form, GetAdventures_Complete);
            }
        }
        else
        {
            LoadCachedStub();
        }
    }

    /// <summary>
    /// Reply handling. A body containing NO RESULTS FOUND shows that message, and one without the
    /// text name is treated as corrupt. Anything else is read with JsonFx as a list of
    /// AdventureStub and cached under currentSearchType before LoadCachedStub shows it. Pagination
    /// is refreshed and grabbingAdventures cleared in every case, failure included.
    /// </summary>
    public void GetAdventures_Complete(string data, bool success)
    {
        if(success)
        {
            if (data.Contains("NO RESULTS FOUND"))
            {
                searchResultInfo.text = "NO ADVENTURES FOUND";
                dreamsRoot.SetActive(currentSearchType == "DREAMS2017" && !isCampaigns);
            }
            else if (!data.Contains("name"))
            {
                searchResultInfo.text = "RETRIEVED CORRUPT DATA! TRY AGAIN?";
            }
            else
            {
                IList<AdventureStub> j = (IList<AdventureStub>)new JsonReader(data).Deserialize(typeof(IList<AdventureStub>));

                rewardsRoot.SetActive(currentSearchType == "REWARDS" && !isCampaigns);

                if (j.Count > 0)
                {
                    // Add relies on GetAdventures having removed this key. The OnClicked handlers
                    // and page buttons return early while grabbingAdventures is set, so they
                    // cannot add it in between.
                    cachedStubs.Add(currentSearchType, new List<AdventureStub>(j));
                    LoadCachedStub();
                }
                else
                {
                    searchResultInfo.text = "NO ADVENTURES FOUND";
                }
                // dreamsRoot shows for DREAMS2017 adventure results with fewer than 7 entries: 6
                // results show it, 7 hide it.
                dreamsRoot.SetActive(currentSearchType == "DREAMS2017" && !isCampaigns && j.Count < 7);
            }
        }
        else
        {
            Debug.LogError("** Failed to get gallery adventures! " + data);
            searchResultInfo.text = "[ff9999]ERROR [ffffff]FAILED TO DONWLOAD ADVENTURES";
        }

        // Passed true even after an error, so the page bar appears with NO RESULTS YET when
        // nothing was cached.
        OnSetPageDetails(true);
        grabbingAdventures = false;
    }

    /// <summary>
    /// Same handling as GetAdventures_Complete, for campaigns and without the rewards and dreams
    /// panels.
    /// </summary>
    public void GetCampaigns_Complete(string data, bool success)
    {
        if (success)
        {
            if (data.Contains("NO RESULTS FOUND"))
            {
                searchResultInfo.text = "NO CAMPAIGNS FOUND";
            }
            else if (!data.Contains("name"))
            {
                searchResultInfo.text = "RETRIEVED CORRUPT DATA! TRY AGAIN?";
            }
            else
            {
                IList<AdventureStub> j = (IList<AdventureStub>)new JsonReader(data).Deserialize(typeof(IList<AdventureStub>));

                if (j.Count > 0)
                {
                    cachedStubs.Add(currentSearchType, new List<AdventureStub>(j));
                    LoadCachedStub();
                }
                else
                {
                    searchResultInfo.text = "NO CAMPAIGNS FOUND";
                }
            }
        }
        else
        {
            Debug.LogError("** Failed to get gallery campaigns! " + data);
            searchResultInfo.text = "[ff9999]ERROR [ffffff]FAILED TO DONWLOAD CAMPAIGNS";
        }

        OnSetPageDetails(true);
        grabbingAdventures = false;
    }
    #endregion

    /// <summary>
    /// Shows cachedStubs[currentSearchType]. It hides all items, then fills one per non-null entry,
    /// reusing pool items and cloning stubs[0] when the pool is short. It lays them out in three
    /// columns, hides leftovers, links controller navigation if items were created, and updates the
    /// result and help labels. With no cached entry only the cleared state remains. The scroll bar
    /// is reset and grabbingAdventures cleared in every case.
    /// </summary>
    public void LoadCachedStub()
    {
        // Ranked types pass each item its 1-based rank, so index 0 gets 1; other types pass -1.
        bool isRankedResult = (currentSearchType == "WEEKLY" || currentSearchType == "MONTHLY");

        ClearStubs();

        if (cachedStubs.ContainsKey(currentSearchType))
        {
            bool generateTargets = false;
            int tweenX = 0;
            int tweenY = 0;
            int pos = 0;
            UIGalleryAdventureItem stubItem = null;

            currentStubCount = cachedStubs[currentSearchType].Count;

            for (int i = 0; i < cachedStubs[currentSearchType].Count; i++)
            {
                if (cachedStubs[currentSearchType][i] != null)
                {
                    if (i < stubs.Count)
                    {
                        //Reassign the item
                        stubs[i].gameObject.SetActive(true);
                        stubs[i].Populate(cachedStubs[currentSearchType][i], tweenX, tweenY, (isRankedResult ? i + 1 : -1));
                    }
                    else
                    {
                        //Create the item
                        GameObject go = NGUITools.AddChild(grid, stubs[0].gameObject);
                        if (go != null)
                        {
                            stubItem = go.GetComponent<UIGalleryAdventureItem>();
                            if (stubItem != null)
                            {
                                stubs.Add(stubItem);
                                stubItem.gameObject.SetActive(true);
                                // Names use the zero-padded pos, so pos 7 gives AdventureStub_007.
                                stubItem.name = string.Format("AdventureStub_{0:000}", pos);
                                stubItem.Populate(cachedStubs[currentSearchType][i], tweenX, tweenY, (isRankedResult ? i + 1 : -1));
                                generateTargets = true;
                            }
                            else
                            {
                                Debug.LogError("NO CACHE ITEM!!!");
                            }
                        }
                        else
                        {
                            Debug.LogError("NO GO!!!");
                        }
                    }
                    // Offsets step 300 across and wrap after the third column. tweenX goes 0, 300,
                    // 600, then reaches 900, which exceeds 600, so it resets to 0 and tweenY drops
                    // by 110, putting entry 3 at (0, -110).
                    tweenX += 300;
                    if (tweenX > 600)
                    {
                        tweenX = 0;
                        tweenY -= 110;
                    }
                    pos++;
                }
            }

            // pos counts the populated entries; items from pos onward, left over from a longer
            // earlier list, are hidden.
            if (pos < stubs.Count)
            {
                for (int j = pos; j < stubs.Count; j++)
                {
                    stubs[j].gameObject.SetActive(false);
                }
            }

            // Navigation is rewired only when items were cloned in this call, and then over the
            // whole pool. For each row start i, items i to i+2 link up and down to the item three
            // places earlier, neighbours in the row link left and right, and i links left to i-1,
            // the end of the row before. Example for i=3: 3, 4 and 5 go up to 0, 1 and 2, and 3
            // goes left to 2.
            if (generateTargets)
            {
                for (int i = 3; i < stubs.Count; i += 3)
                {
                    if (i < stubs.Count)
                    {
                        stubs[i].key.selectOnUp = stubs[i - 3].key;
                        stubs[i - 3].key.selectOnDown = stubs[i].key;

                        stubs[i].key.selectOnLeft = stubs[i - 1].key;
                        stubs[i - 1].key.selectOnRight = stubs[i].key;
                    }

                    if (i + 1 < stubs.Count)
                    {
                        stubs[i + 1].key.selectOnUp = stubs[i - 2].key;
                        stubs[i - 2].key.selectOnDown = stubs[i + 1].key;

                        stubs[i + 1].key.selectOnLeft = stubs[i].key;
                        stubs[i].key.selectOnRight = stubs[i + 1].key;
                    }

                    if (i + 2 < stubs.Count)
                    {
                        stubs[i + 2].key.selectOnUp = stubs[i - 1].key;
                        stubs[i - 1].key.selectOnDown = stubs[i + 2].key;

                        stubs[i + 2].key.selectOnLeft = stubs[i + 1].key;
                        stubs[i + 1].key.selectOnRight = stubs[i + 2].key;
                    }
                }
                // The last item gets no right or down target and the last three get no down
                // target, so the bottom row has nothing below it. This indexes Count-3, so at
                // least three items are required.
                stubs[stubs.Count - 1].key.selectOnRight = null;
                stubs[stubs.Count - 1].key.selectOnDown = null;

                stubs[stubs.Count - 2].key.selectOnDown = null;

                stubs[stubs.Count - 3].key.selectOnDown = null;
                generateTargets = false;
            }

            if (!worldMapMode)
            {
                if(currentSearchType == "REWARDS")
                {
                    searchResultInfo.text = string.Format("[999999]TODAYS DAILY REWARDS");
                }
                else if (isCampaigns)
                {
                    // Min caps the number at the count of item objects, which is lower than the
                    // list only if cloning failed.
                    searchResultInfo.text = string.Format("[999999]SHOWING [ffffff]{0} [999999]CAMPAIGNS YOU HAVE NOT PLAYED YET", Mathf.Min(cachedStubs[currentSearchType].Count, stubs.Count));
                }
                else
                {
                    searchResultInfo.text = string.Format("[999999]SHOWING [ffffff]{0} [999999]ADVENTURES YOU HAVE NOT PLAYED YET", Mathf.Min(cachedStubs[currentSearchType].Count, stubs.Count));
                }
            }
            else
            {
                searchResultInfo.text = string.Format("[999999]SHOWING [ffffff]{0} [999999]ADVENTURES FROM YOUR WORLD MAP", Mathf.Min(cachedStubs[currentSearchType].Count, stubs.Count));
            }

            if (cachedStubs[currentSearchType].Count > 0)
            {
                if (isCampaigns)
                {
                    helpInfo.text = "CLICK A CAMPAIGN BELOW TO PLACE IT ON YOUR WORLD MAP";
                }
                else
                {
                    helpInfo.text = "CLICK AN ADVENTURE BELOW TO PLACE IT ON YOUR WORLD MAP";
                }

                NGUITools.SetActive(helpInfo.cachedGameObject, true);
            }
            else
            {
                NGUITools.SetActive(helpInfo.cachedGameObject, true);
            }

            rewardsRoot.SetActive(currentSearchType == "REWARDS" && !isCampaigns);
            // The dreams threshold uses the displayed count, again showing dreamsRoot below 7.
            dreamsRoot.SetActive(currentSearchType == "DREAMS2017" && !isCampaigns && Mathf.Min(cachedStubs[currentSearchType].Count, stubs.Count) < 7);
        }

        // The scroll bar returns to the top on every load, including when nothing was cached.
        panel.verticalScrollBar.value = 0f;
        panel.UpdateScrollbars();
        // Clearing the flag here finishes the synchronous local and world-map paths; the online
        // callbacks also clear it after calling this.
        grabbingAdventures = false;
    }
    #endregion

    #region Helperfuncs
    /// <summary>
    /// Calls Close on each pooled item and hides it, resets searchResultInfo to the no-results text
    /// and hides the help line. LoadCachedStub overwrites the text when a list is cached.
    /// </summary>
    void ClearStubs()
    {
        for (int j = 0; j < stubs.Count; j++)
        {
            stubs[j].Close();
            NGUITools.SetActive(stubs[j].gameObject, false);
        }
        searchResultInfo.text = "[999999]NO RESULTS DISPLAYED";
        NGUITools.SetActive(helpInfo.cachedGameObject, false);
    }
    #endregion

    #region Page Handling
    /// <summary>
    /// Returns to page 0 and refreshes the page bar; passing false hides the bar, as the local and
    /// world-map views do.
    /// </summary>
    public void OnResetPage(bool canPaginate = true)
    {
        currentPage = 0;
        OnSetPageDetails(canPaginate);
    }

    /// <summary>
    /// Updates the page bar for currentSearchType. Page 2 with 36 cached results shows 72 TO 108,
    /// and 10 results on page 0 show 0 TO 10; REWARDS shows the raw count as the second number.
    /// Previous is blocked on page 0, and next when no list is cached or it has fewer than 36
    /// entries, through blockers for mouse input and dimmed icons otherwise.
    /// </summary>
    public void OnSetPageDetails(bool canPaginate = true)
    {
        showPagination = canPaginate;

        if (showPagination)
        {
            if (cachedStubs.ContainsKey(currentSearchType))
            {
                if (currentSearchType == "REWARDS")
                {
                    currentPageInfo.text = string.Format("[999999]SHOWING RESULTS [ffffff]{0} [999999]TO [FFFFFF]{1}", currentPage * 36, cachedStubs[currentSearchType].Count);
                }
                else
                {
                    currentPageInfo.text = string.Format("[999999]SHOWING RESULTS [ffffff]{0} [999999]TO [FFFFFF]{1}", currentPage * 36, (currentPage * 36) + Mathf.Clamp(cachedStubs[currentSearchType].Count, 0, 36));
                }
            }
            else
            {
                currentPageInfo.text = "[999999]NO RESULTS YET";
            }

            if (GM.theCharacter.inputMode == InputMode.Mouse)
            {
                paginationButtonBlockers[0].SetActive(currentPage == 0);
                paginationButtonBlockers[1].SetActive(!cachedStubs.ContainsKey(currentSearchType) || cachedStubs[currentSearchType].Count < 36);
            }
            else
            {
                if (controllerIcons != null && controllerIcons.Length > 0)
                {
                    controllerIcons[0].MakeLookInActive(currentPage == 0);
                    controllerIcons[1].MakeLookInActive(!cachedStubs.ContainsKey(currentSearchType) || cachedStubs[currentSearchType].Count < 36);
                }
            }

            if (!paginationRoot.activeInHierarchy)
            {
                paginationRoot.SetActive(true);
            }
        }
        else
        {
            paginationRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Moves one page back and queries the server again; it does nothing on page 0 or while a
    /// search is running.
    /// </summary>
    public void OnPageDown()
    {
        if (grabbingAdventures) return;

        if (currentPage > 0)
        {
            currentPage -= 1;
            if (cachedStubs.ContainsKey(currentSearchType)) cachedStubs.Remove(currentSearchType);
            GetAdventures();
        }
    }

    /// <summary>
    /// Advances only while the current list is a full page of 36 and currentPage is below 10, so
    /// the highest index is 10, the eleventh page: 9 can move to 10, but 10 goes no further.
    /// </summary>
    public void OnPageUp()
    {
        if (grabbingAdventures) return;

        if (currentPage < 10 && cachedStubs.ContainsKey(currentSearchType) && cachedStubs[currentSearchType].Count == 36)
        {
            currentPage += 1;
            if (cachedStubs.ContainsKey(currentSearchType)) cachedStubs.Remove(currentSearchType);
            GetAdventures();
        }
    }
    #endregion

    #region WorldMapView
    /// <summary>
    /// Same close sequence as OnB.
    /// </summary>
    public void OnLostContainerFocus()
    {
        Toggle(false);
        MenuManager.inst.blockedInput = 0.5f;
    }

    // Simulate the server
    public List<AdventureStub> SearchMapAdventures(string search)
    {
        // Builds a new stub list from adventuresMap for a search type, copying each match with
        // CopyFromAdventure. Null entries, adventures whose reported value is zero or more, and
        // those whose playableFromChange is false are skipped. An unknown type returns an empty
        // list, and RECENTPLAYS is sorted by play order.
        List<AdventureStub> temp = new List<AdventureStub>();
        AdventureStub stub = null;
        Adventure adventure = null;

        for (int i = 0; i < AdventureManager.inst.adventuresMap.Count; i++)
        {
            adventure = AdventureManager.inst.adventuresMap[i];

            if (adventure != null && adventure.reported < 0 && adventure.playableFromChange)
            {
                // A missing rating is looked up by id in AdventureManager's ratings and stored on
                // the Adventure, so later searches and the S_TAG branch see it; it stays null if
                // no rating matches.
                if (adventure.rating == null)
                {
                    adventure.rating = AdventureManager.inst.ratings.Find(p => p.id == adventure.id);
                }


                if (search == "FAVOURITES")
                {
                    if (UserManager.master.s.favouriteAdventures.Contains(adventure.id))
                    {
                        stub = new AdventureStub();
                        stub.CopyFromAdventure(adventure);
                        temp.Add(stub);
                    }
                }
                else if (search == "FAVCREATOR")
                {
                    if (UserManager.master.s.favouriteCreators.Contains(adventure.creatorid))
                    {
                        stub = new AdventureStub();
                        stub.CopyFromAdventure(adventure);
                        temp.Add(stub);
                    }
                }
                else if (search == "RECENTPLAYS")
                {
                    if (UserManager.master.s.lastAdventuresPlayed.Contains(adventure.id))
                    {
                        stub = new AdventureStub();
                        stub.CopyFromAdventure(adventure);
                        // sortorder is the position in lastAdventuresPlayed: [B, A] gives B 0 and
                        // A 1, so B sorts first.
                        stub.sortorder = UserManager.master.s.lastAdventuresPlayed.IndexOf(adventure.id);
                        temp.Add(stub);
                    }
                }
                else if (search == "FRIENDS")
                {
                    if (GM.inst.platformFriends.Contains(adventure.creatorid))
                    {
                        stub = new AdventureStub();
                        stub.CopyFromAdventure(adventure);
                        temp.Add(stub);
                    }
                }
                else if (search == "COMPLETED")
                {
                    if (adventure.complete == 1)
                    {
                        stub = new AdventureStub();
                        stub.CopyFromAdventure(adventure);
                        temp.Add(stub);
                    }
                }
                else if (search == "UNCOMPLETED")
                {
                    if (adventure.complete == 0)
                    {
                        stub = new AdventureStub();
                        stub.CopyFromAdventure(adventure);
                        temp.Add(stub);
                    }
                }
                else if (search == "EASY")
                {
                    // actualDiff values 0 to 3 map to EASY, MEDIUM, HARD and EXTREME.
                    if (adventure.actualDiff == 0)
                    {
                        stub = new AdventureStub();
                        stub.CopyFromAdventure(adventure);
                        temp.Add(stub);
                    }
                }
                else if (search == "MEDIUM")
                {
                    if (adventure.actualDiff == 1)
                    {
                        stub = new AdventureStub();
                        stub.CopyFromAdventure(adventure);
                        temp.Add(stub);
                    }
                }
                else if (search == "HARD")
                {
                    if (adventure.actualDiff == 2)
                    {
                        stub = new AdventureStub();
                        stub.CopyFromAdventure(adventure);
                        temp.Add(stub);
                    }
                }
                else if (search == "EXTREME")
                {
                    if (adventure.actualDiff == 3)
                    {
                        stub = new AdventureStub();
                        stub.CopyFromAdventure(adventure);
                        temp.Add(stub);
                    }
                }
                else if (search == "SEARCH")
                {
                    // string.Contains on the searchTermMap text is case-sensitive, so the term
                    // Dragon does not match a name containing only dragon.
                    if (currentSearchName == "S_CREATOR")
                    {
                        if (adventure.creator.Contains(searchTermMap.uiInput.value))
                        {
                            stub = new AdventureStub();
                            stub.CopyFromAdventure(adventure);
                            temp.Add(stub);
                        }
                    }
                    else if (currentSearchName == "S_NAME")
                    {
                        if (adventure.name.Contains(searchTermMap.uiInput.value))
                        {
                            stub = new AdventureStub();
                            stub.CopyFromAdventure(adventure);
                            temp.Add(stub);
                        }
                    }
                    else if (currentSearchName == "S_TAG")
                    {
                        // Tag search needs a rating with tags; adventures without one never match.
                        if(adventure.rating != null)
                        {
                            if (adventure.rating.tags != null && adventure.rating.tags.Contains(searchTermMap.uiInput.value))
                            {
                                stub = new AdventureStub();
                                stub.CopyFromAdventure(adventure);
                                temp.Add(stub);
                            }
                        }
                    }
                }
            }
        }
        if (search == "RECENTPLAYS")
        {
            temp.Sort(SortByOrder);
        }
        return temp;
    }

    /// <summary>
    /// Ascending comparison on sortorder, used for RECENTPLAYS, so 0 sorts before 1.
    /// </summary>
    public int SortByOrder(AdventureStub x, AdventureStub y)
    {
        return x.sortorder.CompareTo(y.sortorder);
    }

    #endregion
}
