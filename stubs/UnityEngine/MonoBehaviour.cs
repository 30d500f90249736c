// Stand-in for the Unity engine (UnityEngine.MonoBehaviour): game scripts; messages, coroutines and Invoke run by Engine.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = this, routine = routine };
			Engine.routines.Add(c);
			Engine.Step(c);
			return c;
		}
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var routine = Engine.Run(this, Engine.Method(GetType(), methodName, value != null), value) as IEnumerator;
			if (routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			Coroutine c = StartCoroutine(routine);
			if (c != null) c.method = methodName;
			return c;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Engine.routines) if (c.owner == this && c.method == methodName) c.done = true;
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Engine.routines) if (c.owner == this) c.done = true;
		}

		/// <summary>
		/// Unity's CancelInvoke and InvokeRepeating are absent from this stub.
		/// </summary>
		public void Invoke(string methodName, float time) { Engine.invokes.Add((this, methodName, Time.time + time)); }

		public static void print(object message) { Debug.Log(message); }
	}
}
