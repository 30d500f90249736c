/*
 * A pop-up for inspecting and editing the current notification node's message, display duration
 * and colour. Toggle opens it over the node, gives gamepad focus to its container and fills the
 * fields through Populate; closing writes the chosen colour back. Submitted text is normalised and
 * word-checked before it replaces the message. Update keeps the character counters current, and
 * the duration arrows cycle within a fixed range.
 */
using UnityEngine;
using System;

public class UINotificationInspector : MonoBehaviour {
    public const float MIN_MESSAGEDURATION = 3.0f;
    public const float MAX_MESSAGEDURATION = 6.0f;

    public GameObject       root;
    public UIControlPosition positionControl;
    public UIInputData      textInput;
    public UILabel          displayText;
    public UILabel          durationText;
    public UIContainer      container;
    public UILabel[]        characterCount;
    public UIColorSwatchController      colorSwatch;

    NotificationNode inspecting;

    public static UINotificationInspector inst = null;
    void Awake() {
        // Registers the shared instance and starts the pop-up hidden.
        inst = this;
        this.root.SetActive( false );
    }

    public GameObject mkbRoot;
    public GameObject controllerRoot;
    
    bool editing = false;

    public GameObject editRoot;
    public UIControllerKeys editKeys;
    public UIControllerKeys inputKeys;

    private Color    colorGood = new Color( 1, 1, 1, 0.5f );
    private Color    colorBad = new Color( 1, 0.2f, 0.2f, 0.5f );
    
    void Update() {
        if ( !this.root.activeInHierarchy )
            return;

        // Counts the live input while editing and the saved message otherwise. At 140 characters
        // the counter keeps the normal colour, and at 141 it turns red.
        var len = displayText.text.Length;
        if ( this.editRoot.activeSelf )
            len = textInput.uiInput.value.Length;

        for ( int i = 0; i < characterCount.Length; ++i ) {
            characterCount[i].text = string.Format("{0}/140 CHARACTERS", len);
            characterCount[i].color = ( len < 141 ) ? colorGood : colorBad;
        }
    }

    public void  OnChangedText() {

    }

    void Populate() {
        // NotificationNode.currentNotification is read on every refresh, so the pop-up shows
        // whichever node is current at that moment.
        this.inspecting = NotificationNode.currentNotification;
        if ( this.inspecting == null)
            return;

        this.displayText.text = this.inspecting.message;
        this.durationText.text = string.Format("{0:0.0} SECONDS", this.inspecting.messageDuration );
        colorSwatch.SetStartSwatch( this.inspecting.colour );
        this.mkbRoot.SetActive( GM.theCharacter.inputMode == InputMode.Mouse );
        this.controllerRoot.SetActive( GM.theCharacter.inputMode == InputMode.Controller );
    }

    public void Toggle( bool state ) {
        this.root.SetActive( state );
        LevelManager.inst.uiOpen = state;

        if ( state ) {
            // Opening dereferences NotificationNode.currentNotification to position the pop-up, so
            // a node must be current.
            this.positionControl.SetTarget( NotificationNode.currentNotification.transform );
            IC.inst.ConsumeClick();
            GamepadManager.inst.SetUIContainer( IC.inst.masterID, this.container, false, false, true );
            Populate();
        } else {
            // Closing copies the selected colour swatch back to the inspected node.
            this.inspecting.colour = this.colorSwatch.currentSwatch;
            this.positionControl.SetTarget( null );
            LevelManager.inst.UpdateEditorControllerDisplay( true );
        }
    }
    public void  ToggleClose() {
        GamepadManager.inst.SetUIContainer( null, false );
    }
    /// <summary>
    /// Shares its name with the message UIContainer.SetFocus sends on losing focus, and closes the
    /// pop-up through Toggle(false).
    /// </summary>
    public void  OnLostContainerFocus() {
        Toggle( false  );
    }

    public void GrabSwatchID() {
        this.inspecting.colour = this.colorSwatch.currentSwatch;
    }

    public void OnClickedEdit() {
        this.editRoot.SetActive( true );
        this.textInput.uiInput.value = this.inspecting.message;
        this.container.SetCurrentControl( this.inputKeys );
        IC.inst.ConsumeClick();
        // blockBack stays set until a submit passes the check or the edit is cancelled.
        GamepadManager.inst.blockBack = true;
    }
    public void OnClickedSubmit() {
        // Trailing line breaks are stripped, the text is upper-cased and then trimmed, so the
        // check sees the text exactly as it will be stored.
        this.textInput.uiInput.value = this.textInput.uiInput.value.TrimEnd('\r', '\n');
        this.textInput.uiInput.value = this.textInput.uiInput.value.ToUpper();
        this.textInput.uiInput.value = this.textInput.uiInput.value.Trim();

        var result = GM.inst.CheckParagraph_New( this.textInput.uiInput.value, 2, true );

        if ( result == BadWordResult.OK ) {
            this.editRoot.SetActive( false );
            this.container.SetCurrentControl( this.editKeys );
            this.inspecting.message = this.textInput.uiInput.value;
            Populate();
            GamepadManager.inst.blockBack = false;
        } else {
            // When the check fails, the edit box stays open and the error shows for
            // MIN_MESSAGEDURATION seconds.
            UIInputErrorMessage.inst.ShowError( result, MIN_MESSAGEDURATION );
        }
    }
    public void OnClickedCancel() {
        this.editRoot.SetActive( false );
        this.container.SetCurrentControl( this.editKeys );
        GamepadManager.inst.blockBack = false;
    }
    public void OnCycledDurationLeft() {
        // Steps by half a second and wraps: going left from 3.0 gives 2.5, which becomes 6.0.
        this.inspecting.messageDuration -= 0.5f;
        if ( this.inspecting.messageDuration < MIN_MESSAGEDURATION ) {
            this.inspecting.messageDuration = MAX_MESSAGEDURATION;
        }
        Populate();
    }
    public void OnCycledDurationRight() {
        // Going right from 6.0 gives 6.5, which wraps to 3.0.
        this.inspecting.messageDuration += 0.5f;
        if ( this.inspecting.messageDuration > MAX_MESSAGEDURATION ) {
            this.inspecting.messageDuration = MIN_MESSAGEDURATION;
        }
        Populate();
    }
}
