// Stand-in for uTools (static logging helper): logs through Debug.Log/LogWarning/LogError, the colour is not shown.
using UnityEngine;

public static class uTools
{
	public static void Log(object message, Color color = default(Color))
	{
		Debug.Log(message);
	}

	public static void Log(object message, string hexColor)
	{
		Debug.Log(message);
	}

	public static void LogWarning(object message, Color color = default(Color))
	{
		Debug.LogWarning(message);
	}

	public static void LogError(object message, Color color = default(Color))
	{
		Debug.LogError(message);
	}

	public static Color RGB2Color(int r, int g, int b)
	{
		return new Color(r / 255f, g / 255f, b / 255f);
	}
}
