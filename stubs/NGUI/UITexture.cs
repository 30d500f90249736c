// Stand-in for NGUI (UITexture): holds its texture; draws nothing.
using UnityEngine;

public class UITexture : UIWidget
{
	// A property, as in NGUI: a new texture widget shows none until one is given.
	public Texture mainTexture { get; set; }
}
