/*
 * Shows the current adventure's name when the object starts and copies the label text into
 * GM.localNameChange whenever the input changes.
 */
using UnityEngine;

public class UIInputPlayerName : MonoBehaviour {
	public UIInput uiInput;
	
	// Use this for initialization
	void Start () {
		uiInput.label.text = AdventureManager.inst.currentAdventure.name;
	}
	
	void OnInputChanged(UIInput input){
		GM.inst.localNameChange = input.label.text;
	}
}
