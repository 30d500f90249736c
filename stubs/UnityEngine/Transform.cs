// Stand-in for the Unity engine (UnityEngine.Transform): real hierarchy and position/rotation/scale math.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		internal Transform p;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
		public Vector3 position
		{
			get { return p is null ? lp : p.TransformPoint(lp); }
			set { lp = p is null ? value : p.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return p is null ? lr : p.rotation * lr; }
			set { lr = p is null ? value : Inverse(p.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// This stub multiplies the scales axis by axis and ignores rotation, whereas Unity derives
		/// lossyScale from the world matrix, so the two differ for a rotated child of a
		/// non-uniformly scaled parent.
		/// </summary>
		public Vector3 lossyScale { get { return p is null ? ls : Mul(p.lossyScale, ls); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Transform parent { get { return p; } set { SetParent(value); } }
		public Transform root { get { return p is null ? this : p.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		/// <summary>
		/// This stub walks a copy of the children, so reparenting inside a foreach still visits
		/// every child, whereas Unity's enumerator reads live indices and can skip some.
		/// </summary>
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public void SetParent(Transform parent, bool worldPositionStays = true)
		{
			if (ReferenceEquals(parent, p)) return;
			bool was = go.activeInHierarchy;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			if (!(p is null)) p.children.Remove(this);
			p = parent;
			if (!(p is null)) p.children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 s = p is null ? Vector3.one : p.lossyScale;
				ls = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z));
			}
			if (go.activeInHierarchy != was) Engine.Activate(go, !was);
		}

		// Child by name; "a/b" walks down the path.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.children) if (c.go.nm == part) { found = c; break; }
				if (found is null) return null;
				t = found;
			}
			return t;
		}

		public Vector3 TransformPoint(Vector3 v)
		{
			Vector3 q = lp + lr * Mul(ls, v);
			return p is null ? q : p.TransformPoint(q);
		}
		public Vector3 InverseTransformPoint(Vector3 v)
		{
			if (!(p is null)) v = p.InverseTransformPoint(v);
			Vector3 q = Inverse(lr) * (v - lp);
			return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
		}
		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}
		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) lr = lr * q;
			else rotation = q * rotation;
		}
		public void Rotate(Vector3 axis, float angle) { lr = lr * Quaternion.AngleAxis(angle, axis); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp);
		}
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
		static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); } // rotations are unit quaternions
	}
}
