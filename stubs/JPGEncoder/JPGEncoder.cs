// Stand-in for the JPGEncoder script (Unity wiki): the game never reads the JPEG it asks for (it saves PNG bytes), so nothing is encoded.
using UnityEngine;

public class JPGEncoder
{
	public JPGEncoder(Texture2D texture, float quality)
	{
	}

	public void doEncoding()
	{
	}
}
