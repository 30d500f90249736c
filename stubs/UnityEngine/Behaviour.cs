// Stand-in for the Unity engine (UnityEngine.Behaviour): a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool en = true;
		public bool enabled
		{
			get { return en; }
			set
			{
				if (en == value) return;
				en = value;
				if (this is MonoBehaviour m && m.awoken && !dead && go.activeInHierarchy) Engine.Call(m, value ? "OnEnable" : "OnDisable", null);
			}
		}
		public bool isActiveAndEnabled { get { return en && go.activeInHierarchy; } }
	}
}
