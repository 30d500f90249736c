// Stand-in for the Unity engine (UnityEngine.Object): names, destroyed-is-null, Instantiate, Destroy, FindObjectOfType.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		int instanceId = ++lastId;
		internal string nm = "";
		internal bool dead;

		public string name
		{
			get { return this is Component c ? c.go.nm : nm; }
			set { if (this is Component c) c.go.nm = value; else nm = value; }
		}
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return instanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.dead; }
		public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b) || (!a && !b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static Object Instantiate(Object original) { return Clone(original, null, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }

		public static void Destroy(Object obj, float t = 0f) { if (obj) Engine.destroys.Add((obj, Time.time + t)); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.go;
			if (g) g.keep = true;
		}

		public static Object FindObjectOfType(System.Type type)
		{
			foreach (Object o in Live<Object>()) if (type.IsInstanceOfType(o)) return o;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { foreach (T o in Live<T>()) return o; return null; }
		public static T[] FindObjectsOfType<T>() where T : Object { return new List<T>(Live<T>()).ToArray(); }

		// Live, in-scene objects of type T: GameObjects and components of GameObjects that are activeInHierarchy.
		internal static IEnumerable<T> Live<T>()
		{
			List<GameObject> all = Engine.objects;
			for (int i = 0; i < all.Count; i++)
			{
				GameObject g = all[i];
				if (g.dead || !g.activeInHierarchy) continue;
				if (g is T a) yield return a;
				for (int j = 0; j < g.components.Count; j++) if (g.components[j] is T b) yield return b;
			}
		}

		// Clones the whole GameObject tree; references into the tree point at the clones; then Awake/OnEnable.
		static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			if (!original) throw new System.ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if (ReferenceEquals(src, null))
			{
				// Anything that is neither a GameObject nor a component gets a shallow memberwise
				// copy here, so its array and other reference fields stay shared with the
				// original, whereas Unity's Instantiate makes an independent copy.
				Object copy = (Object)original.MemberwiseClone();
				copy.instanceId = ++lastId;
				copy.nm = original.nm + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var sources = new List<Component>();
			GameObject root = CloneTree(src, map, sources);
			foreach (Component c in sources) CopyFields(c, map[c], map);
			root.nm = src.nm + "(Clone)";
			root.transform.lp = position ?? src.transform.position;
			root.transform.lr = position.HasValue ? rotation : src.transform.rotation;
			if (root.activeInHierarchy) Engine.Activate(root, true);
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CloneTree(GameObject s, Dictionary<object, object> map, List<Component> sources)
		{
			var g = new GameObject(s.nm) { layer = s.layer, tag = s.tag };
			map[s] = g;
			map[s.transform] = g.transform;
			g.transform.lp = s.transform.lp;
			g.transform.lr = s.transform.lr;
			g.transform.ls = s.transform.ls;
			foreach (Component c in s.components)
			{
				if (c is Transform) continue;
				var n = (Component)System.Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				g.components.Add(n);
				map[c] = n;
				sources.Add(c);
			}
			foreach (Transform ch in s.transform.children)
			{
				Transform t = CloneTree(ch.go, map, sources).transform;
				t.p = g.transform;
				g.transform.children.Add(t);
			}
			g.on = s.on;
			return g;
		}

		static void CopyFields(object s, object d, Dictionary<object, object> map)
		{
			for (System.Type t = s.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour) || t == typeof(Transform)) continue;
				// Private and [NonSerialized] fields are copied too, with no check for
				// [SerializeField]; Unity's Instantiate copies only serialized fields, so in Unity
				// such fields keep their initializers in the clone.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(s);
					if (Stored(v)) f.SetValue(d, Remap(v, map));
				}
			}
		}

		// Values Unity stores; others (dictionaries, delegates, plain non-[Serializable] objects) stay as the clone's constructor made them.
		static bool Stored(object v)
		{
			if (v == null || v is Object || v is string || v is System.Array) return true;
			System.Type t = v.GetType();
			return t.IsValueType || Engine.Plain(t) || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		// Tree objects map to their clones; arrays, List<T> and [Serializable] plain objects are copied (remapped inside).
		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (map.TryGetValue(v, out object m)) return m;
			System.Type t = v.GetType();
			if (v is System.Array a && t.GetArrayRank() == 1)
			{
				var na = (System.Array)a.Clone();
				map[v] = na;
				if (!t.GetElementType().IsValueType) for (int i = 0; i < na.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)System.Activator.CreateInstance(t);
				map[v] = l;
				foreach (object e in (IList)v) l.Add(Remap(e, map));
				return l;
			}
			if (!Engine.Plain(t)) return v;
			object o = Engine.New(t) ?? System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			// The map keeps one copy per source object, so fields that share a plain object still
			// share its copy; Unity's serializer, without [SerializeReference], gives each field
			// its own copy.
			map[v] = o;
			CopyFields(v, o, map);
			return o;
		}
	}
}
