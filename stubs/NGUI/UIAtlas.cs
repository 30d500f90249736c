// Stand-in for NGUI (UIAtlas): a list of sprite entries looked up by name; no texture packing.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		return spriteList.Find(s => s.name == name);
	}
}
