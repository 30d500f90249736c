using UnityEngine;

/// <summary>
/// A row of colour swatches; clicking one selects it and sends GrabSwatchID(index) to the target.
/// </summary>
public class UIColorSwatchController : MonoBehaviour
{
	/// <summary>
	/// One swatch of the row; a click selects its index in the controller.
	/// </summary>
	public class Swatch : MonoBehaviour
	{
		public UIColorSwatchController controller;
		public int index;
		public UISprite sprite;
		public GameObject selectedMark;

		void OnClick()
		{
			this.controller.Select(this.index);
		}

		public void SetSelected(bool state)
		{
			NGUITools.SetActive(this.selectedMark, state);
		}
	}

	public Swatch[] swatches;
	public Color[] colors;
	public GameObject target;
	public int currentSwatch;

	void Awake()
	{
		for (int i = 0; i < this.swatches.Length; i++)
		{
			this.swatches[i].controller = this;
			this.swatches[i].index = i;
		}
		this.PopulateSwatchColours(this.colors);
	}

	/// <summary>
	/// One swatch per colour, in order; swatches beyond the colours hide. None stays selected.
	/// </summary>
	public void PopulateSwatchColours(Color[] newColors)
	{
		this.colors = newColors;
		for (int i = 0; i < this.swatches.Length; i++)
		{
			bool used = i < newColors.Length;
			NGUITools.SetActive(this.swatches[i].gameObject, used);
			if (used)
			{
				this.swatches[i].sprite.color = newColors[i];
			}
			this.swatches[i].SetSelected(false);
		}
	}

	public void ClearSwatchColours()
	{
		this.PopulateSwatchColours(new Color[0]);
	}

	public void SetStartSwatch(int index)
	{
		this.currentSwatch = index;
		for (int i = 0; i < this.swatches.Length; i++)
		{
			this.swatches[i].SetSelected(i == index);
		}
	}

	void Select(int index)
	{
		this.SetStartSwatch(index);
		if (this.target != null)
		{
			this.target.SendMessage("GrabSwatchID", index, SendMessageOptions.DontRequireReceiver);
		}
	}
}
