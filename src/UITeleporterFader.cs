/*
 * Fades a screen cover in or out over a quarter second for one camera's view: the left fader for
 * camera 0 and the right for camera 1.
 */
using UnityEngine;

public class UITeleporterFader : MonoBehaviour 
{
    public static UITeleporterFader inst;
    public UIWidget faderLeft;
    public UIWidget faderRight;

    void Awake()
    {
        inst = this;
    }

    public void Fade(bool state, int cam = 0)
    {
        // Any other camera index is ignored.
        if (cam < 0 || cam > 1)
        {
            return;
        }

        if (cam == 0)
        {
            // In splitscreen the left fader's right edge is anchored halfway across, so it covers
            // only the left view; otherwise it spans the full width.
            if (CameraManager.inst.isSplitscreen)
            {
                faderLeft.rightAnchor.relative = 0.5f;
            }
            else
            {
                faderLeft.rightAnchor.relative = 1f;
            }
            if (state)
            {
                TweenAlpha.Begin(faderLeft.cachedGameObject, 0.25f, 1);
            }
            else
            {
                TweenAlpha.Begin(faderLeft.cachedGameObject, 0.25f, 0);
            }
        }
        else
        {
            if (state)
            {
                TweenAlpha.Begin(faderRight.cachedGameObject, 0.25f, 1);
            }
            else
            {
                TweenAlpha.Begin(faderRight.cachedGameObject, 0.25f, 0);
            }
        }
    }

}
