/*
 * Runs the screen where a user either picks an existing character or creates a new one by choosing
 * a class, a gender and a name. It works both from the main menu and in game, where it serves a
 * local co-op joiner. Show and ShowUser start the ShowNow coroutine, which binds the UI container
 * to the right controller and chooses between a create-only layout and a select layout. In the
 * menu, ShowNow also rebuilds the character thumbnails when the list is marked dirty. The
 * MenuState field tracks the stage, so OnB can step back from naming to class choice and from
 * class choice to the list. Begin validates the name and writes the result to GM.theCharacter or
 * to the joiner's temporary character, and most layout values switch on whether the game is in the
 * menu or in game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class CharacterClassSelect : MonoBehaviour
{
	[InspectorNote("Class Descriptions", "")]
	public bool noteClassDescriptions = false;
    public UIWidget classDescriptionPanel;
    public UILabel classDescription;
    public UILabel classDescriptionPassive;
    public UILabel classDescriptionSecondary;
    public GameObject[] classWeapons;
    public AnimationCurve backTweenerCurve = new AnimationCurve();
	[InspectorNote("Class Specific Stuff", "")]
	public bool noteClass = false;
    public Color[] colorEmpty;
    public Color[] colorClassFighter;
    public Color[] colorClassFiremage;
    public Color[] colorClassIceWizzard;
    public Color[] colorClassRogue;
    public Texture2D classIconFighter;
    public Texture2D classIconFighterF;
    public Texture2D classIconFiremage;
    public Texture2D classIconFiremageF;
    public Texture2D classIconIceWizzard;
    public Texture2D classIconIceWizzardF;
    public Texture2D classIconRogue;
    public Texture2D classIconRogueF;
    [InspectorNote("Widgets", "")]
	public bool noteWidgets = false;
    public UICharacterSelectWidget[] characterWidgets;
    public GameObject pleaseWaitMessage;
	public InputMode inputMode;
    public bool switching = false;
    /// <summary>
    /// Character being built for a co-op joiner. It stays null when no joiner creation is under
    /// way, and every co-op branch checks it before use.
    /// </summary>
    private Character tempChar;
    [InspectorNote("Thumbnails", "")]
	public bool noteThumbnails = false;
    public GameObject thumbnailRoot;
    public Transform thumbnailTransform;
    public GameObject thumbnailCamera;
    public RenderTexture thumbnailRT;
    public bool thumbnailsReady = false;
    /// <summary>
    /// Camera slot passed to the last show. A value of -1 means no slot was given, and ShowNow then
    /// binds the container without a controller ID.
    /// </summary>
    private int cachedID = -1;
    /// <summary>
    /// Controller the container was bound to when shown with a slot. It is kept so the hide pass
    /// releases that same controller.
    /// </summary>
    private int containerControllerID = -1;
	/// <summary>
	/// True until the first show for the current user. The first pass snaps the roots with
	/// 0.01-second fades and sets the background size directly. Later passes crossfade over a
	/// quarter second instead.
	/// </summary>
	private bool first = true;
	/// <summary>
	/// Changed by SetOpen a quarter second after each show or hide, so in-game selection is ignored
	/// while the slide tween is still running.
	/// </summary>
	private bool isOpen = false;
    public int currentId { get { return cachedID; } }
	private InputMode cachedInputMode;
    /// <summary>
    /// Time before which further load requests are ignored. Each accepted request pushes it one
    /// second ahead.
    /// </summary>
    public float nextSpawn = 0;
    public enum MenuState
    {
        CharacterSelect,
        ClassSelect,
        DataInput,
    }
    /// <summary>
    /// Set while the component is enabled and cleared on disable, so callers see null whenever the
    /// screen object is disabled.
    /// </summary>
    public static CharacterClassSelect inst;
    public GameObject _root;
    public UIPanel _rootPanel;
    public UIContainer _container;
    private MenuState state;
    public User currentUser;
    //New rebuild variables
    public GameObject selectCharacterRoot;
    public GameObject createCharacterRoot;
    public UIWidget selectCharacterPanel;
    public UIPanel createCharacterPanel;
    public TweenWidth backTweener;
    public GameObject closeButtonCreate;
    public GameObject closeButtonSave;
    public UIWidget topHeading;
    public UILabel headerLabel;
    public UILabel detailsLabel;
    public UISprite background;
    public Transform[] charButtons;
    public Collider[] keys;
    public GameObject buttons;
    public Classes selectedClass;
    public Gender selectedGender;
    public UIControllerKeys firstCharacterOption;
    public UIControllerKeys firstStageKey;
    public UIControllerKeys secondStageKey;
	public UIControllerKeys frostWizzard;
	public UIControllerKeys blackRogue;
    public GameObject[] genderSelectedCheckmarks;
    public GameObject[] classStats;
    public UITexture[] profilePics;
    public UIInputData nameInput;
	/// <summary>
	/// Position and rotation handed to NM.inst.InstantiateCharacter when switching is set and a
	/// character is chosen or created.
	/// </summary>
	public UnityEngine.Vector3 swapPos = Vector3.zero;
	public UnityEngine.Quaternion swapQuart = Quaternion.identity;

    private void Awake()
    {
        // Both panels and the root panel start transparent, so nothing shows until ShowNow fades
        // them in.
        if (selectCharacterPanel != null) selectCharacterPanel.alpha = 0;
        createCharacterPanel.alpha = 0;
        _rootPanel.alpha = 0;
        _rootPanel.name = "CharSelect";
    }

    private void OnEnable()
    {
        inst = this;
        // The confirm buttons start faded out. SelectClass fades them in once a class is picked.
        TweenAlpha.Begin(buttons, 0.5f, 0f);
    }

    private void OnDisable()
    {
        inst = null;
    }

    /// <summary>
    /// Each frame while the root is active, this feeds controller navigation to whoever owns the
    /// screen. That is the co-op joiner's controller, or in the menu the master ID with the
    /// screen's input mode.
    /// </summary>
    void Update()
    {
        if (_root.activeSelf)
        {
            if (GM.inst.state == GameState.Menu)
            {
				if (GM.inst.spawningLocalCoOpPlayer)
				{
					GamepadManager.inst.UpdateControllerNavigation(GM.inst.spawningLocalCoOpID, InputMode.Controller);
				}
				else
				{
					GamepadManager.inst.UpdateControllerNavigation(IC.inst.masterID, inputMode);                
				}
            }
            else
            {
                if (LevelManager.inst != null)
                {
                    // In game, ShowNow slides the root to x = -75 when shown and to x = 95 when
                    // hidden. A position below -50 therefore means the screen is on display.
                    if (_root.transform.localPosition.x < -50)
                    {
						GamepadManager.inst.UpdateControllerNavigation(GM.inst.spawningLocalCoOpID, InputMode.Controller);
                    }
                }
            }
        }
    }

    
    /// <summary>
    /// Back action, chosen by stage. In character select it only closes the screen for a co-op
    /// joiner: it clears the spawn ID and flag and, in the menu, reopens the first character panel.
    /// From class select it returns to the list only when there are at least two characters. From
    /// naming it goes back to class choice.
    /// </summary>
    public void OnB()
    {
        if (state == MenuState.CharacterSelect) // close
        {
            if (GM.inst.spawningLocalCoOpPlayer) // Co Op
            {
                GM.inst.spawningLocalCoOpID = -1;
                GM.inst.spawningLocalCoOpPlayer = false;
                Show(false);
                UIControllerDisplay.inst(0).HideDisplay();
                if(GM.inst.state == GameState.Menu)
                {
                    UICharacterPanelMenu.characterPanelsMenu[0].TogglePanel(true);
                }
            }
        }
        else if (state == MenuState.ClassSelect) 
        {
            if (currentUser.characters.Count > 1) 
            {
                ShowExistingCharacters();
            }         
        }
        else if (state == MenuState.DataInput) // back to creating character
        {
            ResetButtons();
        }
    }

	public void ShowUser(bool state, int cameraID, User u)
	{
		if (u != null)
		{
			// Switching to a different user marks the thumbnails dirty and resets first, so the
			// next show rebuilds them and snaps the layout. A null user does nothing at all.
			if (currentUser != u)
			{
				charactersDirty = true;
				first = true;
			}
			currentUser = u;
			StartCoroutine(ShowNow(state, cameraID));
		}
	}
	
    /// <summary>
    /// Shows again or hides for the user already set. It does nothing until ShowUser has stored a
    /// user.
    /// </summary>
    public void Show(bool state, int cameraID = -1) 
    {
		if (currentUser != null)
		{
			StartCoroutine(ShowNow(state, cameraID));
		}		
    }

    /// <summary>
    /// Forces a thumbnail rebuild on the next menu show. ShowUser sets it when the user changes,
    /// and BuildCharacterThumbnails clears it when done.
    /// </summary>
    public bool charactersDirty = true;

    /// <summary>
    /// Spreads the show or hide work over several frames, then starts SetOpen so isOpen changes
    /// only after the transition. The method only yields inside the dirty-thumbnail branch and once
    /// at its end.
    /// </summary>
    IEnumerator ShowNow(bool state, int cameraID = -1) 
    {
        int newWidth = 0;
        // The default height of 202 matches ResizeBack's default. It is raised to 413 only when
        // the select layout needs two rows.
        int newHeight = 202;
		// The save close button appears only when the main character uses the mouse.
		closeButtonSave.SetActive( GM.theCharacter.inputMode == InputMode.Mouse );
        if (state) // Show
        {
            // The input mode comes from one of three sources. A co-op joiner always uses a
            // controller. Otherwise it is the player at the camera slot if that index exists in
            // GM.theCharacters, falling back to the main character.
            cachedID = cameraID;
            if (cameraID > -1)
            {
				if (GM.inst.spawningLocalCoOpPlayer)
				{
					inputMode = InputMode.Controller;
				}
                else if(cachedID < GM.theCharacters.Count)
                {
                    inputMode = GM.theCharacters[cachedID].inputMode;
                }
                else
                {
                    inputMode = GM.theCharacter.inputMode;
                }               
            }
            else
            {
                inputMode = GM.theCharacter.inputMode;
            }
        }

		// Back handling in GamepadManager is blocked while the screen is open and released on
		// hide.
		GamepadManager.inst.blockBack = state;
        GM.inst.SetPlayersMenuState(cachedID, state);
        if (state) // Show
        {
            // Every widget is hidden first. The populate passes then reactivate only the ones they
            // fill.
            foreach (UICharacterSelectWidget widget in characterWidgets)
            {
                widget.gameObject.SetActive(false);
            }

            _root.SetActive(state);

            GM.splitScreenChar.Clear();
			if (GM.inst.state == GameState.Menu)
			{
                UICharacterPanelMenu.characterPanelsMenu[0].TogglePanel(false);
                UICharacterPanelMenu.characterPanelsMenu[1].TogglePanel(false);
				if (MenuManager.inst != null)
				{
					MenuManager.inst.CloseDoor(false);
				}
			}

            TweenAlpha.Begin(_root, 0.5f, 1f).delay = 0f;
            // Without a camera slot, the container is set with no controller. With a slot, it is
            // bound to the joiner's controller, the slot player's controller, or the main
            // character's controller, in that order of preference.
            if (cachedID == -1)
            {
                GamepadManager.inst.SetUIContainer(_container, false); // Changing menus                
            }
            else 
            {
				if (GM.inst.spawningLocalCoOpPlayer)
				{
					containerControllerID = GM.inst.spawningLocalCoOpID;
				}
                else if (cachedID < GM.theCharacters.Count && cachedID > -1)
                {
                    containerControllerID = GM.theCharacters[cachedID].controllerID;
                }
                else
                {
                    containerControllerID = GM.theCharacter.controllerID;
                }
                GamepadManager.inst.SetUIContainer(containerControllerID, _container, false, true, true); // Changing menus
            }

            // A user whose only character has the None class has never made one, so the screen
            // skips selection and opens straight into creation.
            if (currentUser.characters.Count == 1 && currentUser.characters[0].charClass == Classes.None) // Create Only
            {
                newWidth = 690;
                // On the first show, the create root is snapped visible and the select root
                // hidden. Thumbnails are marked ready because there are none to build, and class
                // selection opens immediately.
                if (first)
                {                    
                    TweenAlpha.Begin(createCharacterRoot, 0.01f, 1f);
                    TweenAlpha.Begin(selectCharacterRoot, 0.01f, 0f);                    
                    NGUITools.SetActive(createCharacterRoot, true);
                    NGUITools.SetActive(selectCharacterRoot, true);
                    thumbnailsReady = true;
                    first = false;

                    background.width = newWidth;
                    background.MarkAsChanged();

                    ResetButtons();
                }
                else
                {
                    TweenAlpha.Begin(createCharacterRoot, 0.25f, 1f).delay = 0.25f;
                    TweenAlpha.Begin(selectCharacterRoot, 0.25f, 0f).delay = 0f;
                    TweenAlpha.Begin(classDescriptionPanel.cachedGameObject, 0.25f, 1f).delay = 0.5f;

                    ResizeBack(newWidth);
                }
            }
            else // Create and Select
            {
				if (GM.inst.state == GameState.Menu)
				{
                    // Worked widths: two characters plus the empty slot give 3 * 155 + 59 = 524.
                    // One character gives 369, which is raised to the 410 minimum. Slots are
                    // clamped at 6, so seven characters give 989, and the height becomes 413
                    // because eight slots exceed six.
                    newWidth = Mathf.Max(410, Mathf.Clamp(currentUser.characters.Count + 1, 1, 6) * 155 + 59);

                    if (currentUser.characters.Count + 1 > 6)
                    {
                        newHeight = 413;
                    }
					
					if (GM.inst.spawningLocalCoOpPlayer)
					{
						headerLabel.text = "WELCOME ADVENTURER #2";
					}
					else
					{
						headerLabel.text = "WELCOME BACK ADVENTURER!";
					}
					
					// At twelve or more characters the prompt no longer offers to create a new
					// one.
					if(currentUser.characters.Count < 12)
					{
						if(currentUser.characters.Count < 2)
						{
							detailsLabel.text = "SELECT YOUR CHARACTER OR CREATE A NEW ONE";
						}
						else
						{
							detailsLabel.text = "PLEASE SELECT A CHARACTER OR CREATE A NEW ONE";
						}
					}
					else
					{
						detailsLabel.text = "PLEASE SELECT A CHARACTER";
					}

                    // When the list is dirty, the frame is resized and recentred, one frame
                    // passes, and the wait message shows while thumbnails render. The rebuild ends
                    // by calling Show again, and that nested pass skips this branch because
                    // charactersDirty is false by then.
                    if (charactersDirty)
                    {                        
                        ResizeBack(newWidth, newHeight);
                        _root.transform.localPosition = new Vector3(0, 0, 0);
                        yield return null;
						pleaseWaitMessage.SetActive(true);
                        yield return StartCoroutine(BuildCharacterThumbnails(cachedID));
                    }
                    
                    // Populating also hides the wait message and resets the root to the origin.
                    PopulateSelectCharacter();
                }
				else
				{
					PopulateSelectCharacter_InGame();
                    // In game this value is used as a height. For example, three characters give 4
                    // * 59 = 236, with slots clamped at 11, while the width stays at 160.
                    newWidth = Mathf.Clamp(currentUser.characters.Count + 1, 1, 11) * 59;
                    uTools.Log("Height: " + newWidth, Color.red);
                    background.width = 160;
				}


                // The first pass sets the size directly. Later passes crossfade the select root in
                // and fade out the create root and the class description.
                if (first)
                {                    
                    TweenAlpha.Begin(createCharacterRoot, 0.01f, 0f);
                    TweenAlpha.Begin(selectCharacterRoot, 0.01f, 1f);                    
                    NGUITools.SetActive(createCharacterRoot, true);
                    NGUITools.SetActive(selectCharacterRoot, true);
                    first = false;

					if (GM.inst.state == GameState.Menu)
					{
                        background.width = newWidth;
					}
					else
					{					
						background.height = newWidth;
                        background.width = 160;
					}

                    background.MarkAsChanged();
                }
                else
                {
                    TweenAlpha.Begin(selectCharacterRoot, 0.25f, 1f).delay = 0.25f;
                    TweenAlpha.Begin(createCharacterRoot, 0.25f, 0f).delay = 0f;

                    if (classDescriptionPanel != null)
                    {
                        TweenAlpha.Begin(classDescriptionPanel.cachedGameObject, 0.25f, 0f).delay = 0f;
                    }
                   
                }

                // Runs after both the first and later passes, so on the first pass a tween to the
                // same size also starts.
                ResizeBack(newWidth, newHeight);
            }            
        }
        else // Hide
        {
			// On hide, the first character panel reopens when a MenuManager exists. The second
			// panel also reopens when exactly one split-screen character is registered.
			if(MenuManager.inst != null)
			{
                UICharacterPanelMenu.characterPanelsMenu[0].TogglePanel(true);
                if (GM.splitScreenChar.Count == 1)
				UICharacterPanelMenu.characterPanelsMenu[1].TogglePanel(true);
            }

			
            // The root is deactivated only if the panel is still fully transparent when the fade
            // ends. A show started during the fade therefore leaves it active.
            TweenAlpha.Begin(_root, 0.25f, 0f).onFinished.Add(new EventDelegate(() => 
            { 
                if(_rootPanel.alpha == 0)
                {
                    _root.SetActive(false); 
                }
            }));

            if (cachedID > -1)
            {
                // Releases the controller the container was bound to when shown: the co-op flags
                // are already cleared when a joiner picks or backs out.
                GamepadManager.inst.SetUIContainer(containerControllerID, null, false, false, false); // Changing menus     
            }
            else
            {
                // Without a camera slot, the main character's controller is released from the
                // container.
                GamepadManager.inst.SetUIContainer(GM.theCharacter.controllerID, null, false, false, false); // Changing menus     
            }
        }
		
		// In game, the root also slides in or out over the same quarter second that SetOpen waits.
		if (GM.inst.state == GameState.Game)
		{
			Go.to(_root.transform, 0.25f, new GoTweenConfig().localPosition(state ? new Vector3(-75, -11, 0) : new Vector3(95, -11, 0), false).setEaseType(GoEaseType.BackOut));
		}

        yield return null;
		StartCoroutine(SetOpen(state));
    }
	
	/// <summary>
	/// Delays the isOpen change by the length of the show and hide tweens.
	/// </summary>
	IEnumerator SetOpen(bool state)
	{
		yield return new WaitForSeconds(0.25f);
		isOpen = state;
	}

    /// <summary>
    /// For each character, this spawns the mannequin for its class and gender and renders it
    /// through the thumbnail camera into thumbnailRT. The 512 by 512 result is copied into a new
    /// texture stored under the character's list index, and then the mannequin is destroyed. A
    /// character with no prefab gets no entry, so the dictionary keys can have gaps.
    /// </summary>
    IEnumerator BuildCharacterThumbnails(int cID)
    {
        thumbnailsReady = false;
        currentUser.characterThumbs.Clear();

        CharMannequin prefab = null;
        thumbnailRoot.SetActive(true);
        // The camera clears to opaque black with alpha 1. After the alpha inversion below, those
        // background pixels come out fully transparent.
        thumbnailCamera.GetComponent<Camera>().backgroundColor = new Color(0, 0, 0, 1);
        Vector3 startPos = new Vector3(0, 10, 0);

        for (int i = 0; i < currentUser.characters.Count; i++)
        {
           
            prefab = CharMannequin.GetPrefab(currentUser.characters[i].charClass, currentUser.characters[i].charGender);
            if (prefab != null)
            {
                CharMannequin spawnedMannequin = Instantiate(prefab, startPos, Quaternion.Euler(new Vector3(0, 190, 0))) as CharMannequin;
                spawnedMannequin.transform.parent = thumbnailTransform;
                spawnedMannequin.transform.localPosition = new Vector3(0.05f, 0, 0);
                spawnedMannequin.EquipMannequin(currentUser.characters[i], true);


                thumbnailCamera.SetActive(true);

                currentUser.characterThumbs.Add(i, new Texture2D(512, 512, TextureFormat.ARGB32, false));
                // One frame passes after the camera is enabled so the render texture holds this
                // mannequin. ReadPixels copies from RenderTexture.active, which is why that is
                // assigned first.
                yield return null;
                RenderTexture.active = thumbnailRT;
                currentUser.characterThumbs[i].ReadPixels(new Rect(0, 0, 512, 512), 0, 0, false);
                yield return null;
                currentUser.characterThumbs[i].Apply(false);
                // Now make this transparent
                Color[] cols = currentUser.characterThumbs[i].GetPixels();
                for (int ii = 0; ii < cols.Length; ii++)
                {
                    // Inverts alpha: 1 becomes 0, 0 becomes 1, and 0.25 becomes 0.75.
                    cols[ii].a = Mathf.Abs(cols[ii].a - 1);
                }
                currentUser.characterThumbs[i].SetPixels(cols);
                currentUser.characterThumbs[i].Apply(false);
                thumbnailCamera.SetActive(false);

                // Clean Up
                Destroy(spawnedMannequin.gameObject);
            }
            else
            {
                Debug.LogError("Couldn't find a prefab!");
            }
            
        }

        thumbnailRoot.SetActive(false);
        thumbnailsReady = true;
        charactersDirty = false;

        // Enters Show again with the same slot to finish the layout now that thumbnails exist.
        Show(true, cID);
    }
    
    /// <summary>
    /// Fills widgets in order with the user's characters, followed by one empty widget for creating
    /// a new one, and hides the rest. Characters already in GM.theCharacters are skipped unless the
    /// slot is 0, and once one is skipped, later characters shift back one widget through
    /// extraWidget. Example: with A, B, C and only B playing, widget 0 shows A, widget 1 shows C,
    /// and widget 2 is the empty slot.
    /// </summary>
    private void PopulateSelectCharacter()
    {
        _root.transform.localPosition = new Vector3(0, 0, 0);
		pleaseWaitMessage.SetActive(false);
        state = MenuState.CharacterSelect;
        bool usedOneEmpty = false;
        int realWidgetID = 0;
        int extraWidget = 0;
        for (int i = 0; i < characterWidgets.Length; i++)
        {
            if (i < currentUser.characters.Count)
            {
                // Don't show the character if they are currently playing
                if (cachedID == 0 || !GM.theCharacters.Contains(currentUser.characters[realWidgetID]))
                {
                    characterWidgets[i - extraWidget].gameObject.SetActive(true);
                    characterWidgets[i - extraWidget].Populate(currentUser.characters[realWidgetID]);
                    if (currentUser.characterThumbs.ContainsKey(realWidgetID))
                    {
                        characterWidgets[i - extraWidget].icon.mainTexture = currentUser.characterThumbs[i];
                        characterWidgets[i - extraWidget].icon.width = 150;
                        characterWidgets[i - extraWidget].icon.height = 150;
                        characterWidgets[i - extraWidget].icon.cachedTransform.localPosition = Vector3.zero;
                    }
                    realWidgetID++;
                }
                else
                {
                    realWidgetID++;
                    extraWidget = 1;
                    continue;
                }
            }
            else
            {
                if (usedOneEmpty)
                {
                    characterWidgets[i - extraWidget].gameObject.SetActive(false);
                }
                else
                {
                    usedOneEmpty = true;
                    characterWidgets[i - extraWidget].gameObject.SetActive(true);
                    characterWidgets[i - extraWidget].Populate(null);
                    realWidgetID++;
                }
            }
        }
        // Focus starts on the first character option for controller navigation.
        _container.SetCurrentControl(firstCharacterOption);
    }

	/// <summary>
	/// Uses the same layout as the menu version but sets no thumbnails and never exempts slot 0.
	/// Once a character has been skipped, the loop runs one extra pass, so widget indexes up to
	/// Length - 1 are still visited.
	/// </summary>
	private void PopulateSelectCharacter_InGame()
	{			
		state = MenuState.CharacterSelect;
		bool usedOneEmpty = false;
        int realWidgetID = 0;
        int extraWidget = 0;
        for (int i = 0; i < characterWidgets.Length + extraWidget; i++)
        {
		    if (i < currentUser.characters.Count)
            {
                // Don't show the character if they are currently playing
                if (!GM.theCharacters.Contains(currentUser.characters[realWidgetID]))
                {
                    characterWidgets[i - extraWidget].gameObject.SetActive(true);
                    characterWidgets[i - extraWidget].Populate(currentUser.characters[realWidgetID]);
                    realWidgetID++;
                }
                else
                {
                    realWidgetID++;
                    extraWidget = 1;
                    continue;
                }
            }
            else
            {
                if (usedOneEmpty)
                {
                    characterWidgets[i - extraWidget].gameObject.SetActive(false);
                }
                else
                {
                    usedOneEmpty = true;
                    characterWidgets[i - extraWidget].gameObject.SetActive(true);
                    characterWidgets[i - extraWidget].Populate(null);
                    realWidgetID++;
                }
            }
        }
        _container.SetCurrentControl(firstCharacterOption);
    }

    /// <summary>
    /// Moves to the class-choice stage and shows all four class buttons again.
    /// </summary>
    public void ResetButtons()
    {
        state = MenuState.ClassSelect;
        if (GM.inst.state == GameState.Menu)
        {
			// A co-op joiner without a temporary character gets one created first.
			// CreateNewCharacter itself ends by calling ResetButtons again.
			if(GM.inst.spawningLocalCoOpID > -1 && tempChar == null)
			{
				CreateNewCharacter();
			}
            _root.transform.localPosition = new Vector3(0, 110, 0);

            ResizeBack(690, 555);

            if (currentUser.characters.Count == 0)
            {
                headerLabel.text = "WELCOME NEW ADVENTURER";
            }
            else
            {
                headerLabel.text = "WELCOME ADVENTURER";
            }
            detailsLabel.text = "SELECT A CLASS FOR YOUR NEW CHARACTER";

            // In the menu, the four class buttons are laid out in a row 160 apart, at x = -240,
            // -80, 80 and 240. In game, they stack 140 apart from y = 140 down to y = -280.
            Go.to(charButtons[0], 0.5f, new GoTweenConfig().localPosition(new Vector3(-240, 0, 0), false).setEaseType(GoEaseType.BackOut));
            Go.to(charButtons[1], 0.5f, new GoTweenConfig().localPosition(new Vector3(-80, 0, 0), false).setEaseType(GoEaseType.BackOut));
            Go.to(charButtons[2], 0.5f, new GoTweenConfig().localPosition(new Vector3(80, 0, 0), false).setEaseType(GoEaseType.BackOut));
            Go.to(charButtons[3], 0.5f, new GoTweenConfig().localPosition(new Vector3(240, 0, 0), false).setEaseType(GoEaseType.BackOut));

            TweenAlpha.Begin(classDescriptionPanel.cachedGameObject, 0.25f, 1f).delay = 0.5f;
            TweenAlpha.Begin(topHeading.cachedGameObject, 0.25f, 1f).delay = 0f;

        }
        else
        {
            ResizeBack(583, 202);
            headerLabel.text = "SELECT A CLASS";
            Go.to(charButtons[0], 0.5f, new GoTweenConfig().localPosition(new Vector3(0, 140, 0), false).setEaseType(GoEaseType.BackOut));
            Go.to(charButtons[1], 0.5f, new GoTweenConfig().localPosition(new Vector3(0, 0, 0), false).setEaseType(GoEaseType.BackOut));
            Go.to(charButtons[2], 0.5f, new GoTweenConfig().localPosition(new Vector3(0, -140, 0), false).setEaseType(GoEaseType.BackOut));
            Go.to(charButtons[3], 0.5f, new GoTweenConfig().localPosition(new Vector3(0, -280, 0), false).setEaseType(GoEaseType.BackOut));
        }
        TweenAlpha.Begin(createCharacterRoot, 0.25f, 1f).delay = 0.25f;
        TweenAlpha.Begin(selectCharacterRoot, 0.25f, 0f).delay = 0f;

        // Fades every class button back in and re-enables its collider, plus its stats panel in
        // the menu, which undoes what SelectClass hid. The keys and classStats arrays are indexed
        // by each button index.
        for (int i = 0; i < charButtons.Length; i++)
        {
            TweenAlpha.Begin(charButtons[i].gameObject, 0.5f, 1f);
            if (GM.inst.state == GameState.Menu)
            {
                TweenAlpha.Begin(classStats[i].gameObject, 0.5f, 1f);
            }
            keys[i].enabled = true;
        }
        // The create close button appears only for mouse input when the user has more than one
        // character to go back to.
        closeButtonCreate.SetActive(inputMode == InputMode.Mouse && currentUser.characters.Count > 1);
		if(blackRogue != null)
		{
            blackRogue.SetDisabled(false);
		}
        TweenAlpha.Begin(buttons, 0.5f, 0f);
		_container.SetCurrentControl(firstStageKey);
    }

    /// <summary>
    /// Returns to the list from class selection. For the main player, GM.theCharacter is removed
    /// from the user's list and the default ID is set to the camera slot. For a joiner, the
    /// temporary character is dropped from the list and cleared, and then the screen shows again.
    /// </summary>
    public void ShowExistingCharacters()
    {
		if (!GM.inst.spawningLocalCoOpPlayer)
		{
			if (GM.theCharacter != null)
			{
				currentUser.characters.Remove(GM.theCharacter);
                currentUser.s.defaultCharacterID = cachedID;
				GM.theCharacter.controllerID = IC.inst.masterID;
			}
		}
		else
		{
			if (tempChar != null)
			{
				if(currentUser.characters.Contains(tempChar))
				{
					currentUser.characters.Remove(tempChar);
				}
				tempChar = null;
			}
		}
        Show(true, cachedID);        
    }

    /// <summary>
    /// Enters the naming stage. The panel shrinks to 220 by 300 in the menu, or to 270 by 271 in
    /// game, and focus moves to the second-stage key.
    /// </summary>
    void SetHeading()
    {
        state = MenuState.DataInput;
        if (GM.inst.state == GameState.Menu)
        {
            ResizeBack(220, 300);
            headerLabel.text = "WELCOME NEW ADVENTURER";
            detailsLabel.text = "NAME YOUR CHARACTER";
        }
        else
        {
            ResizeBack(270, 271);
            headerLabel.text = "CHARACTER NAME";
        }
        _container.SetCurrentControl(secondStageKey);
    }

    /// <summary>
    /// Each class handler records the class and then refreshes that class's profile picture for the
    /// chosen gender.
    /// </summary>
    public void Select_Fighter()
    {
        SelectClass(Classes.Fighter);
        SwitchProfilePic();
    }

    public void Select_FireLord()
    {
        SelectClass(Classes.FireLord);
        SwitchProfilePic();
    }
    public void Select_IceWizzrd()
    {
        SelectClass(Classes.IceWizard);
        SwitchProfilePic();
    }
    public void Select_Cleric()
    {
        SelectClass(Classes.Cleric);
        SwitchProfilePic();
    }
    public void Select_Rogue()
    {
        SelectClass(Classes.Rogue);
        SwitchProfilePic();
    }

    /// <summary>
    /// Applies the gender to the main character, or to the joiner's temporary character when one
    /// exists. It then ticks checkmark 0 for male or 1 for female and refreshes the profile
    /// picture.
    /// </summary>
    public void Select_Male()
    {
		if (!GM.inst.spawningLocalCoOpPlayer)
		{
			GM.theCharacter.SetGender(Gender.MALE);
		} 
		else if (tempChar != null)
		{
			tempChar.SetGender(Gender.MALE);
		}

        genderSelectedCheckmarks[0].SetActive(true);
        genderSelectedCheckmarks[1].SetActive(false);
        selectedGender = Gender.MALE;
        SwitchProfilePic();
    }

    public void Select_Female()
    {
		if (!GM.inst.spawningLocalCoOpPlayer)
		{
			GM.theCharacter.SetGender(Gender.FEMALE);
		} 
		else if (tempChar != null)
		{
			tempChar.SetGender(Gender.FEMALE);
		}

        genderSelectedCheckmarks[0].SetActive(false);
        genderSelectedCheckmarks[1].SetActive(true);

        selectedGender = Gender.FEMALE;
        SwitchProfilePic();
    }

    /// <summary>
    /// Shows only the weapon whose index matches. The highlight handlers pass 0 to 3, and any other
    /// value hides every weapon.
    /// </summary>
    private void SetClassWeapons(int theClass)
    {
        for (int i = 0; i < classWeapons.Length; i++)
        {
            NGUITools.SetActive(classWeapons[i], i == theClass);
        }        
    }


    /// <summary>
    /// Each highlight handler fills the three description labels and shows that class's weapon
    /// model.
    /// </summary>
    public void OnHighlight_Fighter()
    {
        classDescription.text = "JUMP INTO THE FRAY AS THE MIGHTY FIGHTER! GET UP CLOSE AND PERSONAL WITH POWERFUL PRIMARY ATTACKS AND TONS OF HEALTH!";
        classDescriptionPassive.text = "ANGER MANAGEMENT" + "\n" + "[999999]GAINS RAGE SLOWLY WHILE HP IS UNDER 50%";
        classDescriptionSecondary.text = "SHIELD SLAM" + "\n" + "[999999]SWIPES WITH A SHIELD AND KNOCKS BACK ENEMIES IN FRONT OF THE FIGHTER";
        SetClassWeapons(0);
    }

    public void OnHighlight_FireLord()
    {
        classDescription.text = "HEAT IT UP! WARM UP YOUR ENEMIES BY SETTING THEM ON FIRE AND CALLING DOWN MASSIVE MOLTEN ROCKS FROM THE SKY!";
        classDescriptionPassive.text = "MOLTEN FEET" + "\n" + "[999999]TAKES MUCH LESS DAMAGE FROM LAVA";
        classDescriptionSecondary.text = "EMBER TRAP" + "\n" + "[999999]PLACES A FIRE TRAP ON THE GROUND, DETONATES WHEN ENEMIES COME INTO RANGE";
        SetClassWeapons(1);
    }

    public void OnHighlight_IceWizard()
    {
        classDescription.text = "KEEP YOUR COOL! FREEZE ENEMIES IN PLACE WITH YOUR FROSTY ICE ATTACKS, THEN START HACKING AWAY IN PEACE.";
        classDescriptionPassive.text = "PRECIPITATION" + "\n" + "[999999]SLOWLY REGENERATES HEALTH WHILE IN WATER";
        classDescriptionSecondary.text = "FROST SHIELD" + "\n" + "[999999]CREATES A PERSONAL ICE SHIELD THAT DETONATES WHEN HIT BY AN ENEMY";
        SetClassWeapons(2);
    }

    public void OnHighlight_Rogue()
    {
        classDescription.text = "CONFOUND YOUR FOES WITH THE WILY ROGUE! USE STEALTH AND GADGETS TO GAIN THE UPPER HAND!";
        classDescriptionPassive.text = "QUICK FEET" + "\n" + "[999999]SPRINTING AND DODGE ROLLING COSTS 25% LESS STAMINA";
        classDescriptionSecondary.text = "GRENADE" + "\n" + "[999999]THROWS A GRENADE THAT DAMAGES NEARBY ENEMIES";
        SetClassWeapons(3);
    }

    /// <summary>
    /// Puts the male or female icon for the selected class into its slot: 0 for fighter, 1 for fire
    /// lord, 2 for ice wizard, 3 for rogue. Gender is read from the main character, or from the
    /// joiner's temporary character. Classes without a case, such as Cleric, leave every picture as
    /// it was, and so does a joiner with no temporary character.
    /// </summary>
    public void SwitchProfilePic()
    {
		if (!GM.inst.spawningLocalCoOpPlayer)
		{
			switch (selectedClass)
			{
				case Classes.Fighter:
				if (GM.theCharacter.charGender == Gender.MALE)
				{
					profilePics[0].mainTexture = classIconFighter;
				}
				else
				{
					profilePics[0].mainTexture = classIconFighterF;
				}
				break;
				case Classes.FireLord:
				if (GM.theCharacter.charGender == Gender.MALE)
				{
					profilePics[1].mainTexture = classIconFiremage;
				}
				else
				{
					profilePics[1].mainTexture = classIconFiremageF;
				}
				break;
				case Classes.IceWizard:
				if (GM.theCharacter.charGender == Gender.MALE)
				{
					profilePics[2].mainTexture = classIconIceWizzard;
				}
				else
				{
					profilePics[2].mainTexture = classIconIceWizzardF;
				}
				break;
				case Classes.Rogue:
				if (GM.theCharacter.charGender == Gender.MALE)
				{
					profilePics[3].mainTexture = classIconRogue;
				}
				else
				{
					profilePics[3].mainTexture = classIconRogueF;
				}
				break;
			}
		} 
		else if(tempChar != null)
		{
			switch (selectedClass)
			{
				case Classes.Fighter:
				if (tempChar.charGender == Gender.MALE)
				{
					profilePics[0].mainTexture = classIconFighter;
				}
				else
				{
					profilePics[0].mainTexture = classIconFighterF;
				}
				break;
				case Classes.FireLord:
				if (tempChar.charGender == Gender.MALE)
				{
					profilePics[1].mainTexture = classIconFiremage;
				}
				else
				{
					profilePics[1].mainTexture = classIconFiremageF;
				}
				break;
				case Classes.IceWizard:
				if (tempChar.charGender == Gender.MALE)
				{
					profilePics[2].mainTexture = classIconIceWizzard;
				}
				else
				{
					profilePics[2].mainTexture = classIconIceWizzardF;
				}
				break;
				case Classes.Rogue:
				if (tempChar.charGender == Gender.MALE)
				{
					profilePics[3].mainTexture = classIconRogue;
				}
				else
				{
					profilePics[3].mainTexture = classIconRogueF;
				}
				break;
			}
		}
    }

    /// <summary>
    /// The button at index (int)class - 1 slides to the centre, or to y = 143 in game, and every
    /// other button fades out. All colliders, plus the stats panels in the menu, are disabled. The
    /// name input is cleared, the confirm buttons fade in, and SetHeading then starts the naming
    /// stage.
    /// </summary>
    public void SelectClass(Classes classSelected)
    {
        selectedClass = classSelected;
        for (int i = 0; i < charButtons.Length; i++)
        {
            if (i == (((int)selectedClass) - 1))
            {
                if (GM.inst.state == GameState.Menu)
                {
                    Go.to(charButtons[i], 0.5f, new GoTweenConfig().localPosition(Vector3.zero, false).setEaseType(GoEaseType.BackOut));
                }
                else
                {
                    Go.to(charButtons[i], 0.5f, new GoTweenConfig().localPosition(new Vector3(0, 143, 0), false).setEaseType(GoEaseType.BackOut));
                }
            }
            else
            {
                TweenAlpha.Begin(charButtons[i].gameObject, 0.5f, 0f);
            }

            if (GM.inst.state == GameState.Menu)
            {
                TweenAlpha.Begin(classStats[i].gameObject, 0.5f, 0f);
            }
            keys[i].enabled = false;
        }

        nameInput.uiInput.value = string.Empty;

        TweenAlpha.Begin(buttons, 0.5f, 1f);

        if (classDescriptionPanel != null)
        {
            TweenAlpha.Begin(classDescriptionPanel.cachedGameObject, 0.25f, 0f).delay = 0f;
        }

        if (topHeading != null)
        {
            TweenAlpha.Begin(topHeading.cachedGameObject, 0.25f, 0f).delay = 0f;
        }

        closeButtonCreate.SetActive(false);

        SetHeading();
    }

    public void Begin()
    {
        // The name is uppercased, trimmed and written back to the input before the word check, so
        // the stored name is exactly the text that was checked.
        nameInput.uiInput.value = nameInput.uiInput.value.ToUpper().Trim();
        BadWordResult badMemessage = GM.inst.CheckParagraph_New(nameInput.uiInput.value);
        // Any result other than OK shows that error for three seconds and saves nothing.
        if (badMemessage == BadWordResult.OK)
        {
			// A joiner's temporary character gets the class, the name and the joiner's controller.
			// It is saved to disk only in the menu, and the screen hides before the co-op spawning
			// flag is cleared.
			if (GM.inst.spawningLocalCoOpPlayer)
			{				
				if(tempChar != null)
				{
					tempChar.SetClass(selectedClass);
					tempChar.name = nameInput.uiInput.value;
					tempChar.controllerID = GM.inst.spawningLocalCoOpID;
                    if (GM.inst.state == GameState.Menu)
                    {
                        currentUser.Save_Characters();
                    }
					Show(false);
					GM.inst.spawningLocalCoOpPlayer = false;
				}
				else
				{
					Debug.LogError("Missing tempChar!");
				}
			}
			else // Normal Player
			{
				// The main character is named, given its class and saved. When switching is set,
				// it is also spawned at the stored swap position and rotation.
				GM.theCharacter.name = nameInput.uiInput.value;
				GM.theCharacter.SetClass(selectedClass);
				currentUser.Save_Characters();
				Show(false);
                UIControllerDisplay.inst(0).HideDisplay();
				if(switching)
				{
                    UIControllerDisplay.inst(0).cachedChar = null;
                    NM.inst.InstantiateCharacter(GM.theCharacter.prefabName, swapPos, swapQuart, IC.inst.masterID, GM.theCharacter.charID);
				}
			}
        }
        else
        {
            UIInputErrorMessage.inst.ShowError(badMemessage, 3f);
        }
    }

    /// <summary>
    /// Throttled to one request per second: at Time.time 10.2, nextSpawn becomes 11.2, and requests
    /// before then are ignored. The input mode is read before the default ID changes and written
    /// back onto GM.theCharacter afterwards. A character with class None goes to class selection,
    /// while any other is loaded and also spawned when switching.
    /// </summary>
    public void SelectCharacterToLoad(int index)
    {
        if (nextSpawn < Time.time)
        {
            nextSpawn = Time.time + 1;
            GM.theCharacters.Clear();
			
			
			InputMode cachedInput = GM.theCharacter.inputMode;
			GM.theCharacter.controllerID = -1;
			currentUser.s.defaultCharacterID = index;
			GM.theCharacter.controllerID = IC.inst.masterID;
			GM.theCharacter.inputMode = cachedInput;
			GM.theCharacter.cameraID = 0;
            
            if (GM.theCharacter.charClass == Classes.None)
            {
                ResetButtons();
            }
            else if(!switching)
            {
                Show(false);
                UIControllerDisplay.inst(0).HideDisplay();
            }
            else
            {
                Show(false);
                UIControllerDisplay.inst(0).HideDisplay();
                UIControllerDisplay.inst(0).cachedChar = null;
                NM.inst.InstantiateCharacter(GM.theCharacter.prefabName, swapPos, swapQuart, IC.inst.masterID, GM.theCharacter.charID);
            }
        }
    }

    /// <summary>
    /// Ignored until isOpen is set, and throttled like the menu version. It binds the chosen
    /// character to the joiner's controller, ends co-op spawning and hides the screen.
    /// </summary>
    public void SelectCharacterToLoad_Game(Character c)
    {
		if (!isOpen)
		{
			return;
		}
        if (nextSpawn < Time.time)
        {
            nextSpawn = Time.time + 1;
            c.controllerID = GM.inst.spawningLocalCoOpID;
            GM.inst.spawningLocalCoOpPlayer = false;
            Show(false);
        }
    }

    public void CreateNewCharacter()
    {		
		// For the main player, GM.theCharacters is cleared when switching, and the current
		// character is unbound. A new character is then created on the master controller with the
		// screen's camera slot and input mode, and defaultCharacterID points at its list index.
		if (!GM.inst.spawningLocalCoOpPlayer)
        {
            if (switching)
            {
                GM.theCharacters.Clear();
            }
            // Assign the characters ID to be used later when spawning
            GM.theCharacter.controllerID = -1;
			Character newchar = currentUser.CreateCharacter();
			newchar.cameraID = cachedID;
			newchar.controllerID = IC.inst.masterID;
			newchar.inputMode = inputMode;
            currentUser.s.defaultCharacterID = currentUser.characters.IndexOf(newchar);
            Debug.LogError("Made new character. Defualt character id is now: " + currentUser.s.defaultCharacterID);
        }
		else
		{			
			// A joiner reuses a lone character of class None as its temporary character, and
			// otherwise gets a fresh one. Either way it is set to camera 1, the joiner's
			// controller and controller input.
			if (currentUser.characters.Count == 1 && currentUser.characters[0].charClass == Classes.None)
			{
				tempChar = currentUser.characters[0];
			}
			else
			{
				tempChar = currentUser.CreateCharacter();
			}
			tempChar.cameraID = 1;
			tempChar.controllerID = GM.inst.spawningLocalCoOpID;
			tempChar.inputMode = InputMode.Controller;
            Debug.LogError("Made new character In Game.");
        }
        

        ResetButtons();
    }

    /// <summary>
    /// The id is an index into the user's character list. The default ID is clamped into the
    /// shrunken list: with three characters and default 2, deleting index 0 leaves two, so the
    /// default becomes 1. An empty list clamps it to 0. The widgets are then repopulated and
    /// resized with the same width rule as ShowNow.
    /// </summary>
    public void DeleteCharacter(int id)
    {
		InputMode cachedInput = GM.theCharacter.inputMode;
		bool cachedCharWasDeleted = GM.theCharacter == currentUser.characters[id];
        currentUser.characters.RemoveAt(id);
        ShiftThumbnailsAfterDelete(id);
        currentUser.s.defaultCharacterID = Mathf.Clamp(currentUser.s.defaultCharacterID, 0, Mathf.Max(0, currentUser.characters.Count - 1));
        if (GM.inst.state == GameState.Menu)
        {
            PopulateSelectCharacter();
        }
		else
		{
			PopulateSelectCharacter_InGame();
		}
        int newWidth = Mathf.Max(410, Mathf.Clamp(currentUser.characters.Count + 1, 1, 6) * 155 + 59);
        int newHeight = 202;
        if (currentUser.characters.Count + 1 > 6)
        {
            newHeight = 413;
        }
        ResizeBack(newWidth, newHeight);
		// The saved input mode is restored to GM.theCharacter only when the deleted entry was that
		// character.
		if(cachedCharWasDeleted)
		{
			GM.theCharacter.inputMode = cachedInput;
		}
		inputMode = cachedInput;
    }

    /// <summary>
    /// Keeps thumbnail keys in line with list indexes after a removal. For example, with keys 0 to
    /// 3 and index 1 deleted, key 1 is removed, 2 moves to 1, and 3 moves to 2. Ascending order
    /// frees each target key before it is written, and ToList takes a snapshot because the
    /// dictionary changes inside the loop.
    /// </summary>
    private void ShiftThumbnailsAfterDelete(int id)
    {
        currentUser.characterThumbs.Remove(id);
        foreach (int key in currentUser.characterThumbs.Keys.Where(k => k > id).OrderBy(k => k).ToList())
        {
            currentUser.characterThumbs[key - 1] = currentUser.characterThumbs[key];
            currentUser.characterThumbs.Remove(key);
        }
    }

    /// <summary>
    /// Tweens the background over a quarter second. In the menu, to is the width. In game, to is
    /// the height, the width is fixed at 160 and the height argument is unused.
    /// </summary>
    public void ResizeBack(int to, int height = 202)
    {
        if (GM.inst.state == GameState.Menu)
        {
            TweenWidth.Begin(background, 0.25f, to);
            TweenHeight.Begin(background, 0.25f, height);
        }
        else
        {
            TweenHeight.Begin(background, 0.25f, to);
            TweenWidth.Begin(background, 0.25f, 160);
        }
    }
}
