using UnityEngine;

/// <summary>
/// Red border flashed over one player's view when the player takes damage; bigger hits flash
/// brighter. The id picks its slot in the static damageBorders array.
/// </summary>
public class UICharacterDamageBorder : MonoBehaviour
{
	public static UICharacterDamageBorder[] damageBorders = new UICharacterDamageBorder[2];

	public int id;
	public UISprite border;
	public float fadeTime = 0.5f;

	void Awake()
	{
		UICharacterDamageBorder.damageBorders[this.id] = this;
	}

	/// <summary>
	/// 10 damage starts at alpha 0.4 and 70 or more at full; the border then fades out.
	/// </summary>
	public void ShowDamage(float amount)
	{
		NGUITools.SetActive(this.border.cachedGameObject, true);
		this.border.alpha = Mathf.Clamp(0.3f + amount / 100f, 0.3f, 1f);
		TweenAlpha.Begin(this.border.cachedGameObject, this.fadeTime, 0f);
	}

	public void TurnOff()
	{
		this.border.alpha = 0f;
		NGUITools.SetActive(this.border.cachedGameObject, false);
	}
}
