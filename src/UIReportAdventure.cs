/*
 * Runs the adventure report dialog, opened from the pause menu through pauseMenu or, with
 * pauseMenu unset, from the game over panel, and returns focus to whichever it came from.
 * OnClickedReport uppercases and trims the description, rejects profanity, closes the dialog and
 * posts the adventure, user, chosen category and text as a form. SendAdventureReport_Complete
 * shows the outcome, stores the category on the adventure's rating and re-enables the character
 * input the send turned off. GamepadManager.blockBack stays set while the dialog is open.
 */
using UnityEngine;

public class UIReportAdventure : MonoBehaviour 
{
	public static UIReportAdventure inst;
	
	public GameObject root;
	public UIContainer container;
	
	/// <summary>
	/// Set by the opener when the report comes from the pause menu; Show(false) clears it.
	/// </summary>
	public UIPauseMenu pauseMenu;
	
	public UIInputData reportDescField;
	public UIControllerKeys reportButton;
	public UIControllerKeys cancelKey;
	public UIControllerKeys descriptionKey;

	public UIToggle[] reportItems;
	public GameObject[] reportDefinitions;
	
	bool isOpen;
	
	void Awake()
	{
		inst = this;
	}
	
	public void Show(bool state)
	{
		NGUITools.SetActive(root, state);
		GamepadManager.inst.blockBack = state;
		
		if(state)
		{
			// From the pause menu, the container is bound to the controllerID of the character
			// that paused.
			if(pauseMenu != null)
				GamepadManager.inst.SetUIContainer(pauseMenu.cachedCharacter.rpgCharacter.controllerID, container, false, false, true);
			else
				GamepadManager.inst.SetUIContainer(container, false);
			// The description always starts empty; nothing is prefilled from the rating.
			reportDescField.uiInput.value = string.Empty;
		}
		else
		{
			if(pauseMenu != null)
			{
				// Reopens the pause menu for the same character, then clears pauseMenu so a later
				// close without it falls back to the game over panel.
				pauseMenu.Toggle(true, pauseMenu.cachedCharacter);
				pauseMenu.usingQuit = false;
				pauseMenu = null;
			}
			else
				GamepadManager.inst.SetUIContainer(UIGameOverPanel.inst.container, false);
		}
		isOpen = state;
	}
	
	public void OnGainedContainerFocus()
	{
		container.SetCurrentControl(container.defaultControl);
	}
	
	public int GetReportID()
	{
		// The first checked category wins; -1 means none is chosen, which stops the report from
		// being sent.
		for(int i = 0; i < reportItems.Length; i++)
		{
			if(reportItems[i].value)
				return i;
		}
		
		return -1;
	}

	public void OnClickedReport()
	{	
		// Trim white space
		reportDescField.uiInput.value = reportDescField.uiInput.value.ToUpper().Trim();
		
		BadWordResult badWord = GM.inst.CheckParagraph_New(reportDescField.uiInput.value, 10, true);
		if(badWord == BadWordResult.OK) // Check if no profanity
		{
			Show(false);
			
			int reportID = GetReportID();
			
			// Without an adventure or a category only a message is shown and character input is
			// not turned off.
			if(AdventureManager.inst.currentAdventure != null && reportID > -1)
			{
				// Input is turned back on by SendAdventureReport_Complete on success and on
				// failure.
				if(GM.theCharacter.controller != null)
					GM.theCharacter.controller.isReady = false;
				
				GM.inst.ShowMessage("SENDING REPORT, PLEASE WAIT...", 0, 0f, false);
				WWWForm form = new WWWForm();
				
				form.AddField("id", AdventureManager.inst.currentAdventure.id);
				form.AddField("creatorid", AdventureManager.inst.currentAdventure.creatorid);
				form.AddField("creator", AdventureManager.inst.currentAdventure.creator);
				form.AddField("adventure", AdventureManager.inst.currentAdventure.name);
				form.AddField("v", (int)AdventureManager.inst.currentAdventure.version);
				form.AddField("gv", GM.version.ToString());
				form.AddField("userid", UserManager.master.identifier);
				form.AddField("user", UserManager.master.s.playername);
				form.AddField("reportid", reportID);
				form.AddField("desc", reportDescField.uiInput.value);
				
				CoroutineHandler.DataConnection(form, "http://adventures.example/feedback/adventure_report.php", SendAdventureReport_Complete);
			}
			else
				GM.inst.ShowMessage("NO ADVENTURE TO REPORT", 0, 2f, true);
		}
		else
			UIInputErrorMessage.inst.ShowError(badWord, 3f);
	}
	
	public void ConfirmedReportError(bool state)
	{
		// The state argument is ignored; gamepad focus always returns to this dialog's container.
		GamepadManager.inst.SetUIContainer(container, false);
	}	
	
	// ====================================================================================
	public void SendAdventureReport_Complete(string data, bool success)
	{	
		if(!success)
		{
			uTools.Log("FAILED TO REPORT ADVENTURE: " + data, Color.red);
			GM.inst.ShowMessage("FAILED TO REPORT ADVENTURE, PLEASE TRY AGAIN...", 0, 2f, true);
		}
		else
		{
			GM.inst.ShowMessage("REPORTED!", 0, 2f, true);
			
			// An existing rating for the adventure gets the category; when none is found a new one
			// with this id is built and given it.
			AdventureRatings rating = AdventureManager.inst.ratings.Find(p=> p.id == AdventureManager.inst.currentAdventure.id );
			
			if(rating == null)
			{
				rating = new AdventureRatings();
				rating.id = AdventureManager.inst.currentAdventure.id;
			}
			
			if(rating != null)
			{
				// GetReportID reads the toggles again at completion time.
				rating.current_report = GetReportID();
			}
		}
		
		if(GM.theCharacter.controller != null)
			GM.theCharacter.controller.isReady = true;
	}
	// ====================================================================================
	
	public void OnClickedCancel()
	{
		Show(false);	
	}

	public void OnB()
	{
		OnClickedCancel();
	}
}
