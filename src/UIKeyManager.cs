/*
 * Shows a strip of up to five key icons for the doors in the level. The first Show(true) after
 * each enable hides every key, then reveals one icon per requiresKey value found on props' doors,
 * sizes the backing and slides the root up. Later opens only slide the root up, and Show(false)
 * slides it down. A LockKeys value maps to _keys index value minus one, which SetKeyState,
 * SetKeyCollected and FlashKeyNow all rely on.
 */
using UnityEngine;
using System.Collections;

public class UIKeyManager : MonoBehaviour {

	public static UIKeyManager inst;

	public Transform _root;
	public UITableCentre _table;
	public UISprite[] _keys;
	public UISprite _back;
	public Color[] keyColorsOff;

	private bool populated;

	public void Reset() {
		// Expects _keys and keyColorsOff to hold at least five entries.
		for (int i = 0; i < 5; i++) {
			_keys[i].color = keyColorsOff[i];
		}
	}

	private float flashDelay = 0.25f;

	void OnEnable() {
		inst = this;
		// Clearing populated makes the next Show(true) rebuild the key list.
		populated = false;
	}

	void OnDisable() {
		inst = null;
	}

	public void Show(bool state) {
		Go.killAllTweensWithTarget(_root);
		if (state && !populated) {
			for (int i = 1; i < 6; i++) {
				SetKeyState((LockKeys)i, false);
			}

			bool atLeastOne = false;
			for (int i = 0; i < PropManager.inst._props.Count; i++) {
				if(PropManager.inst._props[i]._door != null && PropManager.inst._props[i]._door.requiresKey > 0) {
					SetKeyState((LockKeys)PropManager.inst._props[i]._door.requiresKey, true);
					atLeastOne = true;
				}
			}

			// If no door needs a key, populated stays false, so the next Show(true) scans again
			// and the root does not slide in.
			if (atLeastOne) {
				populated = true;
				_table.Reposition(0);
				int keysVisible = 0;
				for (int i = 0; i < 5; i++) {
					if (_keys[i].cachedGameObject.activeSelf) {
						keysVisible++;
					}
				}
				// Each visible key takes 82 units, with a floor of 100: three keys give 246, and a
				// single key gives 100.
				_back.width = Mathf.Max(100, keysVisible * 82);
				Go.to(_root, 0.5f, new GoTweenConfig().localPosition(new Vector3(0, 35, 0)).setEaseType(GoEaseType.QuadOut));
			}
		} else if (state) {
			Go.to(_root, 0.5f, new GoTweenConfig().localPosition(new Vector3(0,35,0)).setEaseType(GoEaseType.QuadOut));
		} else {
			Go.to(_root, 0.5f, new GoTweenConfig().localPosition(new Vector3(0,-100,0)).setEaseType(GoEaseType.QuadIn));
		}
	}

	public void SetKeyState(LockKeys key, bool state) {
		int ki = (int)key - 1;
		NGUITools.SetActive(_keys[ki].cachedGameObject, state);
	}

	public void SetKeyCollected(LockKeys key) {
		int ki = (int)key - 1;
		_keys[ki].color = GM.inst.keyColors[ki];

		Go.to(_keys[ki].cachedTransform, 0.25f, new GoTweenConfig().scale(new Vector3(1.5f, 1.5f, 1.5f)).setEaseType(GoEaseType.QuadOut));
		Go.to(_keys[ki].cachedTransform, 0.25f, new GoTweenConfig().scale(Vector3.one).setDelay(0.3f).setEaseType(GoEaseType.QuadIn));
	}

	public void FlashKey(LockKeys key) {
		StartCoroutine(FlashKeyNow(key));
	}

	IEnumerator FlashKeyNow(LockKeys key) {
		int ki = (int)key-1;
		if (ki < 0 || ki >= _keys.Length) { 
			yield break; 
		}

		_keys[ki].color = GM.inst.keyColors[ki];
		yield return new WaitForSeconds(flashDelay);
		_keys[ki].color = keyColorsOff[ki];
		yield return new WaitForSeconds(flashDelay);
		_keys[ki].color = GM.inst.keyColors[ki];
		yield return new WaitForSeconds(flashDelay);
		_keys[ki].color = keyColorsOff[ki];
		yield return new WaitForSeconds(flashDelay);
		_keys[ki].color = GM.inst.keyColors[ki];
		yield return new WaitForSeconds(flashDelay);
		_keys[ki].color = keyColorsOff[ki];

		// The blink ends on the off colour, then returns to the lit colour only when doorKeys
		// holds a positive count for this key.
		if (LevelManager.inst.doorKeys.ContainsKey(key) && LevelManager.inst.doorKeys[key] > 0) {
			_keys[ki].color = GM.inst.keyColors[ki];
		}
	}
}
