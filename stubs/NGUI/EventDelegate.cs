// Stand-in for NGUI (EventDelegate): a callback or a target's method by name, run in lists.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	// The method's arguments: each the value of a field of an object (as the inspector links them).
	public Parameter[] parameters = new Parameter[0];
	Callback mCallback;

	public class Parameter
	{
		public Object obj;
		public string field;
		public Parameter(Object obj, string field) { this.obj = obj; this.field = field; }
		public object value { get { return obj.GetType().GetField(this.field).GetValue(obj); } }
	}

	public EventDelegate(Callback call) { mCallback = call; }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public bool Execute()
	{
		if (mCallback != null) { mCallback(); return true; }
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		MethodInfo m = null;
		for (System.Type t = target.GetType(); t != null && m == null; t = t.BaseType)
			foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (c.Name == methodName && c.GetParameters().Length >= parameters.Length && (c.GetParameters().Length == parameters.Length || c.GetParameters()[parameters.Length].IsOptional)) { m = c; break; }
		if (m == null) return false;
		// Arguments the inspector leaves out take their defaults.
		object[] args = System.Array.ConvertAll(m.GetParameters(), p => p.Position < parameters.Length ? parameters[p.Position].value : p.DefaultValue);
		// The called method's own exception, as a direct call would throw it.
		try { m.Invoke(target, args.Length == 0 ? null : args); } catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		return true;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; ++i)
			if (list[i] != null) list[i].Execute();
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		return Add(list, callback);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		return list.RemoveAll(d => d != null && d.mCallback == callback) > 0;
	}
}
