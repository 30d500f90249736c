// Stand-in for the Unity engine (UnityEngine.Renderer): holds its materials and switches, draws nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true, receiveShadows = true;
		Material[] mats = new Material[1];

		public Material sharedMaterial { get { return Slot(0, false); } set { Put(0, value); } }

		// As in Unity: the first read gives this renderer its own copy of the shared material.
		public Material material { get { return Slot(0, true); } set { Put(0, value); } }

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < mats.Length; i++) Slot(i, true);
				return (Material[])mats.Clone();
			}
			set { mats = (Material[])value.Clone(); }
		}

		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		// The mesh's box under the transform; a point at the object when there is no mesh.
		public virtual Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				return BoundsOf(f != null ? f.sharedMeshOrNull : null);
			}
		}

		internal Bounds BoundsOf(Mesh mesh)
		{
			if (mesh == null) return new Bounds(transform.position, Vector3.zero);
			Bounds b = mesh.bounds;
			return Collider.WorldBounds(transform, b.center, b.extents);
		}

		// The art is missing, so an empty slot reads as a blank material rather than null.
		Material Slot(int i, bool own)
		{
			Material m = mats[i];
			if (m == null || (own && !ReferenceEquals(m.owner, this)))
			{
				m = m == null ? new Material() : new Material(m) { name = m.name + " (Instance)" };
				m.owner = this;
				Put(i, m);
			}
			return m;
		}

		// A new array each time: clones made by Instantiate must not share the slots.
		void Put(int i, Material m)
		{
			mats = (Material[])mats.Clone();
			mats[i] = m;
		}
	}
}
