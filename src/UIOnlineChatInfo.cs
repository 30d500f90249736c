using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The online chat log: the newest maxLines messages, oldest first.
/// </summary>
public class UIOnlineChatInfo : MonoBehaviour
{
	public static UIOnlineChatInfo inst;

	public UILabel chatLabel;
	public int maxLines = 8;

	private List<string> lines = new List<string>();

	/// <summary>
	/// Printed size of the log, used to place the chat input below it.
	/// </summary>
	public Vector2 chatSize
	{
		get { return chatLabel.printedSize; }
	}

	void Awake()
	{
		inst = this;
	}

	public void AddInfoNew(string message)
	{
		lines.Add(message);
		if (lines.Count > maxLines)
			lines.RemoveAt(0);
		chatLabel.text = string.Join("\n", lines.ToArray());
	}

	public void Clear()
	{
		lines.Clear();
		chatLabel.text = string.Empty;
	}
}
