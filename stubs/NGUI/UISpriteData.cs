// Stand-in for NGUI (UISpriteData): one sprite's name and rectangle in an atlas.
[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x, y, width, height;
}
