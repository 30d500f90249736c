/*
 * On Start, sizes the sprite to the adjusted screen dimensions times the multipliers, for each
 * enabled axis. A disabled axis takes its size from the transform's local scale. For example, a
 * width of 1920 with multiplyWidth 0.5 gives 960.
 */
using UnityEngine;

public class UIBackSizer : MonoBehaviour
{
	public UISprite _sprite;

	public bool sizeWidth = true;

	public float multiplyWidth = 1f;

	public bool sizeHeight = true;

	public float multiplyHeight = 1f;

	private void Start()
	{
		Vector3 spriteSize = new Vector3(base.transform.localScale.x, base.transform.localScale.y, 1f);
		if (this.sizeWidth)
		{
			spriteSize.x = UIRootBetter.adjustedScreenDimensions.x * this.multiplyWidth;
		}
		if (this.sizeHeight)
		{
			spriteSize.y = UIRootBetter.adjustedScreenDimensions.y * this.multiplyHeight;
		}
		// Sizes are rounded to the nearest whole pixel.
		this._sprite.width = Mathf.RoundToInt(spriteSize.x);
		this._sprite.height = Mathf.RoundToInt(spriteSize.y);
	}
}
