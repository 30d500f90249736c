// Stand-in for NGUI (UITexture): holds its texture; draws nothing.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture;
}
