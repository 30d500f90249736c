// Stand-in for GoKit (prime31) GoTweenConfig: the builder naming what a tween moves, its ease, delay and completion handler.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class GoTweenConfig
{
	// Each entry takes the target when the tween starts and returns the setter for an eased 0..1 progress.
	internal readonly List<Func<object, Action<float>>> props = new List<Func<object, Action<float>>>();
	internal GoEaseType easeType = GoEaseType.Linear;
	internal float delay;
	internal Action<AbstractGoTween> onCompleteHandler;

	public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
	{
		return vector(endValue, isRelative, t => t.position, (t, v) => t.position = v);
	}

	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
	{
		return vector(endValue, isRelative, t => t.localPosition, (t, v) => t.localPosition = v);
	}

	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
	{
		return vector(endValue, isRelative, t => t.localScale, (t, v) => t.localScale = v);
	}

	public GoTweenConfig scale(float endValue, bool isRelative = false)
	{
		return scale(new Vector3(endValue, endValue, endValue), isRelative);
	}

	public GoTweenConfig rotation(Vector3 endValue, bool isRelative = false)
	{
		return vector(endValue, isRelative, t => t.eulerAngles, (t, v) => t.eulerAngles = v);
	}

	public GoTweenConfig localRotation(Vector3 endValue, bool isRelative = false)
	{
		return localEulerAngles(endValue, isRelative);
	}

	public GoTweenConfig localEulerAngles(Vector3 endValue, bool isRelative = false)
	{
		return vector(endValue, isRelative, t => t.localEulerAngles, (t, v) => t.localEulerAngles = v);
	}

	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
	{
		props.Add(o =>
		{
			(Func<object, object> get, Action<object, object> set) m = member(o, propertyName);
			float a = Convert.ToSingle(m.get(o));
			float b = isRelative ? a + endValue : endValue;
			return e => m.set(o, a + (b - a) * e);
		});
		return this;
	}

	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
	{
		props.Add(o =>
		{
			(Func<object, object> get, Action<object, object> set) m = member(o, propertyName);
			Color a = (Color)m.get(o);
			Color b = isRelative ? a + endValue : endValue;
			return e => m.set(o, lerp(a, b, e));
		});
		return this;
	}

	public GoTweenConfig setEaseType(GoEaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}

	public GoTweenConfig setDelay(float seconds)
	{
		delay = seconds;
		return this;
	}

	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
	{
		onCompleteHandler = onComplete;
		return this;
	}

	internal GoTweenConfig materialColor(string colorName, Color endValue)
	{
		props.Add(o =>
		{
			Material m = (Material)o;
			Color a = m.GetColor(colorName);
			return e => m.SetColor(colorName, lerp(a, endValue, e));
		});
		return this;
	}

	// Random offsets within the magnitude, fading out; back at the start position at the end.
	internal GoTweenConfig shake(Vector3 magnitude, bool local)
	{
		// GoKit's shake can also move scale and rotation, but this one moves only the position,
		// either local or world.
		props.Add(o =>
		{
			Transform tr = transformOf(o);
			Vector3 start = local ? tr.localPosition : tr.position;
			return e =>
			{
				Vector3 p = start;
				if (e < 1f)
					p += new Vector3(UnityEngine.Random.Range(-magnitude.x, magnitude.x), UnityEngine.Random.Range(-magnitude.y, magnitude.y), UnityEngine.Random.Range(-magnitude.z, magnitude.z)) * (1f - e);
				if (local) tr.localPosition = p; else tr.position = p;
			};
		});
		return this;
	}

	GoTweenConfig vector(Vector3 endValue, bool isRelative, Func<Transform, Vector3> get, Action<Transform, Vector3> set)
	{
		props.Add(o =>
		{
			Transform tr = transformOf(o);
			Vector3 a = get(tr);
			Vector3 b = isRelative ? a + endValue : endValue;
			return e => set(tr, a + (b - a) * e);
		});
		return this;
	}

	static Transform transformOf(object o)
	{
		return o as Transform ?? (o is GameObject g ? g.transform : ((Component)o).transform);
	}

	static Color lerp(Color a, Color b, float e)
	{
		return new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
	}

	static (Func<object, object>, Action<object, object>) member(object o, string name)
	{
		PropertyInfo p = o.GetType().GetProperty(name);
		if (p != null)
			return (p.GetValue, p.SetValue);
		FieldInfo f = o.GetType().GetField(name);
		return (f.GetValue, f.SetValue);
	}
}
