/*
 * Drives the workshop menu: it lists the user's workshop items as buttons, creates new named
 * items, opens one for editing in the add-custom-item screen, and saves or publishes the edited
 * item. ToggleMenu loads the metadata if none is held and starts PopulateNow. PopulateNow waits
 * for the customisation manager to be ready, sorts by name, fills or clones buttons and sets
 * controller focus. The inst singleton is set in Awake. current is cleared when the menu opens and
 * set by EditWSItem, and UpdateWSData needs it set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIWorkshopManager : MonoBehaviour
{
    public static UIWorkshopManager inst;
    public SerialisedWorkshopItem current;
    public GameObject rootMenu;
    public GameObject rootAddItem;
    public GameObject[] closeButtons;
    public GameObject noItemsMessage;

    [InspectorNote("Scroll UI")]
    public bool noteScroll = false;
    public UIScrollView gridScroll;
    public GameObject grid;

    [InspectorNote("Add Workshop UI")]
    public bool noteAddUI = false;
    public GameObject rootAddWSButton;
    public UIControllerKeys rootAddWSKey;
    public GameObject rootAddWS;
    public UIControllerKeys rootWSNameKey;
    public UIInputData wsAddName;

    [InspectorNote("Add Workshop Item")]
    public bool noteAddWSItemUI = false;
    public UILabel addItemHeading;

    public List<UIButtonLoadWorkshopItem> itemsList = new List<UIButtonLoadWorkshopItem>();

    private void Awake()
    {
        inst = this;
    }

    public void ToggleMenu(bool state)
    {
        if (state == true)
        {
            // Metadata is loaded only when the list is empty, so reopening the menu reuses what is
            // already held.
            if (CustomisationManager.inst.userWorkshopItemsMeta.Count == 0)
            {
                CustomisationManager.inst.LoadUserWorkshopItems();
            }

            StartCoroutine(PopulateNow());

            for (int i = 0; i < closeButtons.Length; i++)
            {
                // Close buttons are shown only in mouse input mode.
                closeButtons[i].SetActive(GM.theCharacter.inputMode == InputMode.Mouse);
            }
            current = null;
        }

        rootMenu.SetActive(state);
    }

    IEnumerator PopulateNow()
    {
        while (!CustomisationManager.inst.ready)
        {
            yield return null;
        }

        NGUITools.SetActive(noItemsMessage, CustomisationManager.inst.userWorkshopItemsMeta.Count == 0);

        if (CustomisationManager.inst.userWorkshopItemsMeta.Count > 0)
        {
            // Sorting happens in place on the manager's list, so button index i matches metadata
            // index i.
            CustomisationManager.inst.userWorkshopItemsMeta.Sort(SortName);
        }

        int index = 0;
        for (int i = 0; i < CustomisationManager.inst.userWorkshopItemsMeta.Count; i++)
        {
            SerialisedWorkshopMeta item = CustomisationManager.inst.userWorkshopItemsMeta[i];
            if (i < itemsList.Count)
            {
                itemsList[i].Populate(item, i);
            }
            else
            {
                // Button 0 is the template for clones, so itemsList must start with at least one
                // entry; each clone is linked below the last button for up/down navigation.
                GameObject go = NGUITools.AddChild(grid, itemsList[0].gameObject);
                UIButtonLoadWorkshopItem button = go.GetComponent<UIButtonLoadWorkshopItem>();
                button.Populate(item, i);

                button.keys.selectOnUp = itemsList[itemsList.Count - 1].keys;
                itemsList[itemsList.Count - 1].keys.selectOnDown = button.keys;

                itemsList.Add(button);
            }

            index++;
        }

        if (index < itemsList.Count)
        {
            for (int i = index; i < itemsList.Count; i++)
            {
                itemsList[i].Close();
            }
        }

        yield return null;

        // With no items, focus goes to the add-workshop-item button instead of the first list
        // entry.
        if (index > 0)
        {
            UICustomiseCharacter.inst.container.SetCurrentControl(itemsList[0].keys);
        }
        else
        {
            UICustomiseCharacter.inst.container.SetCurrentControl(rootAddWSKey);
        }

        gridScroll.verticalScrollBar.value = 0;
        gridScroll.UpdateScrollbars();

        GM.inst.ShowPleaseWait(false);
    }

    public int SortName(SerialisedWorkshopMeta x, SerialisedWorkshopMeta y)
    {
        return x.itemName.CompareTo(y.itemName);
    }

    public void EditWSItem(SerialisedWorkshopMeta item)
    {
        addItemHeading.text = "EDIT WORKSHOP ITEM";
        StartCoroutine(EditWSItem_Now(item));
    }

    IEnumerator EditWSItem_Now(SerialisedWorkshopMeta item)
    {
        GM.inst.ShowPleaseWait(true);

        // The two yielded frames let the please-wait indicator render before the synchronous load
        // below runs.
        yield return null;
        yield return null;

        current = CustomisationManager.inst.LoadUserWorkshopItem_Individual(item);
        UIAddCustomItem.inst.Toggle(true);

        GM.inst.ShowPleaseWait(false);
    }

    public void ShowAddNewWSItem()
    {
        NGUITools.SetActive(rootAddWSButton, false);
        NGUITools.SetActive(rootAddWS, true);

        wsAddName.uiInput.value = string.Empty;
        UICamera.selectedObject = wsAddName.uiInput.gameObject;

        UICustomiseCharacter.inst.container.SetCurrentControl(rootWSNameKey);
    }

    public void CloseShowNewWSItem()
    {
        NGUITools.SetActive(rootAddWSButton, true);
        NGUITools.SetActive(rootAddWS, false);

        UICustomiseCharacter.inst.container.SetCurrentControl(rootAddWSKey);
    }

    public void AddNewWSItem()
    {
        // Nothing happens when the name is invalid. A valid name is stored upper-cased, so "my
        // hat" becomes "MY HAT", and it is saved with the metadata before the list is rebuilt.
        if (wsAddName.isValid)
        {
            SerialisedWorkshopMeta wsMeta = new SerialisedWorkshopMeta();
            wsMeta.itemName = wsAddName.uiInput.value.ToUpper();

            CustomisationManager.inst.userWorkshopItemsMeta.Add(wsMeta);
            CustomisationManager.inst.SaveUserWorkshopItemsMeta();

            StartCoroutine(PopulateNow());
            CloseShowNewWSItem();
        }
    }

    public void UpdateWSData()
    {
        Debug.LogError("SAVING NOW");
        // The item is copied from the add-item screen. Its name and description are overwritten
        // only where those inputs are valid; otherwise the previous values stay.
        current.SerialiseFrom(UIAddCustomItem.inst.newItem);
        current.authorname = UserManager.master.s.playername;

        if (UIAddCustomItem.inst.itemDesciption.isValid)
        {
            current.description = UIAddCustomItem.inst.itemDesciption.uiInput.value;
        }

        if (UIAddCustomItem.inst.itemName.isValid)
        {
            current.itemName = UIAddCustomItem.inst.itemName.uiInput.value;
        }

        // The item itself is saved before the metadata list, and the list is repopulated
        // afterward.
        CustomisationManager.inst.SaveUserWorkshopItem_Individual(current);
        CustomisationManager.inst.SaveUserWorkshopItemsMeta();

        StartCoroutine(PopulateNow());
    }

    public void OnSaveAndCloseItem()
    {
        // The please-wait indicator shown here is cleared at the end of PopulateNow.
        GM.inst.ShowPleaseWait(true);

        UpdateWSData();
        StartCoroutine(PopulateNow());

        UIAddCustomItem.inst.ConfirmedClose(true);
    }

    public void OnPublishToWorkshop()
    {
        // Saves the item as UpdateWSData does, then shows a completion message and closes the
        // editor.
        UpdateWSData();
        GM.inst.ShowMessage("WORLKSHOP ITEM PUBLISH COMPLETE!", 0, 3.0f);

        StartCoroutine(PopulateNow());
        UIAddCustomItem.inst.ConfirmedClose(true);
    }
}
