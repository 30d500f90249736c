/*
 * A single thumbnail slot in the prop palette. SetSample fills it from a Prop: it loads a
 * thumbnail from Resources, fills the size, cost and variation labels, and keeps the prop. When
 * the slot is passed as selected, it also pushes its preview to the current toolbar and to
 * PropManager. OnClick makes the slot the selection of the toolbar registered under propType,
 * closes the palette and respawns the prop preview. Cleanup and SetVisualState release the
 * thumbnail again, except in decal mode or while the preview texture still shows it.
 */
using UnityEngine;

public class UIPropSample : MonoBehaviour
{
    public UITexture sampleProp;
    public GameObject selectedHighlight;
    public UILabel propSize;
    public UIControllerKeys keys;
    public UIAlwaysVisibleDragItem alwaysDragItem;
    public ToolbarType propType = ToolbarType.Prop;
    public string propDescription = string.Empty;
    public GameObject levelIndicator;
    public UILabel levelNumber;
    public UILabel costValue;
    /// <summary>
    /// Holds the prop's tile-size text, which becomes the toolbar title on selection and click.
    /// </summary>
    private string description = string.Empty;
    /// <summary>
    /// Copied from prop.requiredLevel; OnClick ignores every slot whose value is above 1.
    /// </summary>
    private int level = 1;
    private int type = 0;
    public string itemName = string.Empty;
    public string itemCategory = string.Empty;

    /// <summary>
    /// The prop from the last SetSample call; OnClick hands it to the toolbar as cachedProp and to
    /// PropManager.UpdatePreviewProp.
    /// </summary>
    Prop storedProp;

    public void SetSample(Prop prop, bool state)
    {
        if (sampleProp != null)
        {
            // The trap test runs before the category tests, so a trap in the Decals or Effects
            // category still loads from Traps/Thumbnails. Resources.Load with "as Texture2D"
            // yields null when nothing loads at that path, which leaves the slot without a
            // thumbnail.
            if (prop.type == PropType.TRAP)
            {
                sampleProp.mainTexture = Resources.Load(string.Format("Traps/Thumbnails/{0}", prop.name), typeof(Texture2D)) as Texture2D;
                type = 1;
            }
            else if (prop.category == PropCategory.Decals)
            {
                sampleProp.mainTexture = Resources.Load(string.Format("Decals/Thumbnails/{0}", prop.name), typeof(Texture2D)) as Texture2D;
                type = 2;
            }
            else if (prop.category == PropCategory.Effects)
            {
                sampleProp.mainTexture = Resources.Load(string.Format("Effects/Thumbnails/{0}", prop.name), typeof(Texture2D)) as Texture2D;
                type = 3;
            }
            else
            {
                sampleProp.mainTexture = Resources.Load(string.Format("Props/Thumbnails/{0}", prop.name), typeof(Texture2D)) as Texture2D;
            }

            itemName = prop.name;
            itemCategory = prop.type.ToString();
            
            propSize.text = prop.tileSize;
            propDescription = prop.description;

            if (costValue != null)
            {
                costValue.text = prop.requiredPoints.ToString();
            }

            level = prop.requiredLevel;
            // A prop with variations shows their count in the level indicator. With 3 variations
            // the label reads "[ffffff]3 [aaaaaa]VARIATIONS", and the bracketed codes colour the
            // number and the word differently.
            if (prop.variations != null && prop.variations.Length > 0)
            {
                levelNumber.text = string.Format("[ffffff]{0} [aaaaaa]VARIATIONS", prop.variations.Length);
                levelIndicator.SetActive(true);
            }
            else
            {
                levelIndicator.SetActive(false);
            } 
            description = prop.tileSize;
        }

        NGUITools.SetActive(selectedHighlight, state);
        // The selected path writes to UIToolbar.current, not to toolbars[propType], so it assumes
        // the prop toolbar is the current one when a selected sample is populated.
        if (state)
        {
            UIToolbar.current.cachedPropSample = this;
            UIToolbar.current.SetPreviewTexture(sampleProp.mainTexture);
            UIToolbar.current.enemyTitle.text = description;
            UIToolbar.current.enemyDescription.text = propDescription;
            PropManager.inst.UpdatePreviewProp();

            if (keys.parentContainer != null)
            {
                keys.parentContainer.SetCurrentControl(keys);
            }
        }
        // Stored even when sampleProp is unassigned, so a click still hands over the prop.
        storedProp = prop;
    }

    public void Select(bool state) {
        NGUITools.SetActive(selectedHighlight, state);
        if (state)
            SetDescription();
    }

    public void OnHighlightStateChange (bool state)
    {
        if (state)
            SetDescription();
    }

    /// <summary>
    /// Writes to the toolbar registered under propType. An empty description hides the description
    /// root rather than showing a blank panel.
    /// </summary>
    void SetDescription ()
    {
        if (string.IsNullOrEmpty(propDescription))
        {
            if (UIToolbar.toolbars[(int)propType].enemyDescRoot != null)
                NGUITools.SetActive(UIToolbar.toolbars[(int)propType].enemyDescRoot, false);
        }
        else
        {
            UIToolbar.toolbars[(int)propType].enemyDescription.text = propDescription;
            if (UIToolbar.toolbars[(int)propType].enemyDescRoot != null)
                NGUITools.SetActive(UIToolbar.toolbars[(int)propType].enemyDescRoot, true);
        }
    }

    public void OnClick ()
    {
        // A slot whose required level is above 1 does nothing when clicked.
        if (level > 1)
            return;

        IC.inst.ConsumeClick();
		
        // The previously chosen slot loses its highlight first, so at most one slot per toolbar
        // stays highlighted.
        if (UIToolbar.toolbars[(int)propType].cachedPropSample != null)
        {
            UIToolbar.toolbars[(int)propType].cachedPropSample.Select(false);
        }

        UIToolbar.toolbars[(int)propType].cachedPropSample = this;
        UIToolbar.toolbars[(int)propType].cachedProp = storedProp;

        Select(true);

        UIToolbar.toolbars[(int)propType].SetPreviewTexture(sampleProp.mainTexture);
        UIToolbar.toolbars[(int)propType].enemyTitle.text = description;

        UIToolbar.current.TogglePaletteDisplay(false);
        GamepadManager.inst.SetUIContainer(IC.inst.masterID, null, false, false, true);
        LevelManager.inst.uiOpen = false;

        // The spawned preview is destroyed before PropManager is asked for a new preview of
        // storedProp.
        if (PropManager.inst.spawnedPropPreview != null)
            Destroy(PropManager.inst.spawnedPropPreview.gameObject);

        PropManager.inst.UpdatePreviewProp(storedProp);
	}
	
    public void OnLB ()
    {
        UIToolbar.current.ChangeTabDirection(Navigation.Left);
    }

    public void OnRB ()
    {
        UIToolbar.current.ChangeTabDirection(Navigation.Right);
    }

    /// <summary>
    /// Back leaves the palette without taking the highlighted slot. It restores the preview to the
    /// thumbnail of the toolbar's committed sample, then closes the palette the same way OnClick
    /// does.
    /// </summary>
    public void OnB ()
    {
        UIToolbar.current.SetPreviewTexture(UIToolbar.current.cachedPropSample.sampleProp.mainTexture);
        UIToolbar.current.TogglePaletteDisplay(false);
        GamepadManager.inst.SetUIContainer(IC.inst.masterID, null, false, false, true);
        LevelManager.inst.uiOpen = false;
    }

    public void Cleanup()
    {
        // The thumbnail is unloaded only outside Decals edit mode and only when the toolbar
        // preview is not showing this same texture, since unloading would blank the preview too.
        if (sampleProp.mainTexture != null)
        {
            if (UIToolbar.current.lastEditMode != (int)EditSubModes.Decals && UIToolbar.current.propPreviewTexture.mainTexture != sampleProp.mainTexture)
                Resources.UnloadAsset(sampleProp.mainTexture);
            sampleProp.mainTexture = null;
        }
        // The slot is destroyed at once rather than at the end of the frame.
        NGUITools.DestroyImmediate(gameObject);
    }

    public void SetVisualState(bool state)
    {
        // Hiding frees the thumbnail, and showing the slot again does not reload it. A shown slot
        // has no picture until SetSample runs again, which the toolbars do when they repopulate.
        if (!state)
        {
            if (sampleProp.mainTexture != null)
            {
                if (UIToolbar.current.lastEditMode != (int)EditSubModes.Decals && UIToolbar.current.propPreviewTexture.mainTexture != sampleProp.mainTexture)
                    Resources.UnloadAsset(sampleProp.mainTexture);
                sampleProp.mainTexture = null;
            }

            if (gameObject.activeSelf)
                NGUITools.SetActive(gameObject, false);
        }
        else
        {
            if (!gameObject.activeSelf)
                NGUITools.SetActive(gameObject, true);

            SetDescription();
        }
    }
}
