using System.Collections.Generic;

/// <summary>
/// The control hints one screen shows: pad buttons with their labels, and mouse/keyboard hints
/// (key, mouse button, label). inputType picks which set UIControllerDisplay shows.
/// </summary>
public class InputHelpData
{
	public class Entry
	{
		public GamePadInput button;
		public string key;
		public string mouse;
		public string label;
	}

	public InputMode inputType;
	public List<Entry> gamepadEntries = new List<Entry>();
	public List<Entry> mouseEntries = new List<Entry>();

	public void AddGamepadEntry(GamePadInput button, string label)
	{
		gamepadEntries.Add(new Entry { button = button, label = label });
	}

	public void AddMouseEntry(string key, string mouse, string label)
	{
		mouseEntries.Add(new Entry { key = key, mouse = mouse, label = label });
	}
}
