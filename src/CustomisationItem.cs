using UnityEngine;

/// <summary>
/// A head, hair or body skin the player can wear: built in (isDefault) or made with the workshop
/// tools (isWorkshop), with the files its mesh and textures were read from (meshFN, textFN, textAFN).
/// hMask indexes CustomisationManager.headMasks (0 for none); skinMask is the body's alpha mask.
/// </summary>
public class CustomisationItem
{
	public string id = string.Empty;
	public string itemName = string.Empty;
	public string description = string.Empty;
	public string authorname = string.Empty;
	public CustomisationItemType type;
	public Classes forclass;
	public Gender forgender;
	public bool isDefault;
	public bool isWorkshop;

	public Texture2D texture;
	public Texture2D textureA;
	public Texture2D icon;
	public Texture2D skinMask;
	public Mesh mesh;
	public string meshFN = string.Empty;
	public string textFN = string.Empty;
	public string textAFN = string.Empty;

	public Color defaultColor = Color.white;
	public CustomShader defaultShader;
	public bool canAdjustTone;
	public int hMask;
	public float posYoffset;
	public float scaleMultiplier;
}
