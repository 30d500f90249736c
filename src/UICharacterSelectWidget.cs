/*
 * Drives one slot of the character-select screen. Populate either shows an empty slot with a plus
 * marker, or fills the name, class, level, class colours and a gender-specific icon from a
 * Character, and remembers that character for later clicks. A click loads the cached character, or
 * asks the parent selector to create one when the slot is empty, with a half-second debounce.
 * Deletion goes through the shared static current, which tracks the one widget whose delete button
 * is shown under non-mouse input, so showing a new one hides the previous one. The confirm dialog
 * then calls back into ConfirmedDelete, which asks the parent to delete by slot id.
 */
using UnityEngine;

public class UICharacterSelectWidget : MonoBehaviour
{
    /// <summary>
    /// The widget whose delete button ShowDelete last showed. It is shared by all slots, so at most
    /// one is tracked at a time. ShowDelete sets it back to null whenever it runs under mouse input
    /// or on an empty slot.
    /// </summary>
    public static UICharacterSelectWidget current;

    public CharacterClassSelect parent;
    public UIControllerKeys key;

    public GameObject root;
    public GameObject plus;
    public GameObject deleteButton;
    public GameObject controllerInfo;

    public UILabel nameLabel;
    public UILabel classLabel;
    public UILabel lvlLabel;

    public UITexture icon;

    /// <summary>
    /// Slot index handed to the parent's SelectCharacterToLoad and DeleteCharacter; those calls
    /// receive this index rather than the character object.
    /// </summary>
    public int id;

    /// <summary>
    /// Character last given to Populate. Null means the slot is empty, which turns a click into a
    /// create request and blocks deletion.
    /// </summary>
    Character cachedChar;

    /// <summary>
    /// Time.time before which clicks are ignored; each accepted click moves it half a second ahead.
    /// </summary>
    float nextClick = 0f;

    /// <summary>
    /// A null character paints the slot with the empty palette and shows only the plus marker.
    /// Otherwise the delete button is offered only when the owning user has more than one
    /// character: it is shown directly under mouse input, and controller hints replace it under
    /// other input. Each colour array is read as [0] base, [1] selected, [2] flash.
    /// </summary>
    public void Populate(Character c)
    {
        if (c == null)
        {
            // Only the empty case writes the background colour directly; the class cases set the
            // base colour alone and leave the background as it is.
            key.background.color = key.baseColor = CharacterClassSelect.inst.colorEmpty[0];
            key.selectedColor = CharacterClassSelect.inst.colorEmpty[1];
            key.flashColor = CharacterClassSelect.inst.colorEmpty[2];
            if (deleteButton != null)
                deleteButton.SetActive(false);
            root.SetActive(false);
            plus.SetActive(true);
        }
        else
        {
            if (deleteButton != null)
            {
                // A user with a single character cannot delete it, so the button stays hidden
                // whatever the input mode.
                if (c._user.characters.Count > 1)
                {
                    if (GM.theCharacter.inputMode == InputMode.Mouse)
                    {
                        deleteButton.SetActive(true);
                        if (controllerInfo != null)
                            NGUITools.SetActive(controllerInfo, false);
                    }
                    else
                    {
                        deleteButton.SetActive(false);
                        if (controllerInfo != null)
                            NGUITools.SetActive(controllerInfo, true);
                    }
                }
                else
                    deleteButton.SetActive(false);
            }
            plus.SetActive(false);
            root.SetActive(true);

            nameLabel.text = c.name;
            // An enum value is shown upper-cased, e.g. Classes.FireLord displays as FIRELORD.
            classLabel.text = c.charClass.ToString().ToUpper();

            // Each of the four classes picks its own palette and a male or female icon. Any other
            // class value leaves the previous colours and icon on the key.
            if (c.charClass == Classes.Fighter)
            {
                key.baseColor = CharacterClassSelect.inst.colorClassFighter[0];
                key.selectedColor = CharacterClassSelect.inst.colorClassFighter[1];
                key.flashColor = CharacterClassSelect.inst.colorClassFighter[2];
                if (icon != null)
                {
                    if (c.charGender == Gender.MALE)
                        icon.mainTexture = CharacterClassSelect.inst.classIconFighter;
                    else
                        icon.mainTexture = CharacterClassSelect.inst.classIconFighterF;
                }
            }
            else if (c.charClass == Classes.FireLord)
            {
                key.baseColor = CharacterClassSelect.inst.colorClassFiremage[0];
                key.selectedColor = CharacterClassSelect.inst.colorClassFiremage[1];
                key.flashColor = CharacterClassSelect.inst.colorClassFiremage[2];
                if (icon != null)
                {
                    if (c.charGender == Gender.MALE)
                        icon.mainTexture = CharacterClassSelect.inst.classIconFiremage;
                    else
                        icon.mainTexture = CharacterClassSelect.inst.classIconFiremageF;
                }
            }
            else if (c.charClass == Classes.IceWizard)
            {
                key.baseColor = CharacterClassSelect.inst.colorClassIceWizzard[0];
                key.selectedColor = CharacterClassSelect.inst.colorClassIceWizzard[1];
                key.flashColor = CharacterClassSelect.inst.colorClassIceWizzard[2];
                if (icon != null)
                {
                    if (c.charGender == Gender.MALE)
                        icon.mainTexture = CharacterClassSelect.inst.classIconIceWizzard;
                    else
                        icon.mainTexture = CharacterClassSelect.inst.classIconIceWizzardF;
                }
            }
            else if (c.charClass == Classes.Rogue)
            {
                key.baseColor = CharacterClassSelect.inst.colorClassRogue[0];
                key.selectedColor = CharacterClassSelect.inst.colorClassRogue[1];
                key.flashColor = CharacterClassSelect.inst.colorClassRogue[2];
                if (icon != null)
                {
                    if (c.charGender == Gender.MALE)
                        icon.mainTexture = CharacterClassSelect.inst.classIconRogue;
                    else
                        icon.mainTexture = CharacterClassSelect.inst.classIconRogueF;
                }
            }

            lvlLabel.text = c.level.ToString();
        }

        // Stored even when null, so later click and delete requests reflect what the slot
        // currently shows.
        cachedChar = c;
    }

    /// <summary>
    /// A click counts only after the debounce time has passed and only while the key is
    /// highlighted. When spawningLocalCoOpID is above -1, the parent is given the character object;
    /// otherwise it is given this slot's id. An empty slot asks the parent to create a new
    /// character instead.
    /// </summary>
    public void OnClickedCharacter()
    {
        if (nextClick < Time.time)
        {
            if (key.isHighlighted)
            {
                // Debounce example: an accepted click at Time.time 10.0 means the next one must
                // come after 10.5.
                nextClick = Time.time + .5f;

                if (cachedChar != null)
                {
                    if (GM.inst.spawningLocalCoOpID > -1)
                    {
                        parent.SelectCharacterToLoad_Game(cachedChar);
                    }
                    else
                        parent.SelectCharacterToLoad(id);
                }
                else
                    parent.CreateNewCharacter();
            }
        }
    }

    /// <summary>
    /// Controller path for showing delete. A filled slot whose user has more than one character
    /// shows its button. An empty slot hides both the tracked widget's button and its own. A filled
    /// slot with a single-character user changes nothing.
    /// </summary>
    public void ShowDeleteFromKey()
    {
        if (cachedChar != null && cachedChar._user != null && cachedChar._user.characters.Count > 1)
        {
            ShowDelete(true);
        }
        else if (cachedChar == null)
        {
            if (current != null)
                current.ShowDelete(false);
            ShowDelete(false);
        }
    }

    /// <summary>
    /// Showing first hides the tracked widget's button, so only one is visible at a time. Under
    /// mouse input or on an empty slot, the method only clears current and returns, leaving the
    /// button as Populate set it. Hiding does not clear current.
    /// </summary>
    public void ShowDelete(bool state)
    {
        if (state)
        {
            if (current != null)
            {
                current.ShowDelete(false);
            }
        }

        if (GM.theCharacter.inputMode == InputMode.Mouse || cachedChar == null)
        {
            current = null;
            return;
        }

        if (state)
            current = this;
        // Calls SetActive only when the wanted state differs from activeInHierarchy.
        if (deleteButton.activeInHierarchy != state)
            deleteButton.SetActive(state);
    }

    /// <summary>
    /// The dialog opens only while the delete button is active in the hierarchy and a character is
    /// cached. parent.currentId is clamped to 0..1 before it is passed as the last argument, so 3
    /// becomes 1 and -1 becomes 0.
    /// </summary>
    public void OnClickedDelete()
    {
        if (deleteButton.activeInHierarchy && cachedChar != null)
        {
            UIAlertBox.inst.Populate("ARE YOU SURE YOU WANT TO DELETE THIS CHARACTER?", "NO", "DELETE", ConfirmedDelete, "IMPORTANT", true, Mathf.Clamp(parent.currentId, 0, 1));
        }
    }

    /// <summary>
    /// Callback from the alert box: true asks the parent to delete the character at this slot's id,
    /// and false does nothing.
    /// </summary>
    public void ConfirmedDelete(bool state)
    {
        if (state)
        {
            parent.DeleteCharacter(id);
        }
    }
}
