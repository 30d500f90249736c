using UnityEngine;

/// <summary>
/// In-game name plate over an NPC; follows attachedNPC on the first player's camera.
/// </summary>
public class UINPCDisplay : MonoBehaviour
{
	public Transform attachedNPC;
	public Transform moveRoot;
	public UILabel gameName;

	void LateUpdate()
	{
		bool show = attachedNPC != null && GM.theCharacter.controller != null && !GM.theCharacter.controller.inMenu;
		if (moveRoot.gameObject.activeSelf != show)
			NGUITools.SetActive(moveRoot.gameObject, show);
		if (!show)
			return;

		Vector3 pos = CameraManager.inst.theCameras[GM.theCharacter.cameraID].WorldToScreenPoint(attachedNPC.position);
		pos = UICamera.mainCamera.ScreenToWorldPoint(pos);
		pos.z = 0;
		moveRoot.position = pos;
	}

	public void UpdateGameName(string txt)
	{
		gameName.text = txt.ToUpper();
	}
}
