/*
 * Keeps a UI element pinned on screen to a world-space target. SetTarget finds the gameplay camera
 * and the UI camera and arms a one-frame snap. After that, LateUpdate projects the target to
 * screen space each frame, adds uiOffset, converts the point back into UI world space and moves
 * _transform there. On non-controller input, the offset flips sides when the target crosses a band
 * around screen centre, and the flip is sent to itemsToNotify. If back's corners leave the ±0.95
 * world-y band, offset is nudged vertically within clampMin..clampMax.
 */
using UnityEngine;

public class UIControlPosition : MonoBehaviour {

	public Transform _transform;
	public Vector3 uiOffset = Vector3.zero;
    public GameObject lineLeft;
    public GameObject lineRight;
	public float lerpAmount = 10;
	public GameObject[] itemsToNotify;
	public UIWidget back;
	public Transform offset;
	private float lerpVal;
	public float clampMin;
	public float clampMax;
	
	private Vector3 pos = Vector3.zero;
	private Camera _camera;
	private Camera _uiCamera;
	private Transform target;
	private bool instant;
	
	private float screenHalf;
	
	public void SetTarget(Transform t) {
		if (t != null)
        {
            lerpVal = lerpAmount;
            // Integer division: a width of 1921 gives 960.
            screenHalf = Screen.width / 2;
            if(_camera == null && CameraManager.inst.theCameras.Count > 0)
            {
                // The camera is picked once, by the character's cameraID, and only when the
                // manager has cameras.
                _camera = CameraManager.inst.theCameras[GM.theCharacter.cameraID];
            }
            if (_uiCamera == null)
            {
                _uiCamera = UICamera.mainCamera;
            }
            // If either camera is missing, target stays null and LateUpdate does nothing.
            if (_camera != null && _uiCamera != null)
            {
                target = t;
                // The first LateUpdate after a new target places the element directly instead of
                // lerping from its old spot.
                instant = true;
            }
            else
                target = null;

            // A positive x offset (element to the right of the target) shows the left line, and a
            // negative one shows the right line.
            lineLeft.SetActive(uiOffset.x > 0);
            lineRight.SetActive(uiOffset.x < 0);
        }
        else
            target = null;
    }

    void LateUpdate()
    {
        if (GM.isQuitting)
            return;
		
		if(target != null) {
			
			pos = _camera.WorldToScreenPoint(target.position);
			
			if(uiOffset != Vector3.zero) {
                if (GM.theCharacter.inputMode != InputMode.Controller)
                {
                    // The 100-pixel dead zone stops flip-flopping near the centre. Example:
                    // screenHalf 960 and uiOffset.x -100; a target at x 900 (< 910) flips the
                    // offset to +100.
                    if ((pos.x < screenHalf - 50 && uiOffset.x < 0) || (pos.x > screenHalf + 50 && uiOffset.x > 0))
                        SwitchSide();
                }
                else
                {
                    // Controller input forces the right line on and the left line off, and never
                    // flips uiOffset.
                    if (!lineRight.activeSelf)
                        lineRight.SetActive(true);

                    if (lineLeft.activeSelf)
                        lineLeft.SetActive(false);
                }
                pos.x += uiOffset.x;
				pos.y += uiOffset.y;
			}
			
			pos = _uiCamera.ScreenToWorldPoint(pos);
			pos.z = 0;
			if(instant) {
				instant = false;
				_transform.position = pos;
			} else {
				// The fixed factor 15 at 60 fps closes a quarter of the remaining distance each
				// frame.
				_transform.position = Vector3.Lerp(_transform.position, pos, Time.deltaTime * 15);
			}
			
			if(back != null && offset != null) {
				// Past the bottom edge, offset is raised by lerpAmount times the overshoot.
				// Example: corner y -1.05 with lerpAmount 10 raises it by 1.0, then clamps the
				// result.
				if(back.worldCorners[0].y < -.95f) {
					float diff = Mathf.Abs(back.worldCorners[0].y) - .95f;
					Vector3 local = offset.localPosition;
					local.y += lerpAmount * diff;
					local.y = Mathf.Clamp(local.y, clampMin, clampMax);
					offset.localPosition = local;
					lerpVal = Mathf.Clamp(lerpVal - 1f, 2, lerpAmount);
				} else if(back.worldCorners[1].y > .95f) {
					// Mirror case: past the top edge, offset is lowered by the same rule.
					float diff = back.worldCorners[1].y - .95f;
					Vector3 local = offset.localPosition;
					local.y -= lerpAmount * diff;
					local.y = Mathf.Clamp(local.y, clampMin, clampMax);
					offset.localPosition = local;
					lerpVal = Mathf.Clamp(lerpVal - 1f, 2, lerpAmount);
				} else {
					lerpVal = lerpAmount;
				}
			}
		}
	}
	
	private void SwitchSide()
    {
        // Negating keeps the magnitude. Receivers without a ChangedSide method are skipped because
        // of DontRequireReceiver.
        uiOffset.x = -uiOffset.x;
        lineLeft.SetActive(uiOffset.x > 0);
        lineRight.SetActive(uiOffset.x < 0);
        if (itemsToNotify.Length > 0)
        {
            for (int i = 0; i < itemsToNotify.Length; i++)
            {
                itemsToNotify[i].SendMessage("ChangedSide", uiOffset.x, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
