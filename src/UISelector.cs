using UnityEngine;

[ExecuteInEditMode]
public class UISelector : MonoBehaviour
{
    private int oldWidth;
	public int controlWidth = 500;
	public static UISelector current = null;
	
	public string[] listDescriptions;
	public int startIndex;
	
	public Transform _highlight;
	public Transform _strip;
	public Transform _buttonLeft;
	public Transform _buttonRight;
	public Transform _title;

	public UILabel _labelTitle;
	public UILabel _labelDescription;
	
	private UISelectorButton uiButtonLeft;
	private UISelectorButton uiButtonRight;
	
	void Awake()
	{
		uiButtonLeft = _buttonLeft.GetComponent<UISelectorButton>();
		uiButtonRight = _buttonRight.GetComponent<UISelectorButton>();
		SetListDescription();
	}
	
    void Update()
    {
        if (controlWidth != oldWidth && controlWidth > 400 && controlWidth < 800)
        {
            var f = (float)controlWidth;
            _highlight.localScale = new Vector3(f, 60, 1);

            var h = Mathf.Round(f * 0.5f);
            _buttonLeft.localPosition = new Vector3((-h) + 7, 0, 0);
            _buttonRight.localPosition = new Vector3(h - 7, 0, 0);

            _strip.localScale = new Vector3(f - 180, 50, 1);
            _title.localPosition = new Vector3(-h + 240, 0, 0);

            oldWidth = controlWidth;
        }
#if UNITY_EDITOR
        SetListDescription();
#endif
    }
	
	void SetListDescription(int dir = 0)
	{
		startIndex = Mathf.Clamp(startIndex + dir, 0, listDescriptions.Length - 1);
		_labelDescription.text = listDescriptions[startIndex];
	}
	
	public void ChangeSelection(int dir)
	{
		SetListDescription(dir);
        uiButtonLeft.isEnabled = startIndex > 0;
        uiButtonRight.isEnabled = startIndex < listDescriptions.Length - 1;
    }
}
