using UnityEngine;

/// <summary>
/// Inspector for a talking NPC marker: its in-game name, dialogue stages and the actions run when
/// the dialogue finishes. Expects NPCMarker.current to be set when opened.
/// </summary>
public class UINPCInspector : MonoBehaviour
{
	public static UINPCInspector inst = null;

	public GameObject root;
	public UIControlPosition positionControl;
	public UIContainer container;
	public UILabel nameLabel;
	public UILabel dialogueLabel;
	public UILabel onFinishedLabel;

	NPCMarker inspecting;

	void Awake()
	{
		inst = this;
		root.SetActive(false);
	}

	void Populate()
	{
		inspecting = NPCMarker.current;
		nameLabel.text = string.IsNullOrEmpty(inspecting.npcGameName) ? "[999999]NO NAME" : inspecting.npcGameName.ToUpper();
		dialogueLabel.text = string.Format("[996699]DIALOGUE [ffffff]{0} [999999]STAGES", inspecting.displayText.Count);
		onFinishedLabel.text = string.Format("[996699]ON FINISHED DIALOGUE [ffffff]{0} [999999]ACTIONS", inspecting.onFinishedDialog.Count);
	}

	public void Toggle(bool state)
	{
		root.SetActive(state);
		LevelManager.inst.uiOpen = state;

		if (!state)
		{
			positionControl.SetTarget(null);
			LevelManager.inst.UpdateEditorControllerDisplay(true);
		}
		else
		{
			positionControl.SetTarget(NPCMarker.current.transform);
			IC.inst.ConsumeClick();
			GamepadManager.inst.SetUIContainer(IC.inst.masterID, container, false, false, true);
			Populate();
		}
	}

	public void OnLostContainerFocus()
	{
		Toggle(false);
	}
}
