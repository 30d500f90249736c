/*
 * Converts a CustomisationItem to and from a flat record of plain values, with enums stored as
 * ints and the default colour split into four floats, so that SteamManager can write it as JSON
 * for the workshop upload. SerialiseFrom copies the item's settings out. DeserialiseTo writes them
 * back and marks the item as a workshop item. Neither method touches userid, s, v or
 * publishedFileID, and authorname is only read back, so these have to be set elsewhere.
 */
using UnityEngine;

/// <summary>
/// The saved form of a workshop item being made: who made it, its workshop state (s, 1 once
/// submitted) and published id, its version, and the customisation item's settings and file names.
/// </summary>
public class SerialisedWorkshopItem
{
	public string id = string.Empty;
	public string userid = string.Empty;
	public string authorname = string.Empty;
	public string itemName = string.Empty;
	public string description = string.Empty;
	public int s;
	public int v;
	/// <summary>
	/// Zero means the item does not exist on the workshop yet, and publishing creates it before the
	/// upload.
	/// </summary>
	public ulong publishedFileID;

	public int type;
	public int forclass;
	public int forgender;
	public int shader;
	/// <summary>
	/// With the channels starting at 1, a record that was never filled gives opaque white.
	/// </summary>
	public float r = 1f;
	public float g = 1f;
	public float b = 1f;
	public float a = 1f;
	public bool canAdjustTone;
	public int hMask;
	public float posYoffset;
	public float scaleMultiplier;
	public string meshFN = string.Empty;
	public string textFN = string.Empty;
	public string textAFN = string.Empty;

	public void SerialiseFrom(CustomisationItem item)
	{
		id = item.id;
		itemName = item.itemName;
		description = item.description;
		type = (int)item.type;
		forclass = (int)item.forclass;
		forgender = (int)item.forgender;
		shader = (int)item.defaultShader;
		r = item.defaultColor.r;
		g = item.defaultColor.g;
		b = item.defaultColor.b;
		a = item.defaultColor.a;
		canAdjustTone = item.canAdjustTone;
		hMask = item.hMask;
		posYoffset = item.posYoffset;
		scaleMultiplier = item.scaleMultiplier;
		meshFN = item.meshFN;
		textFN = item.textFN;
		textAFN = item.textAFN;
	}

	public void DeserialiseTo(CustomisationItem item)
	{
		item.id = id;
		item.itemName = itemName;
		item.description = description;
		item.authorname = authorname;
		// This is set on every restore, whatever the record holds.
		item.isWorkshop = true;
		item.type = (CustomisationItemType)type;
		item.forclass = (Classes)forclass;
		item.forgender = (Gender)forgender;
		item.defaultShader = (CustomShader)shader;
		item.defaultColor = new Color(r, g, b, a);
		item.canAdjustTone = canAdjustTone;
		item.hMask = hMask;
		item.posYoffset = posYoffset;
		item.scaleMultiplier = scaleMultiplier;
		item.meshFN = meshFN;
		item.textFN = textFN;
		item.textAFN = textAFN;
	}
}
