using UnityEngine;

/// <summary>
/// Small bar that follows a world object (a mine's fuse), placed through the local player's
/// camera.
/// </summary>
public class UISliderDisplay : MonoBehaviour
{
	public Transform attachedObject;
	public UISlider slider;

	void LateUpdate()
	{
		if (this.attachedObject == null || UICamera.mainCamera == null)
		{
			return;
		}
		int cam = Mathf.Max(GM.theCharacter.cameraID, 0);
		if (CameraManager.inst.theCameras.Count <= cam)
		{
			return;
		}
		Vector3 pos = CameraManager.inst.theCameras[cam].WorldToScreenPoint(this.attachedObject.position);
		pos = UICamera.mainCamera.ScreenToWorldPoint(pos);
		pos.z = 0f;
		this.transform.position = pos;
	}

	public void UpdateSlider(float value)
	{
		this.slider.value = value;
	}
}
