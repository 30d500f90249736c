/*
 * Runs the adventure comment dialog. Show opens it, points gamepad navigation at its container and
 * prefills the text and chosen category from the current adventure's stored rating.
 * UICommentSetButtonState calls doUpdate every frame so the send button is enabled only for valid
 * text. OnClickedComment checks the text for profanity, closes the dialog and posts a form.
 * SendAdventureFeedback_Complete reports the result, records the comment on the rating and
 * re-enables the character input that the send turned off.
 */
using UnityEngine;

public class UICommentAdventure : MonoBehaviour 
{
	public static UICommentAdventure inst;
	
	public GameObject root;
	public UIContainer container;
	
	public UIInputData reportDescField;
	public UIControllerKeys reportButton;
	public UIControllerKeys[] downRouteKeys;
	public UIControllerKeys cancelKey;

	public UIToggle[] reportItems;
	
	bool isOpen;
	
	void Awake()
	{
		inst = this;
	}
	
	public void Show(bool state)
	{
		NGUITools.SetActive(root, state);
		
		// Opening takes gamepad focus; closing always hands it to the game over panel's container,
		// whichever panel opened this dialog.
		if(state)
		{
			GamepadManager.inst.SetUIContainer(container, false);
			
			// Prefill happens only when a rating exists; otherwise the field is cleared so text
			// from an earlier adventure does not carry over.
			if(AdventureManager.inst.currentAdventure != null && AdventureManager.inst.currentAdventure.rating != null)
			{
				reportDescField.uiInput.value = AdventureManager.inst.currentAdventure.rating.comment;
				SetReportID(AdventureManager.inst.currentAdventure.rating.commentID);
			}
			else
				reportDescField.uiInput.value = string.Empty;
		}
		else
			GamepadManager.inst.SetUIContainer(UIGameOverPanel.inst.container, false);
		
		isOpen = state;
	}
	
	public void OnGainedContainerFocus()
	{
		container.SetCurrentControl(container.defaultControl);
	}
	
	public void doUpdate()
	{
		// With invalid text the report button is disabled and every down-route key moves down to
		// cancel instead, so gamepad navigation never lands on the disabled button.
		reportButton.SetDisabled( !reportDescField.isValid );
		
		for(int i = 0; i < downRouteKeys.Length; i++)
		{
			downRouteKeys[i].selectOnDown = reportDescField.isValid ? reportButton : cancelKey;	
		}
	}
	
	void SetReportID(int id)
	{
		// A negative id means no category was saved, so the toggles are left as they are; an id at
		// or past reportItems.Length would throw.
		if(id < 0) return;
		
		reportItems[id].value = true;
	}
	
	public int GetReportID()
	{
		// Returns the index of the first toggle that is on, e.g. 2 when only the third is set, or
		// -1 when none is.
		for(int i = 0; i < reportItems.Length; i++)
		{
			if(reportItems[i].value)
				return i;
		}
		
		return -1;
	}
	
	// ====================================================================================

	public void OnClickedComment()
	{	
		// Trim white space
		reportDescField.uiInput.value = reportDescField.uiInput.value.ToUpper().Trim();
		
		// The text was uppercased and trimmed just before this check, so the checked, sent and
		// stored comment is that uppercased form.
		BadWordResult badWord = GM.inst.CheckParagraph_New(reportDescField.uiInput.value, 10, true);
		if(badWord == BadWordResult.OK) // Check if no profanity
		{
			Show(false);
			
			int reportID = GetReportID();
			
			// Sending needs both an adventure and a chosen category; when either is missing only a
			// message is shown and character input is left enabled.
			if(AdventureManager.inst.currentAdventure != null && reportID > -1)
			{
				// Character input stays off until SendAdventureFeedback_Complete turns it back on,
				// which it does on success and on failure.
				if(GM.theCharacter.controller != null)
					GM.theCharacter.controller.isReady = false;
				
				GM.inst.ShowMessage("SENDING COMMENT, PLEASE WAIT...", 0, 0f, false);
				WWWForm form = new WWWForm();
				
				form.AddField("id", AdventureManager.inst.currentAdventure.id);
				form.AddField("creatorid", AdventureManager.inst.currentAdventure.creatorid);
				form.AddField("creator", AdventureManager.inst.currentAdventure.creator);
				form.AddField("adventure", AdventureManager.inst.currentAdventure.name);
				form.AddField("v", (int)AdventureManager.inst.currentAdventure.version);
				form.AddField("gv", GM.version.ToString());
				form.AddField("userid", UserManager.master.identifier);
				form.AddField("user", UserManager.master.s.playername);
				form.AddField("commentid", reportID);
				form.AddField("comment", reportDescField.uiInput.value);
				form.AddField("iscreator", 0);
				form.AddField("isreplyto", -1);
				
				CoroutineHandler.DataConnection(form, "http://adventures.example/feedback/adventure_feedback.php", SendAdventureFeedback_Complete);
			}
			else
				GM.inst.ShowMessage("NO ADVENTURE TO COMMENT ON", 0, 2f, true);
		}
		else
			UIInputErrorMessage.inst.ShowError(badWord, 3f);
	}
	
	public void SendAdventureFeedback_Complete(string data, bool success)
	{	
		if(!success)
		{
			uTools.Log("FAILED TO COMMENT ON ADVENTURE: " + data, Color.red);
			GM.inst.ShowMessage("FAILED TO SEND COMMENT, PLEASE TRY AGAIN...", 0, 2f, true);
		}
		else
		{
			Debug.Log("Data: " + data);
			GM.inst.ShowMessage("COMMENT SENT!", 0, 2f, true);
			
			// Looks up the stored rating for the current adventure; when none is found a fresh one
			// carrying this id is built and given the comment.
			AdventureRatings rating = AdventureManager.inst.ratings.Find(p=> p.id == AdventureManager.inst.currentAdventure.id );
			
			if(rating == null)
			{
				rating = new AdventureRatings();
				rating.id = AdventureManager.inst.currentAdventure.id;
			}
			
			if(rating != null)
			{
				// The category is read from the toggles again at completion time rather than kept
				// from the send.
				rating.commentID = GetReportID();
				rating.comment = reportDescField.uiInput.value.ToUpper();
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
