// Stand-in for the Unity engine's player loop (host-only, no Unity type): frames, messages, coroutines, scene loading.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static float fixedStep = 0.02f;
		public static System.Action<string> sceneLoader;
		// The host's prefabs: fills the blank asset that Resources.Load makes for a path; false if the host holds none.
		public static System.Func<string, GameObject, bool> prefabFiller;
		public static string[] sceneNames = new string[0];
		public static string dataFolder = System.Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Path.GetTempPath(), "GameData");
		public static string resourcesFolder = Path.Combine(System.AppContext.BaseDirectory, "Resources");
		public static bool quitRequested;

		internal static string sceneName = "";
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour m, string name, float time)> invokes = new List<(MonoBehaviour, string, float)>();
		internal static readonly List<(Object o, float time)> destroys = new List<(Object, float)>();
		// The animation clips' events (the host's, by state hash): "time Function [argument],..." sent to the animator's object as the state plays.
		public static readonly Dictionary<int, string> clipEvents = new Dictionary<int, string>();
		static readonly List<(Animator a, float time, string fn, string arg)> clipQueue = new List<(Animator, float, string, string)>();
		static List<MonoBehaviour> starting = new List<MonoBehaviour>();
		static readonly List<GameObject> placed = new List<GameObject>();
		static readonly Dictionary<(System.Type, string, bool), MethodInfo> methods = new Dictionary<(System.Type, string, bool), MethodInfo>();
		static string pendingLoad;
		static bool busy, placing;
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }

		public static void RunFrame()
		{
			busy = true;
			Time.unscaledDeltaTime = fixedStep;
			Time.unscaledTime += fixedStep;
			Time.realtimeSinceStartup += fixedStep;
			Time.deltaTime = fixedStep * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.timeSinceLevelLoad += Time.deltaTime;
			Time.frameCount++;
			List<MonoBehaviour> toStart = starting;
			starting = new List<MonoBehaviour>();
			foreach (MonoBehaviour m in toStart)
			{
				if (m.dead) continue;
				if (!m.isActiveAndEnabled) { starting.Add(m); continue; }
				m.started = true;
				Call(m, "Start", null);
			}
			if (Time.timeScale > 0f) { Each("FixedUpdate"); Physics.Contacts(); }
			Each("Update");
			Tick(false);
			for (int i = 0; i < invokes.Count; i++)
			{
				if (!Due(invokes[i].time)) continue;
				var v = invokes[i];
				invokes.RemoveAt(i--);
				if (v.m) Call(v.m, v.name, null);
			}
			for (int i = 0; i < clipQueue.Count; i++)
			{
				if (!Due(clipQueue[i].time)) continue;
				var e = clipQueue[i];
				clipQueue.RemoveAt(i--);
				if (e.a && e.a.isActiveAndEnabled)
					foreach (Component c in e.a.go.components.ToArray())
					{
						MethodInfo f = c is MonoBehaviour m && !m.dead ? Method(m.GetType(), e.fn, e.arg != null) : null;
						if (f != null) Run((MonoBehaviour)c, f, e.arg == null || f.GetParameters().Length == 0 ? null : System.Convert.ChangeType(e.arg, f.GetParameters()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture));
					}
			}
			Each("LateUpdate");
			Tick(true);
			for (int i = 0; i < destroys.Count; i++)
			{
				if (!Due(destroys[i].time)) continue;
				Object o = destroys[i].o;
				destroys.RemoveAt(i--);
				DestroyNow(o);
			}
			objects.RemoveAll(g => g.dead);
			scripts.RemoveAll(m => m.dead);
			busy = false;
			if (pendingLoad != null) { string s = pendingLoad; pendingLoad = null; Load(s); }
			Input.EndFrame();
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour m in scripts.ToArray()) if (m.started && !m.dead && m.isActiveAndEnabled) Call(m, message, null);
		}

		// Resumes the coroutines whose wait is over (endOfFrame: those waiting for WaitForEndOfFrame).
		static void Tick(bool endOfFrame)
		{
			for (int i = 0, n = routines.Count; i < n; i++)
			{
				Coroutine c = routines[i];
				if (c.done) continue;
				if (c.owner.dead) { c.done = true; continue; }
				object w = c.wait;
				if (w is WaitForEndOfFrame ? endOfFrame : !endOfFrame && c.frame < Time.frameCount && !(w is Coroutine)
					&& (w is WaitForSeconds ? Due(c.until) : IsDone(w)))
					Step(c);
			}
			routines.RemoveAll(c => c.done);
		}

		// An animator starts a state: the events of the state left behind are dropped, the new state's are due from now.
		internal static void PlayClip(Animator a, int state)
		{
			clipQueue.RemoveAll(e => e.a == a);
			string events;
			if (clipEvents.TryGetValue(state, out events))
				foreach (string e in events.Split(','))
				{
					string[] w = e.Split(' ');
					clipQueue.Add((a, Time.time + float.Parse(w[0], System.Globalization.CultureInfo.InvariantCulture), w[1], w.Length > 2 ? w[2] : null));
				}
		}

		// Game time has reached t (the float clock drifts a little from whole steps).
		static bool Due(float t) { return Time.time + 1e-4f >= t; }

		// Anything yielded with a bool isDone (WWW) waits until it is true.
		static bool IsDone(object w)
		{
			if (w == null) return true;
			PropertyInfo p = w.GetType().GetProperty("isDone");
			if (p != null && p.PropertyType == typeof(bool)) return (bool)p.GetValue(w);
			FieldInfo f = w.GetType().GetField("isDone");
			return f == null || f.FieldType != typeof(bool) || (bool)f.GetValue(w);
		}

		internal static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (System.Exception x) { Debug.LogException(x); more = false; }
			if (!more)
			{
				c.done = true;
				if (c.waiter != null && !c.waiter.done) Step(c.waiter);
				return;
			}
			object w = c.wait = c.routine.Current;
			c.frame = Time.frameCount;
			if (w is WaitForSeconds s) c.until = Time.time + s.seconds;
			if (w is IEnumerator e) w = c.wait = c.owner.StartCoroutine(e);
			if (w is Coroutine k) { if (k.done) c.wait = null; else k.waiter = c; }
		}

		// The method a message calls: any access, declared on the type or a base; with an argument a method without parameters also does.
		internal static MethodInfo Method(System.Type type, string name, bool withArgument)
		{
			var key = (type, name, withArgument);
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			MethodInfo exact = null, plain = null;
			for (System.Type t = type; t != null && exact == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Members))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == (withArgument ? 1 : 0)) { exact = m; break; }
					if (n == 0 && plain == null) plain = m;
				}
			return methods[key] = exact ?? plain;
		}

		internal static object Run(MonoBehaviour m, MethodInfo method, object argument)
		{
			if (method == null) return null;
			try { return method.Invoke(m, method.GetParameters().Length == 0 ? null : new[] { argument }); }
			catch (System.Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); return null; }
		}

		// Calls a message on a script if it has it (an IEnumerator result runs as a coroutine); false if it has none.
		internal static bool Call(MonoBehaviour m, string message, object argument)
		{
			MethodInfo method = Method(m.GetType(), message, argument != null);
			if (method == null) return false;
			if (Run(m, method, argument) is IEnumerator e) m.StartCoroutine(e);
			return true;
		}

		internal static bool Send(GameObject g, string message, object argument)
		{
			bool any = false;
			if (!g.activeInHierarchy) return false;
			foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour m && !m.dead) any |= Call(m, message, argument);
			return any;
		}

		internal static void Wake(MonoBehaviour m)
		{
			if (!m.awoken)
			{
				m.awoken = true;
				scripts.Add(m);
				starting.Add(m);
				Call(m, "Awake", null);
			}
			if (m.en && !m.dead && m.go.activeInHierarchy) Call(m, "OnEnable", null);
		}

		// g's activeInHierarchy changed: Awake/OnEnable or OnDisable (and its coroutines stop) down the tree.
		internal static void Activate(GameObject g, bool on)
		{
			if (!g.inScene || g.dead) return;
			foreach (Component c in g.components.ToArray())
			{
				if (!(c is MonoBehaviour m) || m.dead) continue;
				if (on) Wake(m);
				else if (m.awoken)
				{
					if (m.en) Call(m, "OnDisable", null);
					m.StopAllCoroutines();
				}
			}
			foreach (Transform t in g.transform.children.ToArray()) if (t.go.on) Activate(t.go, on);
		}

		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			if (o is GameObject g)
			{
				if (g.activeInHierarchy) Activate(g, false);
				Kill(g);
				if (!(g.transform.p is null)) g.transform.p.children.Remove(g.transform);
			}
			else if (o is Component c)
			{
				if (c is Transform) return;
				if (c is MonoBehaviour m && m.awoken)
				{
					if (m.en && c.go.activeInHierarchy) Call(m, "OnDisable", null);
					Call(m, "OnDestroy", null);
					m.StopAllCoroutines();
				}
				c.go.components.Remove(c);
				c.dead = true;
			}
			else o.dead = true;
		}

		static void Kill(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour m && m.awoken) { Call(m, "OnDestroy", null); m.StopAllCoroutines(); }
			foreach (Transform t in g.transform.children.ToArray()) Kill(t.go);
			foreach (Component c in g.components) c.dead = true;
			g.dead = true;
		}

		// The host loads a scene: during a frame this waits for the frame's end.
		public static void LoadScene(string name)
		{
			if (busy) pendingLoad = name;
			else Load(name);
		}

		static void Load(string name)
		{
			busy = true;
			bool first = sceneName == "";
			List<GameObject> roots = objects.FindAll(g => !g.dead && g.transform.p is null);
			List<GameObject> kept = roots.FindAll(Keep);
			foreach (GameObject g in roots) if (!kept.Contains(g)) DestroyNow(g);
			objects.RemoveAll(g => g.dead);
			scripts.RemoveAll(m => m.dead);
			sceneName = name;
			Time.timeSinceLevelLoad = 0f;
			placing = true;
			if (sceneLoader != null) sceneLoader(name);
			placing = false;
			FinishPlacing();
			int index = System.Array.IndexOf(sceneNames, name);
			if (!first) foreach (MonoBehaviour m in scripts.ToArray()) if (!m.dead && m.go.activeInHierarchy) Call(m, "OnLevelWasLoaded", index);
			busy = false;
		}

		static bool Keep(GameObject g)
		{
			return g.keep || (g.hideFlags & HideFlags.DontSave) == HideFlags.DontSave
				|| (g.owner && Keep(g.owner.transform.root.go));
		}

		// A part under an object: a prefab's own part if the object is an asset, else a scene object.
		public static GameObject NewChild(string name, GameObject under)
		{
			GameObject g = under.inScene ? new GameObject(name) : GameObject.NewAsset(name);
			g.transform.parent = under.transform;
			return g;
		}

		public static T Place<T>(string objectName) where T : Component { return Place(objectName, typeof(T)).GetComponent<T>(); }

		// A scene root object with these scripts; during a scene load Awake waits until all are placed and filled.
		public static GameObject Place(string objectName, params System.Type[] scripts)
		{
			var g = new GameObject(objectName) { on = false };
			foreach (System.Type t in scripts) g.AddComponent(t);
			placed.Add(g);
			if (!placing) FinishPlacing();
			return g;
		}

		static void FinishPlacing()
		{
			GameObject[] list = placed.ToArray();
			placed.Clear();
			foreach (GameObject g in list) foreach (Component c in g.components.ToArray()) FillSerializedFields(c);
			foreach (GameObject g in list) g.SetActive(true);
		}

		// What Unity's scene loader gives a null serialized field: arrays and lists empty, [Serializable] classes new, engine
		// and NGUI references a blank placeholder, a game script the scene holds that instance; otherwise null.
		public static void FillSerializedFields(Component c) { Fill(c, c.go, 0); }

		static void Fill(object o, GameObject owner, int depth)
		{
			for (System.Type t = o.GetType(); t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Members))
				{
					if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(System.NonSerializedAttribute), false)) continue;
					object v = f.GetValue(o);
					// (A script's field of its own type is another one: a partner, never itself.)
					if (v == null && (v = Blank(f.FieldType, owner, f.Name, o)) != null && v != o) f.SetValue(o, v);
					if (v != null && depth < 7 && Plain(f.FieldType)) Fill(v, owner, depth + 1);
				}
		}

		static object Blank(System.Type t, GameObject owner, string name, object o)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return t.GetArrayRank() == 1 ? System.Array.CreateInstance(t.GetElementType(), 0) : null;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return System.Activator.CreateInstance(t);
			if (Plain(t)) return New(t);
			// A game script's field: the object's own script of that type (its receiver, its panel's container).
			if (t.Assembly != typeof(Object).Assembly && typeof(Component).IsAssignableFrom(t) && owner.GetComponent(t) != null) return owner.GetComponent(t);
			if (!typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t == typeof(Object)) return null;
			if (t.Assembly != typeof(Object).Assembly)
			{
				// A prefab's reference to another script of its own, on the part or above it, is that script (a door prop's door, a model's controller).
				if (!owner.inScene && !t.IsInstanceOfType(o))
					for (Transform up = owner.transform; !(up is null); up = up.p)
						if (up.go.GetComponent(t) != null) return up.go.GetComponent(t);
				foreach (Component c in owner.components) if (c.GetType() == t) return c;
				if (!owner.inScene) return null;
				foreach (GameObject g in objects) if (!g.dead) foreach (Component c in g.components) if (c.GetType() == t) return c;
				// Else one of a script derived from it (a settings display: the desktop settings panel).
				foreach (GameObject g in objects) if (!g.dead) foreach (Component c in g.components) if (t.IsInstanceOfType(c)) return c;
				return null;
			}
			if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)) return New(t);
			if (t != typeof(Transform) && typeof(Component).IsAssignableFrom(t) && owner.GetComponent(t) != null) return owner.GetComponent(t);
			// A prefab's placeholders are its own parts (Instantiate copies them with it); a scene object's stand apart.
			GameObject p = owner.inScene ? new GameObject(name) { owner = owner } : NewChild(name, owner);
			if (t == typeof(GameObject)) return p;
			if (t == typeof(Transform)) return p.transform;
			Component made = p.AddComponent(t);
			// A placeholder's own references are filled too, a level or two deep (a scroll view's scroll bar).
			if (nest < 2) { nest++; Fill(made, p, 0); nest--; }
			return made;
		}

		static int nest;

		internal static object New(System.Type t)
		{
			try { return System.Activator.CreateInstance(t, true); }
			catch (System.Exception) { return null; }
		}

		// A [Serializable] class of the game that Unity stores by value.
		internal static bool Plain(System.Type t)
		{
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.Assembly != typeof(object).Assembly
				&& t.IsDefined(typeof(System.SerializableAttribute), false)
				&& !typeof(Object).IsAssignableFrom(t) && !typeof(System.Delegate).IsAssignableFrom(t);
		}

		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray()) if (g.transform.p is null) DestroyNow(g);
			objects.Clear();
			scripts.Clear();
			starting.Clear();
			routines.Clear();
			invokes.Clear();
			destroys.Clear();
			clipQueue.Clear();
			placed.Clear();
			Physics.Reset();
			pendingLoad = null;
			sceneName = "";
			busy = placing = quitRequested = false;
			Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = Time.realtimeSinceStartup = Time.timeSinceLevelLoad = 0f;
			Time.timeScale = 1f;
			Time.frameCount = 0;
			Input.Reset();
			Resources.Reset();
		}
	}
}
