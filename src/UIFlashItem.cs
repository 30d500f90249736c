/*
 * Pulses a widget's alpha between 0.2 and 1 while enabled, each half-cycle lasting flashSpeed
 * seconds.
 */
using UnityEngine;
using System.Collections;

public class UIFlashItem : MonoBehaviour {
	public UIWidget item;
	public float flashSpeed = 1f;
	void OnEnable() {
		StartCoroutine(Flash());
		item.color = new Color(1f, 1f, 1f, 0.2f);
	}

	IEnumerator Flash() {
		// The enabled flag is checked only once per full bright-and-dim cycle.
		while (enabled) {
			TweenAlpha.Begin(item.cachedGameObject, flashSpeed, 1f);
			yield return new WaitForSeconds(flashSpeed);

			TweenAlpha.Begin(item.cachedGameObject, flashSpeed, 0.2f);
			yield return new WaitForSeconds(flashSpeed);
		}
	}
}
