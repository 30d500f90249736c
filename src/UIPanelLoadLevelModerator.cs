/*
 * Runs a moderation browser that asks a server for a page of adventure records in the chosen
 * category and shows them as a list of row buttons. Each public Populate_* entry point sets the
 * category and resets to the first page, then Populate_List posts a "retrievelist" form and
 * PopulateList_Complete handles the asynchronous reply. The reply is read as JSON into
 * AdventureModStub records, which fill the existing rows in order, with new rows added when needed
 * and leftover rows blanked. currentType, currentPage and currentQuantity are shared state:
 * UpdateButtons reads them to write the results label and to enable the paging buttons, and PageUp
 * and PageDown change currentPage before requesting again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

public class UIPanelLoadLevelModerator : MonoBehaviour
{
	
	/// <summary>
	/// Each value is sent as the integer "type" field and is also used by UpdateCheckBoxes as an
	/// index into checkboxes, so the checkbox array order has to follow these numbers.
	/// </summary>
	public enum ModType : int
	{
		RepOC = 0,
		RepEX = 1,
		RepCP = 2,
		VoteOC = 3,
		VoteEX = 4,
		VoteCO = 5,
		VotePT = 6,
		VoteOK = 7,
		Newest = 8,
		Creator = 9,
		Adventure = 10,
		Review = 11,
		VoteMine = 12
    };

    /// <summary>
    /// Set in Awake, so it refers to the most recently awoken instance.
    /// </summary>
    public static UIPanelLoadLevelModerator inst;

	public UIContainer container;

	public UIScrollView scrollView;

	public UIButtonLoadLevelModerator prefabLoadButton;

	public UIControllerKeys cancelButton;

    public UIControllerKeys buttonPageUp;
    public UIControllerKeys buttonPageDown;

    public UILabel resultsLabel;

	private List<GameObject> spawnedObjects = new List<GameObject>();
	/// <summary>
	/// Grows when a reply has more records than rows; added rows are clones of buttonList[0], so at
	/// least one row must exist before such a reply arrives.
	/// </summary>
	public List<UIButtonLoadLevelModerator> buttonList = new List<UIButtonLoadLevelModerator>();

	
	public ModType currentType = ModType.Newest;
	/// <summary>
	/// Zero-based page index; the server is always asked for pages of 25.
	/// </summary>
	public int currentPage;
	/// <summary>
	/// Number of records in the last reply; a value of exactly 25 is what lets PageUp advance.
	/// </summary>
	public int currentQuantity = 25;

    public GameObject[] checkboxes;
    public GameObject grid;

    public UIScrollView draggablePanel;

    public UIInputData adventureName;
    public UIInputData creatorName;
	
	private void Awake()
	{
		inst = this;
	}
	
	/// <summary>
	/// Starting with no rows and a quantity of 0 makes the label read "NO RESULTS" and disables
	/// Page Up until a list is requested; gamepad focus is moved to this panel's container only if
	/// it isn't there already.
	/// </summary>
	private void OnEnable ()
	{
        ClearList();
        currentQuantity = 0;
        UpdateButtons();

        if (GamepadManager.inst.GetUIContainer(IC.inst.masterID) != container)
		{
			GamepadManager.inst.SetUIContainer(container);
		}
	}

    void UpdateButtons()
    {
        // Rows are numbered from 1, so page 2 starts at 51; endCount adds the current row count to
        // that start.
        int startCount = (currentPage * 25) + 1;
        int endCount = startCount + currentQuantity;

        if (currentQuantity > 0)
        {
            resultsLabel.text = string.Format("[999999]RESULTS [ffffff]{0} [999999]TO [ffffff]{1} ", startCount, endCount);
        }
        else
        {
            resultsLabel.text = "[999999]NO RESULTS";
        }

        // A short page is treated as the last one, so forward paging is only offered after a full
        // page of 25.
        if (currentQuantity < 25)
            buttonPageUp.SetDisabled(true);
        else
            buttonPageUp.SetDisabled(false);

        if (currentPage == 0)
            buttonPageDown.SetDisabled(true);
        else
            buttonPageDown.SetDisabled(false);

        // Scrolls back to the top so a new page is not shown partway down.
        scrollView.verticalScrollBar.value = 0;
        scrollView.UpdateScrollbars();
    }

    void UpdateCheckBoxes()
    {
        // Only the checkbox whose index equals the current category is shown; null entries are
        // skipped, so categories without a checkbox can leave gaps.
        for (int i = 0; i < checkboxes.Length; i++)
        {
            if (checkboxes[i] != null)
                checkboxes[i].SetActive(i == (int)currentType);
        }
    }

    /// <summary>
    /// Every category switch goes back to page 0 so that an old page number is not carried over.
    /// </summary>
    public void Populate_Newest()
    {
        currentType = ModType.Newest;
        currentPage = 0;
        Populate_List();
    }

    public void Populate_ModVotes_Offensive()
    {
        currentType = ModType.VoteOC;
        currentPage = 0;
        Populate_List();
    }

    public void Populate_ModVotes_Exploit()
    {
        currentType = ModType.VoteEX;
        currentPage = 0;
        Populate_List();
    }

    public void Populate_ModVotes_Complete()
    {
        currentType = ModType.VoteCO;
        currentPage = 0;
        Populate_List();
    }

    public void Populate_ModVotes_Pointless()
    {
        currentType = ModType.VotePT;
        currentPage = 0;
        Populate_List();
    }

    public void Populate_ModVotes_OK()
    {
        currentType = ModType.VoteOK;
        currentPage = 0;
        Populate_List();
    }

    public void Populate_ModVotes_MINE()
    {
        currentType = ModType.VoteMine;
        currentPage = 0;
        Populate_List();
    }


    public void Populate_Reported_Offensive()
    {
        currentType = ModType.RepOC;
        currentPage = 0;
        Populate_List();
    }

    public void Populate_Reported_Exploit()
    {
        currentType = ModType.RepEX;
        currentPage = 0;
        Populate_List();
    }

    public void Populate_Reported_Complete()
    {
        currentType = ModType.RepCP;
        currentPage = 0;
        Populate_List();
    }


    public void Populate_Review()
    {
        currentType = ModType.Review;
        currentPage = 0;
        Populate_List();
    }

	/// <summary>
	/// Calls Populate on every row with a null record while keeping its index; rows left over after
	/// a reply are instead given index -1.
	/// </summary>
	private void ClearList()
	{
		for (int i = 0; i < buttonList.Count; i++)
		{
			buttonList[i].Populate(i, null);
		}
	}

	/// <summary>
	/// On page 0 the page stays at 0, but the list is still requested again.
	/// </summary>
	public void PageDown()
	{
        if (currentPage > 0)
            currentPage--;

        Populate_List();
	}
	
	/// <summary>
	/// Does nothing unless the last reply filled a whole page.
	/// </summary>
	public void PageUp()
	{
        if (currentQuantity == 25)
        {
            currentPage++;

            Populate_List();
        }
	}

    /// <summary>
    /// The label and paging buttons are refreshed here with the previous row count and again in
    /// PopulateList_Complete once the reply arrives. The search text is only sent for the Creator
    /// and Adventure categories, so paging through a search sends the current input text again.
    /// </summary>
    public void Populate_List()
    {
        GM.inst.ShowMessage("PLEASE WAIT...");
        ClearList();
        UpdateButtons();
        UpdateCheckBoxes();

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("action", "retrievelist");
        if (currentType == ModType.Creator)
            wwwForm.AddField("search", creatorName.uiInput.value);
        else if (currentType == ModType.Adventure)
            wwwForm.AddField("search", adventureName.uiInput.value);
        wwwForm.AddField("type", (int)currentType);
        wwwForm.AddField("page", currentPage);
        wwwForm.AddField("qty", 25);
        wwwForm.AddField("userid", UserManager.master.identifier);
        CoroutineHandler.DataConnection(wwwForm, "https://moderation.example/tools/mod_tools_v3.php", PopulateList_Complete);
    }

    /// <summary>
    /// Does nothing while the creator field is empty; otherwise it sends the same request as
    /// Populate_List with the Creator category and page 0.
    /// </summary>
    public void Populate_List_Creator()
    {
        if (creatorName.uiInput.value.Length > 0)
        {
            GM.inst.ShowMessage("PLEASE WAIT...");
            ClearList();
            currentType = ModType.Creator;
            currentPage = 0;
            UpdateButtons();
            UpdateCheckBoxes();
            currentType = ModType.Creator;

            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("action", "retrievelist");
            wwwForm.AddField("search", creatorName.uiInput.value);
            wwwForm.AddField("type", (int)currentType);
            wwwForm.AddField("page", currentPage);
            wwwForm.AddField("qty", 25);
            wwwForm.AddField("userid", UserManager.master.identifier);
            CoroutineHandler.DataConnection(wwwForm, "https://moderation.example/tools/mod_tools_v3.php", PopulateList_Complete);
        }
    }

    /// <summary>
    /// Works like Populate_List_Creator, but reads the adventure name field and uses the Adventure
    /// category.
    /// </summary>
    public void Populate_List_Adventure()
    {
        if (adventureName.uiInput.value.Length > 0)
        {
            GM.inst.ShowMessage("PLEASE WAIT...");
            ClearList();
            currentType = ModType.Adventure;
            currentPage = 0;
            UpdateButtons();
            UpdateCheckBoxes();
            currentType = ModType.Adventure;

            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("action", "retrievelist");
            wwwForm.AddField("search", adventureName.uiInput.value);
            wwwForm.AddField("type", (int)currentType);
            wwwForm.AddField("page", currentPage);
            wwwForm.AddField("qty", 25);
            wwwForm.AddField("userid", UserManager.master.identifier);
            CoroutineHandler.DataConnection(wwwForm, "https://moderation.example/tools/mod_tools_v3.php", PopulateList_Complete);
        }
    }

    /// <summary>
    /// A successful reply longer than 30 characters is parsed as a list, and a shorter successful
    /// reply shows "NO RESULTS FOUND!". i counts the rows that have been filled so far.
    /// </summary>
    public void PopulateList_Complete(string data, bool success)
    {
        int i = 0;
        currentQuantity = 0;
        if (success && data.Length > 30)
        {
            IList<AdventureModStub> deserializedList = (IList<AdventureModStub>)new JsonReader(data)
                .Deserialize(typeof(IList<AdventureModStub>));
            if (deserializedList.Count > 0)
            {
                // currentQuantity was reset to 0 above, so an empty or failed reply disables
                // paging forward.
                currentQuantity = deserializedList.Count;

                for (int j = 0; j < deserializedList.Count; j++)
                {
                    // Existing rows are reused first; after that the first row is cloned under
                    // grid and appended, so buttonList only ever grows.
                    if (i < buttonList.Count)
                    {
                        buttonList[i].Populate(i, deserializedList[j]);
                        i++;
                    }
                    else
                    {
                        GameObject gameObject = NGUITools.AddChild(grid, buttonList[0].gameObject);
                        if (gameObject != null)
                        {
                            UIButtonLoadLevelModerator butt = gameObject.GetComponent<UIButtonLoadLevelModerator>();
                            if (butt != null)
                            {
                                butt.Populate(i, deserializedList[j]);
                                buttonList.Add(butt);
                                i++;
                            }
                        }
                    }
                }
            }

            GM.inst.CloseMessage();
        }
        else if(success && data.Length < 30)
        {
            GM.inst.ShowMessage("NO RESULTS FOUND!", 0, 2f);
        }
        else
        {
            GM.inst.ShowMessage("ERROR RETRIEVING RESULTS!", 0, 2f);
        }

        // Every unfilled row is given index -1 and no record; for example, 10 results with 25 rows
        // blanks rows 10 to 24.
        for (; i < buttonList.Count; i++)
        {
            if (buttonList[i] != null)
                buttonList[i].Populate(-1, null);
        }

        // The scroll position is reset only for controller input.
        if (GM.theCharacter.inputMode == InputMode.Controller)
        {
            draggablePanel.ResetPosition();
        }

        draggablePanel.UpdateScrollbars(true);

        // Runs after currentQuantity has been set from the reply, so the label and paging match
        // what is now shown.
        UpdateButtons();
    }

    public void OnSetContainerFocus()
    {
    }

    public void OnLostContainerFocus()
	{
		// Losing focus clears the level manager's edit mode and submode.
		LevelManager.inst.SetCurrentEditMode( EditModes.None, EditSubModes.None);
	}
	
	public void Close()
	{
		// Closing is handed to the gamepad manager's back handling for the master player.
		GamepadManager.inst.ProcessBack(IC.inst.masterID);
	}
}

/// <summary>
/// Holds one record from the moderation reply; the JSON reader fills it by matching field names.
/// Strings start empty rather than null, and reported starts at -1 while every counter starts at 0.
/// </summary>
public class AdventureModStub
{
    public string id;
    public string name;
    public string creatorid;
    public string creator;
    public int version;
    public float gameversion;
    public int repO, repE, repC, repP;
    public int reported;
    public int vOC, vEX, vCO, vPT, vOK;
    public int me;

    public AdventureModStub()
    {
        id = string.Empty;
        name = string.Empty;
        creatorid = string.Empty;
        creator = string.Empty;
        version = 0;
        gameversion = 0.0f;
        repO = 0;
        repE = 0;
        repC = 0;
        repP = 0;
        reported = -1;
        vOC = 0;
        vEX = 0;
        vCO = 0;
        vPT = 0;
        vOK = 0;
        me = 0;
    }
}
