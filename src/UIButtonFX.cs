/*
 * A button for choosing an environment effect applies it to the current adventure. One static
 * field, shared by all instances, records the selected button. Enabling the Random button turns
 * camera effects on, and disabling it turns them off.
 */
using UnityEngine;
using System;

public class UIButtonFX : MonoBehaviour
{
    public EnvEffectType effectID;
    public UISlider effectAmount;
    public UIPanel      effectPanel;
    public Collider     thumbnail;
	public UIControllerKeys keys;
    public UIControllerKeys sliderKeys;

    public GameObject checkMark;

    public static UIButtonFX current = null;

	protected virtual void OnEnable() 
	{
		if( effectID == EnvEffectType.Random )
		{
			CameraManager.inst.SetEvnEffects( true, 0 );
		}

        // If the current adventure already uses this effect, the button becomes its container's
        // current control and clicks itself, so the selection is restored on enable.
        if ( AdventureManager.inst != null && AdventureManager.inst.currentAdventure != null && AdventureManager.inst.currentAdventure.envEffect == (int)this.effectID ) {
            this.keys.parentContainer.SetCurrentControl( this.keys );
            OnClick();
        }
	}

    protected virtual void OnDisable() 
	{
		if( effectID == EnvEffectType.Random )
		{
			CameraManager.inst.SetEvnEffects( false, 0 );
		}
	}

    protected virtual void OnClick() {

        if ( current != null ) {
            NGUITools.SetActive( current.checkMark, false );
        }

        if ( AdventureManager.inst != null ) {
            AdventureManager.inst.SetEffect( effectID, effectAmount.value, -1 );
        }
            
        // Choosing None disables the thumbnail collider and the slider and dims the panel to 0.3
        // alpha.
        this.thumbnail.enabled = ( effectID != EnvEffectType.None );
        this.effectAmount.enabled = this.thumbnail.enabled;
        this.effectPanel.alpha = ( effectID != EnvEffectType.None ) ? 1.0f : 0.3f;

        // Pressing up from the intensity slider leads back to whichever effect button was clicked
        // last.
        this.sliderKeys.selectOnUp = this.keys;
        current = this;

        NGUITools.SetActive( this.checkMark, true );
	}

    public virtual void SetEffectAmount()
    {
        if (AdventureManager.inst != null)
        {
            AdventureManager.inst.SetEffectAmount( effectAmount.value );
        }
    }
};
