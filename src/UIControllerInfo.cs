using UnityEngine;

/// <summary>
/// The start-up prompt asking the players to pick the master controller.
/// </summary>
public class UIControllerInfo : MonoBehaviour
{
	public static UIControllerInfo inst;

	public GameObject root;
	public UILabel messageLabel;

	void Awake()
	{
		UIControllerInfo.inst = this;
	}

	public void ShowMessage(string message)
	{
		this.messageLabel.text = message;
		this.messageLabel.alpha = 1f;
		NGUITools.SetActive(this.root, true);
	}

	/// <summary>
	/// Called every frame while the prompt waits; the text pulses once a second in real time.
	/// </summary>
	public void FlashMessage()
	{
		this.messageLabel.alpha = 0.4f + 0.6f * Mathf.PingPong(RealTime.time * 2f, 1f);
	}

	public void CloseMessage()
	{
		NGUITools.SetActive(this.root, false);
	}
}
