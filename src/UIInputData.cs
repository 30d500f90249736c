/*
 * Binds an NGUI UIInput to one kind of value, chosen by uiType. Populate sets the placeholder and
 * starting value from game state. OnInputChanged then uppercases the text, checks it with the GM
 * validators or with length rules, and sets isValid. For several types it also writes the value
 * straight back into the adventure, player settings, character or marker. OnClick opens the Steam
 * gamepad keyboard, and the dismissed callback copies the submitted text in and runs the same
 * check. That callback is registered in OnEnable and removed in OnDisable.
 */
using UnityEngine;
using Steamworks;
using System.Net;

public class UIInputData : MonoBehaviour
{
    public string onScreenDescription = "Enter Adventure name";
    public string detailedOnScreenDescription = string.Empty;
    public uint maxLength = 32;

    public UIControllerKeys key;
    public UIInput uiInput;
    public InputValueType uiType;
    public UISprite stateIcon;
    public bool isValid;
    public UILabel counter;
    public bool showOutOfCounter;	// "x/y characters" or X characters
    public bool isMultiline;

    protected Callback<GamepadTextInputDismissed_t> m_GamepadTextInputDismissed;
    /// <summary>
    /// Set by OnClick, so that a shared dismissal event is handled only by the field that opened
    /// the keyboard.
    /// </summary>
    private bool m_AwaitingGamepadText;

    void Start()
    {
        // OnEnable runs before Start, so Populate runs twice when the object is first activated.
        Populate();
    }

    void OnEnable()
    {
        if (key == null) key = gameObject.GetComponent<UIControllerKeys>();
        Populate();
        // A fresh callback is created on each enable and unregistered on each disable, so one
        // registration is live while the component is enabled.
        m_GamepadTextInputDismissed = Callback<GamepadTextInputDismissed_t>.Create(OnGamepadTextInputDismissed);
    }

    void OnDisable()
    {
        m_GamepadTextInputDismissed.Unregister();
    }

    void Populate()
    {
        // Types missing from this switch, such as Dialogue or Chat, keep their current value and
        // placeholder.
        switch (uiType)
        {
            case InputValueType.AdventureName:
                uiInput.defaultText = "ENTER ADVENTURE NAME";
                if (AdventureManager.inst.currentAdventure != null)
                {
                    uiInput.value = AdventureManager.inst.currentAdventure.name.ToUpper();
                }
                break;
            case InputValueType.CampaignName:
                uiInput.defaultText = "ENTER CAMPAIGN NAME";
                break;
            case InputValueType.WorkshopItemName:
                uiInput.defaultText = "ENTER WORKSHOP ITEM NAME";
                break;
            case InputValueType.WorkshopDescription:
                uiInput.defaultText = "ENTER WORKSHOP ITEM DESCRIPTION";
                break;
            case InputValueType.AdventureAuthor:
                uiInput.defaultText = "ENTER YOUR NAME";
                uiInput.value = UserManager.master.s.playername.ToUpper();
                break;
            case InputValueType.CharacterName:
                uiInput.defaultText = "ENTER NAME";
                if (GM.theCharacter != null)
                {
                    uiInput.value = GM.theCharacter.name.ToUpper();
                }
                break;
            case InputValueType.EnemyName:
                uiInput.defaultText = "ENTER ENEMY NAME";
                if (EnemyMarker.current != null && !string.IsNullOrEmpty(EnemyMarker.current.enemyGameName))
                {
                    uiInput.value = EnemyMarker.current.enemyGameName.ToUpper();
                }
                else
                    uiInput.value = string.Empty;
                break;
            case InputValueType.NPCName:
                uiInput.defaultText = "ENTER NPC NAME";
                if (NPCMarker.current != null && !string.IsNullOrEmpty(NPCMarker.current.npcGameName))
                {
                    uiInput.value = NPCMarker.current.npcGameName.ToUpper();
                }
                else
                    uiInput.value = string.Empty;
                break;
            case InputValueType.AdventureDescription:
                uiInput.defaultText = "ENTER PROPER ADVENTURE DESCRIPTION";
                if (AdventureManager.inst.currentAdventure != null && !string.IsNullOrEmpty(AdventureManager.inst.currentAdventure.description))
                {
                    uiInput.value = AdventureManager.inst.currentAdventure.description.ToUpper();
                }
                break;
            case InputValueType.CampaignDescription:
                uiInput.defaultText = "ENTER PROPER CAMPAIGN DESCRIPTION";
                break;

            case InputValueType.SearchTerm:
                uiInput.defaultText = "SEARCH TERM";
                break;

            case InputValueType.IPAddress:
                if (!string.IsNullOrEmpty(UserManager.master.s.lastLAN))
                {
                    uiInput.value = UserManager.master.s.lastLAN;
                }
                uiInput.defaultText = "ENTER SERVER IP";
                break;
        }
        // Validating at the end makes the icon and counter match the value that was just loaded.
        OnInputChanged();
    }

    public void OnInputChanged()
    {
        // Every type is uppercased first, including IPAddress, Chat and Vanilla.
        uiInput.value = uiInput.value.ToUpper();

        switch (uiType)
        {
            case InputValueType.AdventureName:
                isValid = GM.inst.CheckName(uiInput.value);
                if (isValid)
                {
                    // A valid name is written into the current adventure on every change, so the
                    // adventure follows the field as it is typed.
                    AdventureManager.inst.currentAdventure.name = uiInput.value.ToUpper();
                }
                break;
            case InputValueType.CampaignName:
                isValid = GM.inst.CheckName(uiInput.value);
                break;
            case InputValueType.WorkshopItemName:
                isValid = GM.inst.CheckName(uiInput.value);
                break;
            case InputValueType.WorkshopDescription:
                isValid = GM.inst.CheckParagraph(uiInput.value, 16);
                break;
            case InputValueType.AdventureDescription:
                isValid = GM.inst.CheckParagraph(uiInput.value, 16);
                // The text must pass CheckParagraph and be at most 255 characters; 256 characters
                // is marked invalid and is not stored.
                if (isValid)
                    if (uiInput.value.Length <= 255)
                        AdventureManager.inst.currentAdventure.description = uiInput.value.ToUpper();
                    else
                        isValid = false;
                break;
            case InputValueType.CampaignDescription:
                isValid = GM.inst.CheckParagraph(uiInput.value, 16);
                break;
            case InputValueType.AdventureAuthor:
                isValid = GM.inst.CheckName(uiInput.value);
                if (isValid)
                {
                    UserManager.master.s.playername = uiInput.value.ToUpper();
                    AdventureManager.inst.currentAdventure.creator = uiInput.value.ToUpper();
                }
                break;
            case InputValueType.CharacterName:
                isValid = GM.inst.CheckCharName(uiInput.value);
                // The character's name is only updated while the game state is not Game.
                if (isValid && GM.inst.state != GameState.Game)
                {
                    GM.theCharacter.name = uiInput.value.ToUpper();
                }
                break;
            case InputValueType.SpecialCharName:
                isValid = GM.inst.CheckCharName(uiInput.value);
                break;
            case InputValueType.EnemyName:
                isValid = GM.inst.CheckCharName(uiInput.value);
                // An empty value is also written, so clearing the field clears the marker's name
                // even though the check may have failed.
                if (isValid || string.IsNullOrEmpty(uiInput.value))
                {
                    if (EnemyMarker.current != null)
                    {
                        EnemyMarker.current.enemyGameName = uiInput.value.ToUpper();
                    }
                }
                break;
            case InputValueType.NPCName:
                isValid = GM.inst.CheckCharName(uiInput.value);
                if (isValid || string.IsNullOrEmpty(uiInput.value))
                {
                    if (NPCMarker.current != null)
                    {
                        NPCMarker.current.npcGameName = uiInput.value.ToUpper();
                    }
                }
                break;
            case InputValueType.Dialogue:
                isValid = GM.inst.CheckParagraph(uiInput.value, 6);
                if (isValid)
                {
                    // A dialogue line must be 3 to 140 characters: "HI" fails, and 140 characters
                    // passes while 141 fails.
                    isValid = uiInput.value.Length < 141 && uiInput.value.Length > 2;
                }
                break;
            case InputValueType.Feedback:
                isValid = GM.inst.CheckParagraph(uiInput.value, 6);
                if (isValid)
                {
                    // Feedback needs at least 17 characters.
                    isValid = uiInput.value.Length > 16;
                }
                break;
            case InputValueType.Chat:

                // Chat and Vanilla are validated by length only.
                isValid = uiInput.value.Length < 141;
                break;
            case InputValueType.Vanilla: //e.g. comments
                {
                    isValid = uiInput.value.Length > 0;
                }
                break;
            case InputValueType.SearchTerm:
                // A search term must be 4 to 16 characters long.
                isValid = uiInput.value.Length < 17 && uiInput.value.Length > 3;
                break;
            case InputValueType.IPAddress:
                isValid = ValidateIP();
                break;
        }

        // Types missing from the switch, such as SpecialCharName's neighbours not listed, leave
        // isValid at its previous value, and the icon shows that value.
        if (stateIcon != null)
            stateIcon.spriteName = isValid ? "icon_Tick" : "icon_Cross";
        if (counter != null)
        {
            if (showOutOfCounter)
                counter.text = string.Format("{0}/{1} Characters", uiInput.value.Length, uiInput.characterLimit);
            else
                counter.text = string.Format("{0} Characters", uiInput.value.Length);
        }

    }

    /// <summary>
    /// Refreshes only the counter, with no validation and no write-back.
    /// </summary>
    public void UpdateInfo()
    {
        if (counter != null)
        {
            if (showOutOfCounter)
                counter.text = string.Format("{0}/{1} Characters", uiInput.value.Length, uiInput.characterLimit);
            else
                counter.text = string.Format("{0} Characters", uiInput.value.Length);
        }
    }

    public void OnClick()
    {
        if (uiInput == null) return;
        uiInput.isSelected = true;
        // maxLength caps the Steam keyboard, which opens already filled with the current value.
        SteamUtils.ShowGamepadTextInput(EGamepadTextInputMode.k_EGamepadTextInputModeNormal, isMultiline ? EGamepadTextInputLineMode.k_EGamepadTextInputLineModeMultipleLines : EGamepadTextInputLineMode.k_EGamepadTextInputLineModeSingleLine, onScreenDescription, maxLength, uiInput.value);
        m_AwaitingGamepadText = true;
        if (GM.theCharacter != null && GM.theCharacter.inputMode == InputMode.Controller)
        {
            // In controller mode the field ends up deselected right after opening the keyboard; in
            // other modes it stays selected.
            uiInput.isSelected = !uiInput.isSelected;
        }
    }

    private void OnGamepadTextInputDismissed(GamepadTextInputDismissed_t pCallback)
    {
        // Ignores dismissals that belong to keyboards opened by other fields.
        if (!m_AwaitingGamepadText) return;
        m_AwaitingGamepadText = false;
        string input = "";
        // Reads the whole entered text back from the keyboard.
        bool success = SteamUtils.GetEnteredGamepadTextInput(out input, SteamUtils.GetEnteredGamepadTextLength());
        // A cancelled or failed read leaves the value as it was, but the field is still deselected
        // and validated.
        if (success && pCallback.m_bSubmitted)
        {
            uiInput.value = input.Trim();
        }
        uiInput.isSelected = false;
        OnInputChanged();
    }

    private bool ValidateIP()
    {

        IPAddress temp;
        bool IpOk = IPAddress.TryParse(uiInput.value, out temp);

        int numberOfPeriods = uiInput.value.Split('.').Length - 1;
        return IpOk && (numberOfPeriods == 3);
    }
}
