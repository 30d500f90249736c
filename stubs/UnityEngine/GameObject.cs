// Stand-in for the Unity engine (UnityEngine.GameObject): components, activation, tags, layers, Find, messages.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps a list of components with the transform first, so GetComponent&lt;Transform&gt; finds
	/// it before any other. Scene objects are also kept in Engine.objects, which Find searches.
	/// SetActive calls Engine.Activate only when activeInHierarchy actually changes. AddComponent
	/// adds any RequireComponent types first and wakes a MonoBehaviour at once when it is added to
	/// an active scene object.
	/// </summary>
	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool on = true, keep, inScene = true;
		internal GameObject owner; // a placeholder lives as long as the object it was made for
		public int layer;
		public string tag = "Untagged";
		public Transform transform { get; }

		public GameObject(string name = "New Game Object", params System.Type[] components)
		{
			nm = name;
			transform = new Transform { go = this };
			this.components.Add(transform);
			Engine.objects.Add(this);
			foreach (System.Type t in components) AddComponent(t);
		}

		// A prefab/asset: not in the scene (not found, not updated, not destroyed by loads); Instantiate gives a scene object.
		internal static GameObject NewAsset(string name)
		{
			var g = new GameObject(name) { inScene = false };
			Engine.objects.Remove(g);
			return g;
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return on; } }
		public bool activeInHierarchy { get { return on && (transform.p is null || transform.p.go.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (on == value) return;
			bool was = activeInHierarchy;
			on = value;
			if (was != activeInHierarchy) Engine.Activate(this, value);
		}

		/// <summary>
		/// Only compares strings in this stub, so a tag that is not defined simply gives false,
		/// unlike Unity, which reports an error.
		/// </summary>
		public bool CompareTag(string tag) { return this.tag == tag; }

		public Component AddComponent(System.Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) AddComponent(r.type);
			var c = (Component)System.Activator.CreateInstance(componentType, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour m && inScene && activeInHierarchy) Engine.Wake(m);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(System.Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t) return t;
			return default(T);
		}
		public T GetComponentInChildren<T>()
		{
			var r = new List<T>();
			if (activeInHierarchy) Collect(r, true);
			return r.Count > 0 ? r[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>()
		{
			var r = new List<T>();
			if (activeInHierarchy) Collect(r, false);
			return r.ToArray();
		}
		void Collect<T>(List<T> r, bool one)
		{
			foreach (Component c in components) if (c is T t) { r.Add(t); if (one) return; }
			foreach (Transform ch in transform.children)
				if (ch.go.on) { ch.go.Collect(r, one); if (one && r.Count > 0) return; }
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; !(t is null); t = t.p)
				if (t.go.activeInHierarchy && t.go.GetComponent<T>() is T c) return c;
			return default(T);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			bool any = false;
			foreach (Transform t in GetComponentsInChildren<Transform>()) any |= Engine.Send(t.go, methodName, null);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		// Active scene objects only; "a/b" means b under a, a leading '/' means a root object.
		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			foreach (GameObject g in Engine.objects)
				if (!g.dead && g.activeInHierarchy && Matches(g.transform, path, path.Length - 1)) return g;
			return null;
		}
		static bool Matches(Transform t, string[] path, int i)
		{
			if (i < 0) return true;
			if (path[i] == "") return i == 0 && t is null;
			return !(t is null) && t.go.nm == path[i] && Matches(t.p, path, i - 1);
		}
	}
}
