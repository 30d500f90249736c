// Stand-in for NGUI (UILabel): holds its text, measures it roughly; draws nothing.
using UnityEngine;

public class UILabel : UIWidget
{
	public int fontSize = 16;
	string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }

	/// <summary>Rough printed size: half the font size per character of the longest line, one font size per line.</summary>
	public Vector2 printedSize
	{
		get
		{
			if (mText.Length == 0) return Vector2.zero;
			string[] lines = mText.Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
			return new Vector2(longest * fontSize * 0.5f, lines.Length * fontSize);
		}
	}
}
