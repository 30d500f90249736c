using UnityEngine;

/// <summary>
/// Floating health bar and name over one character, placed through the local player's camera.
/// </summary>
public class UIPlayerDisplay : MonoBehaviour
{
	public CharController attachedCharacter;

	public UISlider healthSlider;
	public UILabel label;

	void LateUpdate()
	{
		if (this.attachedCharacter == null || this.attachedCharacter.uiTarget == null || UICamera.mainCamera == null)
		{
			return;
		}
		int cam = Mathf.Max(GM.theCharacter.cameraID, 0);
		if (CameraManager.inst.theCameras.Count <= cam)
		{
			return;
		}
		Vector3 pos = CameraManager.inst.theCameras[cam].WorldToScreenPoint(this.attachedCharacter.uiTarget.position);
		pos = UICamera.mainCamera.ScreenToWorldPoint(pos);
		pos.z = 0f;
		this.transform.position = pos;
	}

	/// <summary>
	/// Health is shown as a 0..1 fraction of the character's starting health.
	/// </summary>
	public void UpdateInfo()
	{
		if (this.attachedCharacter != null && this.attachedCharacter.startHealth > 0f)
		{
			this.healthSlider.value = this.attachedCharacter.Health / this.attachedCharacter.startHealth;
		}
	}

	public void UpdateLabel(string text)
	{
		this.label.text = text;
	}

	public void ToggleDisplay(bool state)
	{
		NGUITools.SetActive(this.gameObject, state);
	}

	/// <summary>
	/// Destroys the whole widget that UIManager placed under its anchor.
	/// </summary>
	public void RemoveDisplay()
	{
		Transform t = this.transform;
		while (t.parent != null && t.parent != UIManager.inst.enemyDisplayAnchor)
		{
			t = t.parent;
		}
		Destroy(t.gameObject);
	}
}
