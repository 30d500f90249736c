/*
 * Groups controller-navigable controls, tracks a default and a current control, and switches
 * visual focus. Controls join through RegisterControl, and SetCurrentControl moves the on state
 * from one control to the next. SetFocus(true) activates the object, fills in the current control,
 * tints the backgrounds, highlights the control and shows input help. SetFocus(false) restores the
 * tint, may deactivate the object and fires the lost-focus message and delegates. ShowHelp picks
 * an input mode and sends matching help data to the controller display for this container's id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class UIContainer : MonoBehaviour
{
    public int      stackLevel;
    public bool     useStack = true;

    public bool     focusSetsActive = true;
    
    // The default control for this container.
    public UIControllerKeys defaultControl;

    // Optional: Attach controllers to the container, this is a lazy way
    // of getting containers to work without us having to add stuff to code all the time
    public List<UIControllerKeys>   controlList = new List<UIControllerKeys>();

    // The current children being controlled by this container.
    // This keeps us from going OVER to another control inside of the same container.
    public UIControllerKeys currentControl;

    public  UISprite            background;
    public  UISprite            backgroundAlt;
    public  Color               colorFocus = Color.white;
    /// <summary>
    /// Captured from the background's colour in Awake, then restored to both background and
    /// backgroundAlt when focus is lost.
    /// </summary>
    private Color               colorDefault = Color.white;

    public bool hasFocus;

    private  int playerId;

    // The List of Help Data 
    [HideInInspector]
    public List<InputHelpData>   inputHelpData = new List<InputHelpData>();
    
    [HideInInspector]
    public List<EventDelegate>  onLostFocus = new List<EventDelegate>();

    public bool     resetToDefault;
    public bool     displayInfo = true;
    
    public  bool    stayCenteredInSplitscreen = false;
    public  bool    ignoreInfoTimescale = false;
    public  float   infoDisplayXOffset = 0f;
    public  bool    mpContainer = false;

    public int id = 0;

    void Awake()
    {
        if ( this.background != null )
            this.colorDefault = this.background.color;
    }

    // A control has registered its presence at startup, so we can
    // safetly reference it when we need to.
    public void RegisterControl( UIControllerKeys control, bool def )
    {
        // Duplicate registrations are ignored along with their default flag, so a control already
        // listed cannot become the default this way.
        if ( !this.controlList.Contains( control ) )
        {
			this.controlList.Add( control );
            if( def == true )
                this.SetDefaultControl( control );
        }
    }

    public void SetDefaultControl( UIControllerKeys control )
    {
        this.defaultControl = control;
        // This fills currentControl only when it is empty, so a later default does not replace a
        // control already chosen.
        if (this.currentControl == null )
            this.currentControl = control;
    }

    public void SetCurrentControl( UIControllerKeys control ) 
    {
        // The previous control is switched off before the new one is switched on. Passing null
        // just clears the selection.
        if ( this.currentControl != null )
            this.currentControl.SetState( false );
		this.currentControl = control;

        if (this.currentControl != null)
            this.currentControl.SetState( true );
    }

	private InputHelpData selectedHelpData;

	static System.Predicate<InputHelpData> vk;

	public void SetFocus( bool state, bool disableOld ) 
    {
        if (state)
        {

            if ( this.focusSetsActive )
                this.gameObject.SetActive( state );
            this.SendMessage( "OnSetContainerFocus", SendMessageOptions.DontRequireReceiver );

            // An existing current control is kept; only an empty one falls back to the default.
            if ( this.currentControl != null ) {
            } else
            if ( this.defaultControl != null )
            {
                this.currentControl = this.defaultControl;
            }

                
            if ( this.background != null )
                this.background.color = this.colorFocus;

            if ( this.backgroundAlt != null )
                this.backgroundAlt.color = this.colorFocus;

            // Multiplayer containers always highlight their current control; other containers do
            // so only when the main character uses a controller.
            if ( this.mpContainer ) {

                  
                if ( currentControl != null ) {
                    currentControl.SetState( true );
                }

            } else
            if ( GM.theCharacter.inputMode == InputMode.Controller && this.currentControl != null )
            {
                currentControl.SetState( true );
            }

            // This runs after the highlight above, so SetCurrentControl switches that control off
            // again before selecting the default.
            if ( this.resetToDefault )
            {
                this.SetCurrentControl( this.defaultControl );
            }

            if ( this.displayInfo )
            {
                this.ShowHelp();
            }
        } else
        {
            // The object is deactivated only when the caller asks for it and focusSetsActive is
            // set.
            if ( disableOld && this.focusSetsActive )
                this.gameObject.SetActive( false );
            this.SendMessage( "OnLostContainerFocus", SendMessageOptions.DontRequireReceiver );
            EventDelegate.Execute( this.onLostFocus );

            if (this.background != null)
                this.background.color = this.colorDefault;

            if (this.backgroundAlt != null)
                this.backgroundAlt.color = this.colorDefault;
        }

        this.hasFocus = state;
    }

    public void  ShowHelp() {

		InputMode input = InputMode.Controller;

		// Online games use the main character's mode. Multiplayer containers whose id indexes
		// GM.theCharacters use that player's mode, and everything else uses the main character's
		// mode.
		if ( NM.inst.isOnlineGame ) {
            input = GM.theCharacter.inputMode;
        }
        else
        if (this.mpContainer && GM.theCharacters.Count > this.id && this.id >= 0)
        {
            input = GM.theCharacters[ this.id ].inputMode;
        }
        else
        { 
            input = GM.theCharacter.inputMode;
        }
            

		// Cache help data, don't redo each update.
		if ( this.selectedHelpData == null || this.selectedHelpData.inputType != input )
        {
			// The lookup repeats when the cached entry is missing or belongs to another input
			// mode. If no entry matches, selectedHelpData stays null and the search runs again on
			// the next call.
			InputHelpData helpData = null;
            if ( this.mpContainer ) {
				helpData = inputHelpData.Find( (InputHelpData p) => { return p.inputType == input; } );
				this.selectedHelpData = helpData;
			} else {
				helpData = inputHelpData.Find( (InputHelpData p) => { return p.inputType == GM.theCharacter.inputMode; } );
				this.selectedHelpData = helpData;
			}
        }

        if (this.selectedHelpData != null )
        {
            // With ignoreInfoTimescale set, the immediate update is used on the display for this
            // container's id.
            if (this.ignoreInfoTimescale)
            {
                UIControllerDisplay.inst( this.id ).UpdateDisplayImmediate(this.selectedHelpData, this.infoDisplayXOffset, this.stayCenteredInSplitscreen );
            }
            else
            {
                UIControllerDisplay.inst( this.id ).UpdateDisplay(this.selectedHelpData, this.infoDisplayXOffset, this.stayCenteredInSplitscreen );
            }
        }
        else { 
            // Without matching help data, the display for this id is hidden.
            UIControllerDisplay.inst( this.id ).HideDisplay();
        }
    }
}
