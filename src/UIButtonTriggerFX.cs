/*
 * A variant of the effect button edits the selected level trigger instead of the adventure. It
 * keeps its own static record of the selected button, separate from UIButtonFX.current. Its
 * OnEnable does not call the base, so no camera effects are switched and no adventure lookup
 * happens, and its OnDisable does nothing.
 */
using UnityEngine;

public class UIButtonTriggerFX : UIButtonFX
{
    public UISprite    selectedSprite;
    public static UIButtonTriggerFX    currentTrigger = null;

    protected override void OnEnable()
    {
        if (LevelTrigger.currentTrigger != null)
        {
            selectedSprite.enabled = ( LevelTrigger.currentTrigger.envEffectType == this.effectID );
            if ( LevelTrigger.currentTrigger.envEffectType == this.effectID )
            {
                OnClick();
            }
        }
    }

    protected override void OnDisable()
    {
    }

    protected override void OnClick() {
        
		// The previously selected trigger button loses its highlight sprite before this one is
		// marked.
		if ( UIButtonTriggerFX.currentTrigger != null)
		{
			UIButtonTriggerFX.currentTrigger.selectedSprite.enabled = false;
        }
        
		if (LevelTrigger.currentTrigger != null)
        {
            LevelTrigger.currentTrigger.envEffectType = this.effectID;
            selectedSprite.enabled = ( LevelTrigger.currentTrigger.envEffectType == this.effectID );
        }
        

        this.thumbnail.enabled = ( effectID != EnvEffectType.None );
        this.effectAmount.enabled = this.thumbnail.enabled;

        if ( this.effectPanel != null ) {
            this.effectPanel.alpha = ( effectID != EnvEffectType.None ) ? 1.0f : 0.4f;
        }

        // Besides the slider itself, the slider's controller keys are disabled when None is
        // chosen.
        this.sliderKeys.SetDisabled( this.effectID == EnvEffectType.None );

        UIButtonTriggerFX.currentTrigger = this;
    }

    public override void SetEffectAmount()
    {
        if (LevelTrigger.currentTrigger != null)
        {
            LevelTrigger.currentTrigger.effectIntensity = effectAmount.value;
        }
    }
};
