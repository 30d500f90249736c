/*
 * Drives the campaign editor menu. Toggle opens it by claiming the back button, focusing the
 * container and rebuilding the campaign buttons, and closes it by saving the details form before
 * deselecting the campaign. LoadCampaignDetails fills that form for
 * CampaignManager.inst.currentCampaign, prunes adventure ids with no local match and ticks the
 * stored difficulty. The difficulty handlers and UpdateCurrentCampaign write back into that same
 * shared campaign. Every frame Update re-scores the publish checklist, and OnB backs out of the
 * picker first, then the details form, then the menu.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIPanelLoadCampaignMenu : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it holds the most recently awoken panel and stays null until one has
    /// awoken.
    /// </summary>
    public static UIPanelLoadCampaignMenu inst;
    public UIContainer container;

    public 			UIControllerKeys 	firstCampaignButton;

    public 			UIControllerKeys 	publishButton;
    public 			UILabel 			publishButtonLabel;
    public 			UISprite 			checkListPublish;
    public 			UISprite 			checkListMinAdventures;
    public 			UISprite 			checkListMinDescription;
    public 			UISprite 			checkListDiff;

    public GameObject noCampaignsMessage;
    public UIScrollView draggablePanel;
    public					GameObject[] 		hideOutsideEditor;
    public UIInputData adventureID;
    public GameObject root;

    [InspectorNote("First CAMPAIGN", "")]
    public bool noteFirst;
    public GameObject firstPlayRoot;
    public GameObject firstPlayButton;
    public GameObject firstPlayMessage;
    public 			UIControllerKeys 	firstPlayKey;

    [InspectorNote("Add Campaign UI", "")]
    public bool noteAddUI;
    public GameObject rootAddCampaignButton;
    public 			UIControllerKeys 	rootAddCampaignKey;
    public GameObject rootAddCampaign;
    public 			UIControllerKeys 	rootCapaignNameKey;
    public UIInputData campaignAddName;

    [InspectorNote("Campaign Details UI", "")]
    public bool noteCampaignDetails;
    public GameObject campaignDetails;
    public 			UIControllerKeys	campaignDetailsNameKey;
    public UIInputData campaignDetailsName;
    public UIInputData campaignDetailsAuthor;
    public UIInputData campaignDetailsDescription;
    public GameObject[] difficultyCheckmarks;

    [InspectorNote("Scroll UI", "")]
    public bool noteScroll;
    public UIScrollView gridScroll;
    public GameObject grid;

    [InspectorNote("Add Adventure UI", "")]
    public bool noteAddAdventureUI;
    public UIControllerKeys addAdventureButton;
    public UIAdventurePicker adventurePicker;

    /// <summary>
    /// True between Toggle(true) and Toggle(false), though OnSetContainerFocus also clears it
    /// without closing the panel.
    /// </summary>
    public bool isOpen = false;
    /// <summary>
    /// One-shot flag: when set, the next OnSetContainerFocus call clears it and returns without
    /// closing the details form.
    /// </summary>
    public bool skipFromDelete = false;

    public List<UIButtonLoadCampaign> campaignButtons = new List<UIButtonLoadCampaign>();
    private List<GameObject> spawnedObjects = new List<GameObject>();
    /// <summary>
    /// Set by PoplateCampaignAdventureList to whether any adventure survived pruning, and Update
    /// also requires it before showing the publish button.
    /// </summary>
    public bool okToPublish = true;
    /// <summary>
    /// Five fixed slots where slot i shows adventures[i], and the add button is disabled once five
    /// are listed.
    /// </summary>
    public UIButtonCampaignAdventure[] campaignAdventureList = new UIButtonCampaignAdventure[5];

    // Unity
    void Awake()
    {
        inst = this;
    }

    void OnEnable()
    {
        // Hides the name entry before Open rebuilds the list, so the menu reopens in its
        // add-button state.
        CloseShowNewCampaign();
        Open();
    }


    void Update()
    {
        // Re-checked each frame so the checklist follows edits in the detail inputs, and nothing
        // is checked while no campaign is selected.
        if( CampaignManager.inst.currentCampaign != null )
        {
            // Description
            bool descriptionOk = campaignDetailsDescription.isValid && campaignDetailsAuthor.isValid && campaignDetailsName.isValid;
            checkListMinDescription.spriteName = descriptionOk ? "icon_Tick" : "icon_Cross";

            // Diff
            bool diffOk = CampaignManager.inst.currentCampaign.diff > -1;
            checkListDiff.spriteName = diffOk ? "icon_Tick" : "icon_Cross";

            // Min Adventures
            bool adventuresOk = CampaignManager.inst.currentCampaign.adventures.Count > 1 && okToPublish;

            if( CampaignManager.inst.currentCampaign.adventures != null )
            {
                checkListMinAdventures.spriteName = CampaignManager.inst.currentCampaign.adventures.Count > 1 ? "icon_Tick" : "icon_Cross";
            }
            else
            {
                checkListMinAdventures.spriteName = "icon_Cross";
            }

            // Update Publish/Update Button Label
            publishButtonLabel.text = CampaignManager.inst.currentCampaign.state == AdventureState.UNPUBLISHED ? "PUBLISH CAMPAIGN" : "RE-PUBLISH CAMPAIGN";

            // Publish stays hidden until the description, difficulty and adventure checks all
            // pass.
            publishButton.gameObject.SetActive( adventuresOk && diffOk && descriptionOk );
        }
    }

    /// <summary>
    /// Handles a back press from the innermost layer outward: an open adventure picker first, then
    /// an open details form, and only then the whole menu.
    /// </summary>
    public void OnB()
    {
        // Check if the editor is open, if it is go back
        if( adventurePicker.gameObject.activeInHierarchy )
        {
            CloseAAdventurePicker();
            Debug.Log( "Closing adventure picker" );

            return;
        }

        if( CampaignManager.inst.currentCampaign != null && campaignDetails.activeInHierarchy )
        {
            CloseCampaignDetails();
            Debug.Log( "Closing campaign details" );

            return;
        }

        // Toggle(true) set blockBack, so this branch is the menu's own back press: it clears the
        // flag and hands the back on to the gamepad manager.
        if( GamepadManager.inst.blockBack )
        {
            LevelManager.inst.currentEditMode = EditModes.None;
            GamepadManager.inst.blockBack = false;
            GamepadManager.inst.ProcessBack( GM.theCharacter.controllerID, true );
            Debug.Log( "Closing campaign menu" );
        }
    }

    // Utility

    IEnumerator PopulateNow()
	{
        // Rebuilds the campaign buttons from localCampaigns, which is first sorted in place by
        // name.
        NGUITools.SetActive( noCampaignsMessage, CampaignManager.inst.localCampaigns.Count == 0 );

		if( CampaignManager.inst.localCampaigns.Count > 0 )
		{
			CampaignManager.inst.localCampaigns.Sort( CampaignManager.inst.SortName );
		}

		int index = 0;
		Campaign c = null;

        for( int i = 0; i < CampaignManager.inst.localCampaigns.Count; i++ )
        {
			c = CampaignManager.inst.localCampaigns[i];

			// Existing buttons are reused in order, so with three buttons and five campaigns,
			// buttons 0 to 2 are repopulated and two clones are appended.
			if( i < campaignButtons.Count )
			{
				campaignButtons[i].Populate( c, i );
			}
			else
			{
				// Clones the first button as a template, so campaignButtons must already hold one,
				// and chains the clone below the current last button for up/down navigation.
				GameObject g = NGUITools.AddChild( grid, campaignButtons[0].gameObject );
                UIButtonLoadCampaign button = g.GetComponent<UIButtonLoadCampaign>();
				button.Populate( c, i );

				button.keys.selectOnUp = campaignButtons[campaignButtons.Count - 1].keys;
				campaignButtons[campaignButtons.Count - 1].keys.selectOnDown = button.keys;

				campaignButtons.Add( button );
			}

			index++;
        }

		// Buttons past the campaign count are closed rather than destroyed, so a longer list later
		// can reuse them.
		if( index < campaignButtons.Count )
		{
			for( int i = index; i < campaignButtons.Count; i++ )
			{
				campaignButtons[i].Close();
			}
		}

		// Waits one frame so the scroll reset runs after this frame's changes to the grid.
		yield return null;

		gridScroll.verticalScrollBar.value = 0;
        gridScroll.UpdateScrollbars();
    }

    public void Open()
    {
        Toggle( true );

        // The flag is cleared at once, so the intro message appears only on the first open.
        if( UserManager.master.s.showFirstCampaigns )
        {
            UserManager.master.s.showFirstCampaigns = false;

            firstPlayButton.SetActive( false );
            firstPlayMessage.SetActive( true );
            firstPlayRoot.SetActive( true );

            StartCoroutine( ShowFirstPlayButton() );
        }
    }

    /// <summary>
    /// Shows the intro message for five seconds, then swaps it for the play button and focuses that
    /// key.
    /// </summary>
    IEnumerator ShowFirstPlayButton()
    {
        yield return new WaitForSeconds( 5f );

        firstPlayMessage.SetActive( false );
        firstPlayButton.SetActive( true );

        container.SetCurrentControl( firstPlayKey );
    }

    public void OnClickedContinue()
    {
        // Dismisses the first-play intro and moves focus to the add-campaign button.
        firstPlayRoot.SetActive( false );

        container.SetCurrentControl( rootAddCampaignKey );
    }

    public void Close()
    {
        Toggle( false );
    }

    public void Toggle( bool state )
    {
        // Claiming back while open is what lets the last branch of OnB recognise the menu's own
        // back press.
        GamepadManager.inst.blockBack = state;

        if( state )
        {
            GamepadManager.inst.SetUIContainer( container, true );

            PopulateCampaignList();
        }
        else
        {
            // Cleared after CloseCampaignDetails, so UpdateCurrentCampaign writes the fields back
            // before the campaign is deselected.
            CloseCampaignDetails();

            CampaignManager.inst.currentCampaign = null;
        }

        isOpen = state;
    }

    public void PopulateCampaignList()
    {
        StartCoroutine( PopulateNow() );
    }

    public void OnSetContainerFocus()
    {
        // Normally closes and saves the details form, unless skipFromDelete asks to skip this one
        // call.
        if( skipFromDelete )
        {
            skipFromDelete = false;
            return;
        }

        CloseCampaignDetails();

        isOpen = false;
    }

    public void ShowAddNewCampaign()
    {
        NGUITools.SetActive( rootAddCampaignButton, false );
        NGUITools.SetActive( rootAddCampaign, true );

        // Closed before currentCampaign is cleared, so pending edits are written to the old
        // campaign first.
        CloseCampaignDetails();

        UICamera.selectedObject = campaignAddName.uiInput.gameObject;
        container.SetCurrentControl( rootCapaignNameKey );

        CampaignManager.inst.currentCampaign = null;
    }

    public void CloseShowNewCampaign()
    {
        NGUITools.SetActive( rootAddCampaignButton, true );
        NGUITools.SetActive( rootAddCampaign, false );

        container.SetCurrentControl( rootAddCampaignKey );
    }

    public void AddNewCampaign()
    {
        // Invalid names do nothing, while a valid name is stored upper-cased, so 'my quest'
        // becomes 'MY QUEST', and the list is rebuilt.
        if( campaignAddName.isValid )
        {
            Campaign c = new Campaign();
            c.name = campaignAddName.uiInput.value.ToUpper();

            CampaignManager.inst.localCampaigns.Add( c );
            StartCoroutine( PopulateNow() );
            CloseShowNewCampaign();
        }
    }

    public void PoplateCampaignAdventureList()
    {
        Debug.LogError( "Before check: " + CampaignManager.inst.currentCampaign.adventures.Count );

        // Drops ids with no match in adventuresLocal, and i-- rechecks the index that RemoveAt
        // shifted; for [a, b, c] with b missing, index 1 is removed and c is checked next at index
        // 1.
        for( int i = 0; i < CampaignManager.inst.currentCampaign.adventures.Count; i++)
        {
            if( AdventureManager.inst.adventuresLocal.Find( p => p.id == CampaignManager.inst.currentCampaign.adventures[i] ) == null )
            {
                CampaignManager.inst.currentCampaign.adventures.RemoveAt( i );
                i--;
            }
        }

        Debug.LogError( "After check: " + CampaignManager.inst.currentCampaign.adventures.Count );

        // Zero adventures after pruning blocks publishing, whatever the other checks say.
        okToPublish = CampaignManager.inst.currentCampaign.adventures.Count > 0;

        // make all of the lists inactive
        for( int i = 0; i < campaignAdventureList.Length; i++)
        {
            campaignAdventureList[i].Close();
        }

        // populate the aventures that are in the list
        for( int i = 0; i < CampaignManager.inst.currentCampaign.adventures.Count; i++)
        {
            // All slots were closed above, so slots past the adventure count stay hidden.
            campaignAdventureList[i].Populate( CampaignManager.inst.currentCampaign.adventures[i], i );
        }

        // add adventures button disabling
        addAdventureButton.SetDisabled( CampaignManager.inst.currentCampaign.adventures.Count == 5 );

        checkListPublish.spriteName = okToPublish ? "icon_Tick" : "icon_Cross";
        checkListMinAdventures.spriteName = CampaignManager.inst.currentCampaign.adventures.Count > 1 ? "icon_Tick" : "icon_Cross";
    }

    public void LoadCampaignDetails()
    {
        if( CampaignManager.inst.currentCampaign != null )
        {
            campaignDetailsName.uiInput.value = CampaignManager.inst.currentCampaign.name;
            // The author field is filled from the player's name, not from the campaign's stored
            // creator.
            campaignDetailsAuthor.uiInput.value = UserManager.master.s.playername;
            campaignDetailsDescription.uiInput.value = CampaignManager.inst.currentCampaign.description;

            // Description
            if( campaignDetailsDescription.isValid )
            {
                checkListMinDescription.spriteName = "icon_Tick";
            }
            else
            {
                checkListMinDescription.spriteName = "icon_Cross";
            }

            PoplateCampaignAdventureList();

            // diff check list box
            if (CampaignManager.inst.currentCampaign.diff == (int)AdventureDifficulty.EASY)
            {
                OnSetCampaignDiffEasy ();
            }
            else if (CampaignManager.inst.currentCampaign.diff == (int)AdventureDifficulty.MEDIUM)
            {
                OnSetCampaignDiffMedium ();
            }
            else if (CampaignManager.inst.currentCampaign.diff == (int)AdventureDifficulty.HARD)
            {
                OnSetCampaignDiffHard ();
            }
			else if (CampaignManager.inst.currentCampaign.diff == (int)AdventureDifficulty.EXTREME)
			{
				OnSetCampaignDiffExtreme ();
			}
            else
            {
                difficultyCheckmarks [0].SetActive (false);
                difficultyCheckmarks [1].SetActive (false);
                difficultyCheckmarks [2].SetActive (false);
				difficultyCheckmarks [3].SetActive (false);
            }

            NGUITools.SetActive( campaignDetails, true );

            container.SetCurrentControl( campaignDetailsNameKey );
        }
    }

    public void CloseCampaignDetails()
    {
        // Writes back before hiding, so every path that closes the form also keeps its valid
        // edits.
        UpdateCurrentCampaign();

        NGUITools.SetActive( campaignDetails, false );

        // Focus moves back to the add button only under controller input.
        if( GM.theCharacter.inputMode == InputMode.Controller )
        {
            container.SetCurrentControl( rootAddCampaignKey );
        }
    }

    public void UpdateCurrentCampaign()
    {
        if( CampaignManager.inst.currentCampaign != null )
        {
            // Each field is copied only if its input is valid, so an invalid entry keeps the
            // stored value, and the campaigns are saved even when nothing changed.
            if( campaignDetailsDescription.isValid )
            {
                CampaignManager.inst.currentCampaign.description = campaignDetailsDescription.uiInput.value;
            }
            if( campaignDetailsAuthor.isValid )
            {
                CampaignManager.inst.currentCampaign.creator = campaignDetailsAuthor.uiInput.value;
            }
            if( campaignDetailsName.isValid )
            {
                CampaignManager.inst.currentCampaign.name = campaignDetailsName.uiInput.value;
            }
            
            CampaignManager.inst.SaveCampaigns_Local();
        }
    }

    public void OnSetCampaignDiffEasy()
    {
        // Checkmarks 0 to 3 stand for easy, medium, hard and extreme, and each handler shows one
        // and stores its difficulty, so currentCampaign must not be null.
        difficultyCheckmarks[0].SetActive( true );
        difficultyCheckmarks[1].SetActive( false );
        difficultyCheckmarks[2].SetActive( false );
		difficultyCheckmarks[3].SetActive( false );
        CampaignManager.inst.currentCampaign.diff = (int)AdventureDifficulty.EASY;
    }

    public void OnSetCampaignDiffMedium()
    {
        difficultyCheckmarks[0].SetActive( false );
        difficultyCheckmarks[1].SetActive( true );
        difficultyCheckmarks[2].SetActive( false );
		difficultyCheckmarks[3].SetActive( false );
        CampaignManager.inst.currentCampaign.diff = (int)AdventureDifficulty.MEDIUM;
    }

    public void OnSetCampaignDiffHard()
    {
        difficultyCheckmarks[0].SetActive( false );
        difficultyCheckmarks[1].SetActive( false );
        difficultyCheckmarks[2].SetActive( true );
		difficultyCheckmarks[3].SetActive( false );
        CampaignManager.inst.currentCampaign.diff = (int)AdventureDifficulty.HARD;
    }

	public void OnSetCampaignDiffExtreme()
	{
		difficultyCheckmarks[0].SetActive( false );
		difficultyCheckmarks[1].SetActive( false );
		difficultyCheckmarks[2].SetActive( false );
		difficultyCheckmarks[3].SetActive( true );
		CampaignManager.inst.currentCampaign.diff = (int)AdventureDifficulty.EXTREME;
	}

    public void ShowAdventurePicker()
    {
        adventurePicker.Toggle( true );
    }

    public void CloseAAdventurePicker()
    {
        UIAdventurePicker.inst.Toggle( false );

        // Focus returns to the add-adventure button once the picker closes.
        container.SetCurrentControl( addAdventureButton );
    }

    public void PublishCampaign()
    {
        // Publishing waits for the answer from the alert box, which arrives in OnPublishConfirm.
        UIAlertBox.inst.Populate( "ARE YOU SURE YOU WANT TO PUBLISH THIS CAMPAIGN?","NO", "YES", OnPublishConfirm, "IMPORTANT!" );
    }

    void OnPublishConfirm( bool ok )
    {
        // The campaign is checked again because closing the menu clears it, and that can happen
        // while the alert is open.
        if( ok && CampaignManager.inst.currentCampaign != null )
        {
            CampaignManager.inst.Publish_Campaign();
        }
    }
}
