/*
 * Shows an NPC dialogue bubble over a world position. LateUpdate projects follow's position
 * through the player camera into UI space and moves moveRoot there. UpdateDisplay(int) renders one
 * given line and sizes the background to it. The parameterless UpdateDisplay steps stage through
 * attachedMarker's lines and hides the object after the last one. A split-screen switch clears the
 * cached camera so Position picks it again.
 */
using UnityEngine;

public class UIDialogueDisplay : MonoBehaviour {

	public Transform follow;
	public Transform moveRoot;
	public UILabel label;
	public UIWidget back;
	public CharController attachedCharacter;
	public NPCMarker attachedMarker;
	public GameObject nextObject;
	[HideInInspector]
	public int stage=0;
	
	Camera playerCamera;
	Camera enemyCamera;
	Camera uiCamera;
	
	Vector3 pos;

    void OnEnable()
    {
        CameraManager.onSplitScreenSwitch += onSplitScreenSwitched;
    }
	
	void OnDisable() {
        CameraManager.onSplitScreenSwitch -= onSplitScreenSwitched;
        stage = -1;
	}
	
	void Start() {
		uiCamera = UICamera.mainCamera;
	}
	
	void LateUpdate() {
        if (GM.isQuitting)
            return;
		if(follow != null) {
			Position(follow.position);
		}
	}
	
	public void UpdateDisplay(int val) {
		var text = attachedMarker.GetText(val, true, attachedCharacter);
		label.text = text.ToUpper();
		label.MarkAsChanged();
		// The background is padded 40 units beyond the label width.
		back.width =  (int)label.localSize.x + 40;
		back.MarkAsChanged();
		// The "next" marker shows only when lines remain. With 3 lines it shows at stage 1 and
		// hides at stage 2.
		bool enabled = stage < attachedMarker.displayText.Count - 1;
		NGUITools.SetActive(nextObject, enabled);
	}
	
	public void UpdateDisplay() {
		stage++;
		// Stepping past the last line wraps to -1 and hides the bubble; the following call
		// restarts at 0.
		if(stage == attachedMarker.displayText.Count)
			stage = -1;
		NGUITools.SetActive(nextObject, stage < attachedMarker.displayText.Count - 1);
		if(stage == -1) {
			gameObject.SetActive(false);
		} else {
			gameObject.SetActive(true);
			label.text = attachedMarker.GetText(stage, true, attachedCharacter);
		}
	}
	
	public void RemoveDisplay() {
		NGUITools.SetActive(moveRoot.parent.gameObject, false);
		// Destroys moveRoot's parent, so the whole bubble hierarchy goes.
		Destroy(moveRoot.parent.gameObject);
	}
	
	void Position(Vector3 worldPos) {
		
		if(playerCamera == null) {
            // In split screen, the camera matching the attached character is used; otherwise
            // camera 0 is used.
            if(CameraManager.inst.isSplitscreen)
                playerCamera = CameraManager.inst.theCameras[attachedCharacter.rpgCharacter.cameraID];
            else
                playerCamera = CameraManager.inst.theCameras[0];
            
		}
		pos = playerCamera.WorldToScreenPoint(worldPos);
		
		pos = uiCamera.ScreenToWorldPoint(pos);
		// The depth from WorldToScreenPoint carries through, so z is zeroed to put the bubble on
		// the UI plane.
		pos.z = 0;
		moveRoot.position = pos;
	}
	
	void onSplitScreenSwitched() {
		enemyCamera = null;
		playerCamera = null;
	}
}
