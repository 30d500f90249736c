/*
 * Edits a colour through red, green, blue and optional alpha sliders, keeping the working value in
 * sliderColor and mirroring it on a swatch. SetColor pushes a colour into the sliders. Each
 * OnAdjusted handler copies one slider back into sliderColor, shows it on a 0–255 label and runs
 * the onColorChange delegates. Without an alpha slider, the colour is held opaque.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIColorPicker : MonoBehaviour
{
    [InspectorNoteAttribute("Controllr Keys", "")]
    public bool noteKeys;
    public UIControllerKeys keyUp;
    public UIControllerKeys keyDown;
    public UIControllerKeys keyR;
    public UIControllerKeys keyG;
    public UIControllerKeys keyB;
    public UIControllerKeys keyA;

    [InspectorNoteAttribute("Hookups", "")]
    public bool noteHooks;
    public UISlider sliderR;
    public UILabel valueR;
    public UISlider sliderG;
    public UILabel valueG;
    public UISlider sliderB;
    public UILabel valueB;
    public UISlider sliderA;
    public UILabel valueA;
    public UISprite swatch;

    public Color sliderColor;

    [HideInInspector]
    public List<EventDelegate> onColorChange = new List<EventDelegate>();

    /// <summary>
    /// Updates only the sliders, swatch and sliderColor; the numeric labels change when the adjust
    /// handlers run.
    /// </summary>
    public void SetColor(Color col)
    {
        sliderR.value = col.r;
        sliderG.value = col.g;
        sliderB.value = col.b;
        if (sliderA != null)
        {
            sliderA.value = col.a;
            swatch.color = sliderColor = col;
        }
        else
        {
            swatch.color = sliderColor = new Color(col.r, col.g, col.b, 1f);
        }
        
    }

    public void OnAdjustedR()
    {
        sliderColor.r = sliderR.value;
        swatch.color = sliderColor;
        // The 0..1 slider value is scaled to 0..255 for the label, e.g. 0.2 shows 51.
        valueR.text = Mathf.RoundToInt(255f * sliderR.value).ToString();
        if (onColorChange != null)
            EventDelegate.Execute(onColorChange);
    }

    public void OnAdjustedG()
    {
        sliderColor.g = sliderG.value;
        swatch.color = sliderColor;
        valueG.text = Mathf.RoundToInt(255f * sliderG.value).ToString();
        if (onColorChange != null)
            EventDelegate.Execute(onColorChange);
    }

    public void OnAdjustedB()
    {
        sliderColor.b = sliderB.value;
        swatch.color = sliderColor;
        valueB.text = Mathf.RoundToInt(255f * sliderB.value).ToString();
        if (onColorChange != null)
            EventDelegate.Execute(onColorChange);
    }

    /// <summary>
    /// Does nothing when there is no alpha slider, so sliderColor keeps the alpha that SetColor
    /// gave it.
    /// </summary>
    public void OnAdjustedA()
    {
        if (sliderA != null)
        {
            sliderColor.a = sliderA.value;
            swatch.color = sliderColor;
            valueA.text = Mathf.RoundToInt(255f * sliderA.value).ToString();
            if (onColorChange != null)
                EventDelegate.Execute(onColorChange);
        }
    }
}
