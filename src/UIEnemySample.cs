/*
 * Represents one enemy card in the editor palette. SetSample fills it from an EnemyMarker and
 * sizes its thumbnail. Select and OnClick make it the toolbar's cached selection, copy its texture
 * and title into the shared preview, and publish its name and category through the static
 * selectedItem fields. Hover, highlight and bumper handlers update the shared description or
 * switch palette tabs, and OnB closes the palette and returns gamepad control to the master
 * player.
 */
using UnityEngine;

public class UIEnemySample : MonoBehaviour
{
	public ToolbarType propType = ToolbarType.Enemy;
	public UITexture sampleEnemy;
	public GameObject selectedHighlight;
	public UILabel propSize;
	public UIControllerKeys keys;
	public UIAlwaysVisibleDragItem alwaysDragItem;
	
	public string eTitle = string.Empty;
	public string eDescription = string.Empty;
	
	private float paletteScale = 1f;
	private float previewScale = 1f;
	
	public Vector3 defaultTexturePreviewHeight;
	
	public string itemName = string.Empty;
	public string itemCategory = string.Empty;

	/// <summary>
	/// Shared by every sample; these defaults stay until Select stores a chosen enemy.
	/// </summary>
	public static string selectedItemName = "Card_Rat";
	public static string selectedItemCategory = "MELEE";
	
	public void SetSample(EnemyMarker prop, bool state)
	{
		if(sampleEnemy != null)
		{
			sampleEnemy.mainTexture = prop.cardTexture.sharedMaterial.mainTexture;
			// The texture is renamed to the prop name, which CurrentSampleName later reads back
			// from the preview texture.
			sampleEnemy.mainTexture.name = prop.name;
			itemName = prop.name;
			itemCategory = prop.enemyType.ToString();
			eTitle = prop.enemyName;
			eDescription = prop.enemyDescription;
			
			paletteScale = prop.uiScaleFactor * 0.45f;
			previewScale = prop.uiScaleFactor * 0.8f;
			// The preview size is the texture size times previewScale, and the thumbnail shrinks
			// that again by paletteScale. With uiScaleFactor 1 and a 256x128 texture: preview
			// 204.8x102.4, thumbnail round(92.16)=92 by round(46.08)=46. A Vector2 is stored, so z
			// is 0.
			defaultTexturePreviewHeight = new Vector2(sampleEnemy.mainTexture.width * previewScale,
				sampleEnemy.mainTexture.height * previewScale); 
			
			sampleEnemy.width = Mathf.RoundToInt(defaultTexturePreviewHeight.x * paletteScale);
			sampleEnemy.height = Mathf.RoundToInt(defaultTexturePreviewHeight.y * paletteScale);
			
			propSize.text = prop.enemyName;
			sampleEnemy.MarkAsChanged();
		}
		
		NGUITools.SetActive(selectedHighlight, state);
		
		// Only a sample set as selected while no sample is cached takes over the preview; later
		// ones just show their highlight.
		if(state && UIToolbar.toolbars[(int)propType].cachedEnemySample == null)
		{
			UIToolbar.toolbars[(int)propType].cachedEnemySample = this;
			UIToolbar.current.propPreviewTexture.mainTexture = sampleEnemy.mainTexture;
			UIToolbar.current.enemyTitle.text = eTitle;
			UIToolbar.current.propPreviewTexture.width = Mathf.RoundToInt(defaultTexturePreviewHeight.x);
			UIToolbar.current.propPreviewTexture.height = Mathf.RoundToInt(defaultTexturePreviewHeight.y);
			UIToolbar.current.propPreviewTexture.MarkAsChanged();
		}
	}
	
	public void Select(bool state)
	{
		NGUITools.SetActive(selectedHighlight, state);
		
		if(state)
		{
			UIToolbar.toolbars[(int)propType].cachedEnemySample = this;
			UIToolbar.current.propPreviewTexture.mainTexture = sampleEnemy.mainTexture;
			
			UIToolbar.current.enemyTitle.text = eTitle;
			UIToolbar.current.propPreviewTexture.width = Mathf.RoundToInt(defaultTexturePreviewHeight.x);
			UIToolbar.current.propPreviewTexture.height = Mathf.RoundToInt(defaultTexturePreviewHeight.y);
			UIToolbar.current.propPreviewTexture.MarkAsChanged();
			selectedItemName = itemName;
			selectedItemCategory = itemCategory;
		}
	}
	
	public string CurrentSampleName()
	{
		return UIToolbar.current.propPreviewTexture.mainTexture.name;
	}
	
	public void OnClick()
	{
		IC.inst.ConsumeClick();
		// Deselecting the cached sample first keeps a single highlight active on this toolbar.
		if(UIToolbar.toolbars[(int)propType].cachedEnemySample != null)
			UIToolbar.toolbars[(int)propType].cachedEnemySample.Select(false);
		Select(true);
		
		UIToolbar.current.TogglePaletteDisplay(false);
		
		// Focus returns to the master player's input with a null container, the same call OnB
		// makes.
		GamepadManager.inst.SetUIContainer(IC.inst.masterID, null, false, false, true);
		
		LevelManager.inst.uiOpen = false;
	}
	
	public void OnHover(bool hover)
	{
		if(hover)
			UIToolbar.current.enemyDescription.text = eDescription;
	}
	
	public void OnHighlightStateChange(bool hover)
	{
		// Same effect as OnHover, triggered by highlight changes instead.
		if(hover)
			UIToolbar.current.enemyDescription.text = eDescription;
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
		// Unlike OnClick, backing out keeps the current selection and only clears the description.
		UIToolbar.current.enemyDescription.text = string.Empty;
		UIToolbar.current.TogglePaletteDisplay(false);
		GamepadManager.inst.SetUIContainer(IC.inst.masterID, null, false, false, true);
		LevelManager.inst.uiOpen = false;
	}
	
	public void SetVisualState(bool state)
	{
		gameObject.SetActive(state);
	}
}
