/*
 * On enable, one of the four portraits, chosen at random, shows texture index 1 and the other
 * three show index 0; the panel then fades in over half a second, and FadeOut fades it out.
 */
using UnityEngine;

public class UILogoIntro : MonoBehaviour {
	public UIPanel panel;
	public Transform dragon;
	public Transform logo;

	public UITexture fighter, firelord, icewizard, rogue;
	public Texture2D[] texFI, texFL, texIW, texBR;



	void OnEnable() {
		int[] k = new int[4];
		int i = Random.Range(0, 4);
		k[i] = 1;

		fighter.mainTexture = texFI[k[0]];
		firelord.mainTexture = texFL[k[1]];
		icewizard.mainTexture = texIW[k[2]];
		rogue.mainTexture = texBR[k[3]];

		TweenAlpha.Begin(panel.cachedGameObject, 0.5f, 1f);
	}

	public void FadeOut() {
		TweenAlpha.Begin(panel.cachedGameObject, 0.5f, 0f);
	}
}
