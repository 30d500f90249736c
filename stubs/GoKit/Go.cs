// Stand-in for GoKit (prime31) Go: starts tweens and runs them each frame from a hidden DontDestroyOnLoad object.
using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour
{
	static readonly List<GoTween> tweens = new List<GoTween>();
	static Go runner;

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		if (runner == null)
		{
			// A missing runner means a fresh world (first use or after a reset): old tweens are dropped.
			tweens.Clear();
			GameObject g = new GameObject("GoKit");
			g.hideFlags = HideFlags.HideAndDontSave;
			DontDestroyOnLoad(g);
			runner = g.AddComponent<Go>();
		}
		GoTween tween = new GoTween(target, duration, config);
		tweens.Add(tween);
		return tween;
	}

	public static void killAllTweensWithTarget(object target)
	{
		tweens.RemoveAll(t => ReferenceEquals(t.target, target));
	}

	void Update()
	{
		foreach (GoTween t in tweens.ToArray())
			if (tweens.Contains(t) && t.tick(Time.deltaTime))
				tweens.Remove(t);
	}
}
