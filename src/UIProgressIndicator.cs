using UnityEngine;

/// <summary>
/// Modal progress panel for long downloads and uploads: a title, a message and a progress bar.
/// </summary>
public class UIProgressIndicator : MonoBehaviour
{
	public static UIProgressIndicator inst;

	public GameObject root;
	public UILabel titleLabel;
	public UILabel messageLabel;
	public UISlider progressBar;

	void Awake()
	{
		inst = this;
	}

	public void Show(string title, string message, float progress = 0f)
	{
		titleLabel.text = title;
		UpdateProgress(message, progress);
		NGUITools.SetActive(root, true);
	}

	/// <summary>
	/// Progress is the fraction done, 0 to 1.
	/// </summary>
	public void UpdateProgress(string message, float progress)
	{
		messageLabel.text = message;
		progressBar.value = Mathf.Clamp01(progress);
	}

	public void Close()
	{
		NGUITools.SetActive(root, false);
	}
}
