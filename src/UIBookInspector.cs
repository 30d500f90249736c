using UnityEngine;

/// <summary>
/// Inspector for a book, lectern or invisible NPC marker: shows its page count and first page.
/// Expects NPCMarker.current to be set when opened.
/// </summary>
public class UIBookInspector : MonoBehaviour
{
	public static UIBookInspector inst = null;

	public GameObject root;
	public UIControlPosition positionControl;
	public UIContainer container;
	public UILabel pageCountLabel;
	public UILabel displayText;

	NPCMarker inspecting;

	void Awake()
	{
		inst = this;
		root.SetActive(false);
	}

	void Populate()
	{
		inspecting = NPCMarker.current;
		pageCountLabel.text = string.Format("[999999]PAGES [ffffff]{0}", inspecting.displayText.Count);
		displayText.text = inspecting.displayText.Count > 0 ? inspecting.displayText[0] : string.Empty;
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
