/*
 * A paint palette slot that shows a material's texture and tint and remembers which material index
 * and block index it stands for. SetSample fills it during PopulateSamples and, when it is the
 * active slot, also sets the cube preview and LevelManager's mesh IDs. Select and OnClick make it
 * the toolbar's chosen sample and close the palette. OnB reverts the cube preview to the committed
 * sample.
 */
using UnityEngine;

public class UITextureSample : MonoBehaviour
{
    public ToolbarType propType;
    public UITexture sampleTexture;
    public GameObject selectedHighlight;
    public UILabel description;
    public UIControllerKeys keys;
    public UIAlwaysVisibleDragItem alwaysDragItem;
    
    /// <summary>
    /// Stays -1 until SetSample runs; UIToolbarPaint passes the material's index in meshMaterials
    /// and a block ID of 0.
    /// </summary>
    public int materialMeshID = -1;
    public int materialBlockID = -1;

    public void SetSample(Material mat, int mID, int bID, bool state, string desc = "")
    {
        materialMeshID = mID;
        materialBlockID = bID;
        description.text = desc;
        if (sampleTexture != null)
        {
            sampleTexture.enabled = true;
            sampleTexture.mainTexture = mat.mainTexture;
            // The material colour is copied with alpha forced to 1, so a transparent material
            // still shows an opaque swatch.
            Color color = mat.color;
            color.a = 1f;
            sampleTexture.color = color;
            keys.SetState(false);
            sampleTexture.MarkAsChanged();
        }

        NGUITools.SetActive(selectedHighlight, state);
        // Only the slot matching LevelManager's current mesh ID is passed true; it drives the cube
        // preview and takes controller focus.
        if (state)
        {
            UIToolbar.current.cubePreview.material = mat;
            if (keys.parentContainer != null)
            {
                keys.parentContainer.SetCurrentControl(keys);
            }
            if (LevelManager.inst != null)
            {
                LevelManager.inst.currentMeshID = mID;
                LevelManager.inst.lastMeshID = mID;
            }
        }
    }

    public void SetColorTint(MeshPriotiry pri)
    {
        // Strip priorities shade in a repeating three-step cycle: white, 0.76 grey, 0.53 grey. For
        // example, Fourth matches First, and unlisted values fall back to white.
        switch (pri)
        {
            case MeshPriotiry.First:
            case MeshPriotiry.Fourth:
                sampleTexture.color = Color.white;
                break;
            case MeshPriotiry.Second:
            case MeshPriotiry.Fifth:
                sampleTexture.color = new Color(0.76f, 0.76f, 0.76f, 1f);
                break;
            case MeshPriotiry.Third:
            case MeshPriotiry.Sixth:
                sampleTexture.color = new Color(0.53f, 0.53f, 0.53f, 1f);
                break;
            default:
                sampleTexture.color = Color.white;
                break;
        }
    }

    public void Select(bool state)
    {
        NGUITools.SetActive(selectedHighlight, state);
        // The count check keeps materialMeshID from indexing past the theme's material list. When
        // it fails, only the highlight changes.
        if (state && ThemeManager.inst.currentTheme.meshMaterials.Count > materialMeshID)
        {
            UIToolbar.current.cubePreview.material = ThemeManager.inst.currentTheme.meshMaterials[materialMeshID].material;
            UIToolbar.toolbars[(int)propType].cachedTextureSample = this;
            LevelManager.inst.currentMeshID = materialMeshID;
            LevelManager.inst.lastMeshID = materialMeshID;
            LevelManager.inst.currentMeshBlockID = materialBlockID;

            // Hides the controller display at index 0 once a texture is chosen.
            if (UIControllerDisplay.inst(0) != null)
                UIControllerDisplay.inst(0).HideDisplay();

            // The title joins the active tab name and this slot's description, for example "WALLS
            // Brick".
            UIToolbar.current.enemyTitle.text = string.Format("{0} {1}", UIToolbar.toolbars[(int)propType].cachedTabItem.tabName, description.text);
        }
    }

    public void OnClick()
    {
        // Deselects the previous sample before selecting this one, then closes the palette and
        // returns focus.
        if (UIToolbar.toolbars[(int)propType].cachedTextureSample != null)
        {
            UIToolbar.toolbars[(int)propType].cachedTextureSample.Select(false);
        }
        Select(true);
        UIToolbar.current.TogglePaletteDisplay(false);
        GamepadManager.inst.SetUIContainer(IC.inst.masterID, null, false, false, true);
        LevelManager.inst.uiOpen = false;
        IC.inst.ConsumeClick();
    }

    public void OnHover(bool state)
    {
        // Leaving hover resets the slot's controller key state; entering it changes nothing.
        if (!state)
        {
            keys.SetState(false);
        }
    }

    public void OnLB()
    {
        UIToolbar.current.ChangeTabDirection(Navigation.Left);
    }

    public void OnRB()
    {
        UIToolbar.current.ChangeTabDirection(Navigation.Right);
    }

    public void OnB()
    {
        // Back restores the cube preview to the material of the committed sample, undoing any
        // preview from browsing, then closes the palette as OnClick does.
        if (UIToolbar.current.cachedTextureSample != null && ThemeManager.inst.currentTheme.meshMaterials.Count > UIToolbar.current.cachedTextureSample.materialMeshID)
        {
            UIToolbar.current.cubePreview.material = ThemeManager.inst.currentTheme.meshMaterials[UIToolbar.current.cachedTextureSample.materialMeshID].material;
        }
        UIToolbar.current.TogglePaletteDisplay(false);
        GamepadManager.inst.SetUIContainer(IC.inst.masterID, null, false, false, true);
        LevelManager.inst.uiOpen = false;
    }

    public void SetVisualState(bool state)
    {
        gameObject.SetActive(state);
    }
}
