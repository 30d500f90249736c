/*
 * Shows a mouse sprite beside a text label, sizing the sprite to its atlas dimensions when the
 * atlas has it and otherwise keeping its previous size.
 */
using UnityEngine;

public class UIHelpInfoController : MonoBehaviour {
    public UISprite mouse;
    public UILabel use;

    public void SetInfo(string mouseSprite, string right) {
        mouse.spriteName = mouseSprite;

        UISpriteData sData = mouse.atlas.GetSprite(mouseSprite);
        if (sData != null) {
            mouse.width = sData.width;
            mouse.height = sData.height;
            mouse.MarkAsChanged();
        }

        use.text = right;
    }
}
