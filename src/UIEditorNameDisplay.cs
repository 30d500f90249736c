using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Editor label with the custom name of a placed object, kept over it through the editor camera.
/// Every live label is in displays, so the item-names setting can switch them all.
/// </summary>
public class UIEditorNameDisplay : MonoBehaviour
{
	public static List<UIEditorNameDisplay> displays = new List<UIEditorNameDisplay>();

	public UILabel nameLabel;
	public Transform followTarget;

	public GameObject _gameObject
	{
		get { return this.gameObject; }
	}

	void Awake()
	{
		UIEditorNameDisplay.displays.Add(this);
	}

	void OnDestroy()
	{
		UIEditorNameDisplay.displays.Remove(this);
	}

	void LateUpdate()
	{
		if (this.followTarget == null || UICamera.mainCamera == null || CameraManager.inst.theCameras.Count == 0)
		{
			return;
		}
		Vector3 pos = CameraManager.inst.theCameras[0].WorldToScreenPoint(this.followTarget.position);
		pos = UICamera.mainCamera.ScreenToWorldPoint(pos);
		pos.z = 0f;
		this.transform.position = pos;
	}

	/// <summary>
	/// The label shows only while the user's item-names setting is on and there is a name.
	/// </summary>
	public void Toggle(bool state)
	{
		NGUITools.SetActive(this.nameLabel.gameObject, state && UserManager.master.s.visualItemnames && !string.IsNullOrEmpty(this.nameLabel.text));
	}
}
