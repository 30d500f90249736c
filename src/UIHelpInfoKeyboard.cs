/*
 * Fills in one keyboard help row: an optional modifier key label, an optional mouse sprite and the
 * action text. Empty arguments hide or move the matching parts.
 */
using UnityEngine;

public class UIHelpInfoKeyboard : MonoBehaviour {
	public UILabel keyModifier;
	public UISprite keyModifierBack;
	public UISprite mouse;
	public UILabel use;
	
	public void SetInfo(string left, string mouseSprite, string right){
		if(string.IsNullOrEmpty(left)){
			// With no modifier, the parent object of the modifier label is deactivated.
			keyModifier.cachedTransform.parent.gameObject.SetActive(false);
		}else{
			if(!string.IsNullOrEmpty(mouseSprite)){
				// A trailing "+" is added when a sprite follows; in both branches the back sprite
				// is 10 wider than the label.
				keyModifier.text = string.Format("{0} +", left);
				keyModifierBack.width = keyModifier.width + 10;
			}else{
				keyModifier.text = string.Format("{0}", left);
				keyModifierBack.width = keyModifier.width + 10;
			}
		}
		
		
		if(string.IsNullOrEmpty(mouseSprite)){
			mouse.cachedGameObject.SetActive(false);
			// Without a sprite the text sits at x = 0; with one it moves to x = 26, beside the
			// sprite.
			use.cachedTransform.localPosition = new Vector3(0, -3, 0);
		}else{
			mouse.spriteName = mouseSprite;
			use.cachedTransform.localPosition = new Vector3(26, -3, 0);

			// Sizes are fixed by sprite name rather than read from the atlas.
			if(mouseSprite == "arrows_LR"){
				mouse.width = 50;
				mouse.height = 60;
				mouse.MarkAsChanged();
			}
			else if(mouseSprite == "arrows_UD"){
				mouse.width = 60;
				mouse.height = 50;
				mouse.MarkAsChanged();
			}
			else{
				mouse.width = 50;
				mouse.height = 40;
				mouse.MarkAsChanged();
			}
		}
		
		use.text = right;
	}
}
