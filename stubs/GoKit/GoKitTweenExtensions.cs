// Stand-in for GoKit (prime31) GoKitTweenExtensions: one-call tweens on a Transform or Material.
using UnityEngine;

public static class GoKitTweenExtensions
{
	public static GoTween positionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().position(endValue, isRelative));
	}

	public static GoTween localPositionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().localPosition(endValue, isRelative));
	}

	public static GoTween scaleTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().scale(endValue, isRelative));
	}

	public static GoTween scaleTo(this Transform self, float duration, float endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().scale(endValue, isRelative));
	}

	public static GoTween localEulerAnglesTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().localEulerAngles(endValue, isRelative));
	}

	public static GoTween colorTo(this Material self, float duration, Color endValue, string colorName = "_Color")
	{
		return Go.to(self, duration, new GoTweenConfig().materialColor(colorName, endValue));
	}

	public static GoTween shake(this Transform self, float duration, Vector3 shakeMagnitude, GoShakeType shakeType = GoShakeType.Position, int frameMod = 1, bool useLocalProperties = false)
	{
		// This stub drops shakeType and frameMod, so only the position shakes, on every update;
		// GoKit can also shake scale or angles and update only every frameMod frames.
		return Go.to(self, duration, new GoTweenConfig().shake(shakeMagnitude, useLocalProperties));
	}
}
