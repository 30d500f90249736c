// Stand-in for NGUI (UISprite): holds its atlas and sprite name; draws nothing.
public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
}
