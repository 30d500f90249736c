/*
 * A pop-up for viewing and editing the dialogue text of the current NPC marker, laid out like the
 * notification inspector. Toggle positions it on the marker, gives its container gamepad focus and
 * fills it through Populate. The edit, submit and cancel handlers switch between display and input
 * controls. Submitted text is normalised and word-checked before it replaces the text at
 * inspectingStage.
 */
using UnityEngine;
using System;

public class UISignPostInspector : MonoBehaviour {
    public GameObject       root;
    public UIControlPosition positionControl;
    public int              inspectingStage;
    public UIInputData      textInput;
    public UILabel          displayText;
    public UIContainer      container;
    public UILabel[]        characterCount;

    NPCMarker inspecting;

    public static UISignPostInspector inst = null;
    void Awake() {
        inst = this;
        this.root.SetActive( false );
    }

    public UIButton[]       deleteButtons;

    public GameObject mkbRoot;
    public GameObject controllerRoot;

    bool editing = false;

    public GameObject editRoot;
    public UIControllerKeys editKeys;
    public UIControllerKeys inputKeys;

    private Color    colorGood = new Color( 1, 1, 1, 0.5f );
    private Color    colorBad = new Color( 1, 0.2f, 0.2f, 0.5f );

    public void ChangeStage( int stage ) {
        this.inspectingStage = stage;
        Populate();
    }

    void Update() {
        if ( !this.root.activeInHierarchy )
            return;

        // The counter rule matches the notification inspector: up to 140 characters keep the
        // normal colour, and 141 or more turn red.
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
        this.inspecting = NPCMarker.current;
        // A marker with no dialogue gets one empty stage, so index 0 below exists.
        if ( this.inspecting.displayText.Count == 0 )
            this.inspecting.AddDialogueStage( string.Empty, NPCAction.None );

        // Populate resets the view to the first stage each time it runs.
        this.inspectingStage = 0;

        this.displayText.text = this.inspecting.displayText[this.inspectingStage];

        this.mkbRoot.SetActive( GM.theCharacter.inputMode == InputMode.Mouse );
        this.controllerRoot.SetActive( GM.theCharacter.inputMode == InputMode.Controller );
    }

    public void Toggle( bool state ) {
        this.root.SetActive( state );
        LevelManager.inst.uiOpen = state;

        // Closing clears the position target and refreshes the editor's controller display;
        // opening is handled by the block below.
        if ( !state ) {
            this.positionControl.SetTarget( null );
            LevelManager.inst.UpdateEditorControllerDisplay( true );
        }

        if ( state ) {
            // Opening reads NPCMarker.current's transform, so a marker must be current.
            this.positionControl.SetTarget( NPCMarker.current.transform );
            IC.inst.ConsumeClick();
            GamepadManager.inst.SetUIContainer( IC.inst.masterID, this.container, false, false, true );
            Populate();
        }
    }
    public void  ToggleClose() {
        GamepadManager.inst.SetUIContainer( null, false );
    }
    public void  OnLostContainerFocus() {
        Toggle( false  );
    }

    public void OnClickedEdit() {
        this.editRoot.SetActive( true );
        this.container.SetCurrentControl( this.inputKeys );
        // The input box starts with the text of the stage being inspected.
        this.textInput.uiInput.value = this.inspecting.displayText[this.inspectingStage];
        IC.inst.ConsumeClick();
        GamepadManager.inst.blockBack = true;
    }
    public void OnClickedSubmit() {
        this.textInput.uiInput.value = this.textInput.uiInput.value.TrimEnd('\r', '\n');
        this.textInput.uiInput.value = this.textInput.uiInput.value.ToUpper();
        this.textInput.uiInput.value = this.textInput.uiInput.value.Trim();

        var result = GM.inst.CheckParagraph_New( this.textInput.uiInput.value, 2, true );

        if ( result == BadWordResult.OK ) {
            // The stage is replaced only while a marker is being inspected; otherwise the edit box
            // stays open even though the check passed.
            if ( this.inspecting != null ) {
                this.editRoot.SetActive( false );
                this.container.SetCurrentControl( this.editKeys );
                this.inspecting.displayText[inspectingStage] = this.textInput.uiInput.value;
                this.displayText.text = this.inspecting.displayText[this.inspectingStage];
                GamepadManager.inst.blockBack = false;
            }
        } else {
            // Errors show for 3 seconds, the same as the notification inspector's
            // MIN_MESSAGEDURATION.
            UIInputErrorMessage.inst.ShowError( result, 3.0f );
        }
    }
    public void OnClickedCancel() {
        this.editRoot.SetActive( false );
        this.container.SetCurrentControl( this.editKeys );
        GamepadManager.inst.blockBack = false;
    }
}
