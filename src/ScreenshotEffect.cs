using UnityEngine;

/// <summary>
/// Camera effect switched on while the editor takes an adventure's screenshot: the camera renders
/// into rt, from which ScreenshotMaker copies the centred square.
/// </summary>
public class ScreenshotEffect : MonoBehaviour
{
	public RenderTexture rt;
}
