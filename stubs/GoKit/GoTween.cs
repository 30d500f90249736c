// Stand-in for GoKit (prime31) GoTween: moves the configured properties of one target over time with an ease.
using System;
using System.Collections.Generic;

/// <summary>
/// Each tick advances the elapsed time; once the config delay passes, it builds one applier per
/// configured property, then feeds them the eased progress, exactly 1 at the end, when onComplete
/// runs. A destroyed Unity target ends it.
/// </summary>
public class GoTween : AbstractGoTween
{
	internal readonly object target;
	readonly float duration;
	readonly GoTweenConfig config;
	float elapsed;
	List<Action<float>> appliers;

	internal GoTween(object target, float duration, GoTweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		this.config = config;
	}

	// Advances by dt; returns true once finished (end values set, onComplete called) or the target is destroyed.
	internal bool tick(float dt)
	{
		if (target is UnityEngine.Object o && !o)
			return true;
		elapsed += dt;
		float t = elapsed - config.delay;
		if (t < 0f)
			return false;
		if (appliers == null)
		{
			// Start values are taken when the delay is over, as GoKit does.
			appliers = new List<Action<float>>();
			foreach (Func<object, Action<float>> p in config.props)
				appliers.Add(p(target));
		}
		bool done = t >= duration;
		float e = done ? 1f : ease(config.easeType, t / duration);
		foreach (Action<float> a in appliers)
			a(e);
		if (done && config.onCompleteHandler != null)
			config.onCompleteHandler(this);
		return done;
	}

	static float ease(GoEaseType type, float t)
	{
		const double s = 1.70158;
		double u = t - 1;
		switch (type)
		{
			case GoEaseType.QuadIn: return t * t;
			case GoEaseType.QuadOut: return t * (2 - t);
			case GoEaseType.QuadInOut: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
			case GoEaseType.CubicIn: return t * t * t;
			case GoEaseType.CubicOut: return (float)(u * u * u + 1);
			case GoEaseType.CircIn: return (float)(1 - Math.Sqrt(1 - t * t));
			case GoEaseType.SineIn: return (float)(1 - Math.Cos(t * Math.PI / 2));
			case GoEaseType.BackIn: return (float)(t * t * ((s + 1) * t - s));
			case GoEaseType.BackOut: return (float)(u * u * ((s + 1) * u + s) + 1);
			case GoEaseType.BounceOut: return bounceOut(t);
			case GoEaseType.BounceInOut: return t < 0.5f ? (1 - bounceOut(1 - 2 * t)) / 2 : (bounceOut(2 * t - 1) + 1) / 2;
			case GoEaseType.ElasticOut: return t <= 0f ? 0f : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * 2 * Math.PI / 3) + 1);
			default: return t;
		}
	}

	static float bounceOut(float t)
	{
		if (t < 1 / 2.75f) return 7.5625f * t * t;
		if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
