using UnityEngine;

/// <summary>
/// The control hints bar of one view: one row per entry of an InputHelpData, pad buttons or
/// mouse/keyboard hints by the data's inputType. The id picks its slot in the static displays
/// array.
/// </summary>
public class UIControllerDisplay : MonoBehaviour
{
	public static UIControllerDisplay[] displays = new UIControllerDisplay[2];

	public int id;
	public GameObject root;
	public UIGrid grid;
	public UISprite[] rowIcons;
	public UILabel[] rowLabels;
	public float fadeTime = 0.2f;

	// Button icons indexed by GamePadInput; the PlayStation set is used for those pads.
	public string[] buttonSprites;
	public string[] psButtonSprites;

	// The character whose pad the icons are drawn for; taken again when cleared.
	public Character cachedChar;

	private Vector3 basePos;

	void Awake()
	{
		UIControllerDisplay.displays[this.id] = this;
		this.basePos = this.root.transform.localPosition;
	}

	/// <summary>
	/// Ids outside the displays use the first one.
	/// </summary>
	public static UIControllerDisplay inst(int id = 0)
	{
		return UIControllerDisplay.displays[(id > 0 && id < UIControllerDisplay.displays.Length) ? id : 0];
	}

	/// <summary>
	/// Fills and fades in. xOffset moves the bar sideways; stayCentered drops the view's own
	/// offset so the bar stays at the screen centre.
	/// </summary>
	public void UpdateDisplay(InputHelpData data, float xOffset = 0f, bool stayCentered = false)
	{
		bool wasShown = this.root.activeSelf;
		this.Fill(data, xOffset, stayCentered);
		TweenAlpha t = TweenAlpha.Begin(this.root, wasShown ? 0f : this.fadeTime, 1f);
		t.onFinished.Clear();
	}

	public void UpdateDisplayImmediate(InputHelpData data, float xOffset = 0f, bool stayCentered = false)
	{
		this.Fill(data, xOffset, stayCentered);
		TweenAlpha.Begin(this.root, 0f, 1f).onFinished.Clear();
	}

	void Fill(InputHelpData data, float xOffset, bool stayCentered)
	{
		if (this.cachedChar == null && GM.theCharacters.Count > this.id)
		{
			this.cachedChar = GM.theCharacters[this.id];
		}
		int brand = (this.cachedChar != null) ? IC.inst.GetControllerBrand(this.cachedChar.controllerID) : -1;
		string[] sprites = (brand == (int)ControllerBrand.PS4 || brand == (int)ControllerBrand.PS3) ? this.psButtonSprites : this.buttonSprites;
		bool pad = data.inputType == InputMode.Controller;
		int count = pad ? data.gamepadEntries.Count : data.mouseEntries.Count;
		for (int i = 0; i < this.rowLabels.Length; i++)
		{
			NGUITools.SetActive(this.rowLabels[i].cachedGameObject, i < count);
			if (i >= count)
			{
				continue;
			}
			InputHelpData.Entry e = pad ? data.gamepadEntries[i] : data.mouseEntries[i];
			string icon = pad ? ((int)e.button < sprites.Length ? sprites[(int)e.button] : null) : e.mouse;
			NGUITools.SetActive(this.rowIcons[i].cachedGameObject, !string.IsNullOrEmpty(icon));
			this.rowIcons[i].spriteName = icon;
			this.rowLabels[i].text = (pad || string.IsNullOrEmpty(e.key)) ? e.label : string.Format("[ffffff]{0}[-] {1}", e.key, e.label);
		}
		this.root.transform.localPosition = new Vector3((stayCentered ? 0f : this.basePos.x) + xOffset, this.basePos.y, this.basePos.z);
		NGUITools.SetActive(this.root, true);
		if (this.grid != null)
		{
			this.grid.Reposition();
		}
	}

	/// <summary>
	/// Fades out, then hides.
	/// </summary>
	public void HideDisplay()
	{
		if (!this.root.activeSelf)
		{
			return;
		}
		TweenAlpha t = TweenAlpha.Begin(this.root, this.fadeTime, 0f);
		EventDelegate.Set(t.onFinished, this.HideDisplayImmediate);
	}

	public void HideDisplayImmediate()
	{
		TweenAlpha.Begin(this.root, 0f, 0f).onFinished.Clear();
		NGUITools.SetActive(this.root, false);
	}
}
