/*
 * Shows one action option as a label, plus a sprite that marks whether it is the chosen one; Reset
 * fills label, keys and gameObject.
 */
using UnityEngine;

public class UIEventActionToggle : MonoBehaviour {
	public UIControllerKeys keys;
	public UILabel eventLabel;
	public UISprite stateSprite;

	public GameObject _gameObject;
	
	void Reset() {
		eventLabel = GetComponentInChildren<UILabel>();
		keys = GetComponent<UIControllerKeys>();
		_gameObject = gameObject;
	}

	public void Populate(string eventName, bool state) {
		eventLabel.text = eventName;
		stateSprite.enabled = state;
	}
}
