/*
 * Registers a secondary camera rig with CameraManager by appending each of its parts to the
 * manager's parallel per-camera lists, and later removes them at the same index.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The rig of a second player's camera. Connect adds its parts to CameraManager's per-camera lists
/// (as the next index, after the scene's first camera); Disconnect takes them out again and
/// removes the rig.
/// </summary>
public class CameraConnector : MonoBehaviour
{
	public Transform cameraRotate;
	public Transform cameraPitch;
	public Transform cameraPosition;
	public Transform cameraPivot;
	public Transform actualCamera;
	public Camera theCamera;
	public Antialiasing cameraAA;
	public VignetteAndChromaticAberration cameraV;
	public SSAOHL ao;
	public Light inventoryLight;
	public Camera maskCamera;
	public Vector3 rotationDelta;
	public Vector3 positionDelta;
	public Vector3 positionDeltaMenu;

	/// <summary>
	/// Adds exactly one entry to every list, so all lists stay the same length and one index names
	/// the same camera in each. The pivot X delta and the last focus time start at 0.
	/// </summary>
	public void Connect()
	{
		CameraManager cm = CameraManager.inst;
		cm._transform.Add(transform);
		cm.cameraRotate.Add(cameraRotate);
		cm.cameraPitch.Add(cameraPitch);
		cm.cameraPosition.Add(cameraPosition);
		cm.cameraPivot.Add(cameraPivot);
		cm.cameraPivotXdelta.Add(0f);
		cm.actualCamera.Add(actualCamera);
		cm.theCameras.Add(theCamera);
		cm.cameraAA.Add(cameraAA);
		cm.cameraV.Add(cameraV);
		cm.ao.Add(ao);
		cm.inventoryLight.Add(inventoryLight);
		cm.maskCameras.Add(maskCamera);
		cm.rotationDelta.Add(rotationDelta);
		cm.positionDelta.Add(positionDelta);
		cm.positionDeltaMenu.Add(positionDeltaMenu);
		cm.lastFocusTime.Add(0f);
	}

	public void Disconnect()
	{
		CameraManager cm = CameraManager.inst;
		// IndexOf gives -1 when this rig was never connected. The test below also skips index 0,
		// so the scene's first camera is never removed; the rig is destroyed in every case.
		int i = cm._transform.IndexOf(transform);
		if (i > 0)
		{
			// Removing at the same index from every list keeps them aligned. Cameras after this
			// one shift down: with three cameras, disconnecting index 1 moves the third to index
			// 1.
			cm._transform.RemoveAt(i);
			cm.cameraRotate.RemoveAt(i);
			cm.cameraPitch.RemoveAt(i);
			cm.cameraPosition.RemoveAt(i);
			cm.cameraPivot.RemoveAt(i);
			cm.cameraPivotXdelta.RemoveAt(i);
			cm.actualCamera.RemoveAt(i);
			cm.theCameras.RemoveAt(i);
			cm.cameraAA.RemoveAt(i);
			cm.cameraV.RemoveAt(i);
			cm.ao.RemoveAt(i);
			cm.inventoryLight.RemoveAt(i);
			cm.maskCameras.RemoveAt(i);
			cm.rotationDelta.RemoveAt(i);
			cm.positionDelta.RemoveAt(i);
			cm.positionDeltaMenu.RemoveAt(i);
			cm.lastFocusTime.RemoveAt(i);
		}
		Destroy(gameObject);
	}
}
