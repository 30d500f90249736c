// Stand-in for the Unity engine (UnityEngine.Input): a device whose keys, mouse, axes and buttons the host sets between frames.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly HashSet<string> heldButtons = new HashSet<string>(), downButtons = new HashSet<string>(), upButtons = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Vector3 mouse;
		// ResetInputAxes: everything reads as released/zero until the end of this frame.
		static bool muted;

		public static Vector3 mousePosition { get { return mouse; } }

		public static bool GetKey(KeyCode key) { return !muted && held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return !muted && down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !muted && up.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static bool GetButtonUp(string buttonName) { return !muted && upButtons.Contains(buttonName); }

		public static float GetAxis(string axisName)
		{
			float v;
			return !muted && axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		public static void ResetInputAxes() { muted = true; }

		// Host only: the key reads as held from the next frame on; GetKeyDown/GetKeyUp hold for one frame.
		public static void SetKey(KeyCode key, bool isDown)
		{
			if (isDown ? held.Add(key) : held.Remove(key)) (isDown ? down : up).Add(key);
		}

		// Host only: a named virtual button (Unity's input manager buttons such as "Start").
		public static void SetButton(string buttonName, bool isDown)
		{
			if (isDown ? heldButtons.Add(buttonName) : heldButtons.Remove(buttonName)) (isDown ? downButtons : upButtons).Add(buttonName);
		}

		// Host only: an axis keeps its value until set again ("Mouse X", "Mouse Y", "Mouse ScrollWheel", ...).
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		public static void SetMousePosition(Vector3 p) { mouse = p; }
		public static void SetMouseButton(int button, bool isDown) { SetKey(KeyCode.Mouse0 + button, isDown); }

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			downButtons.Clear();
			upButtons.Clear();
			muted = false;
		}

		internal static void Reset()
		{
			EndFrame();
			held.Clear();
			heldButtons.Clear();
			axes.Clear();
			mouse = Vector3.zero;
		}
	}
}
