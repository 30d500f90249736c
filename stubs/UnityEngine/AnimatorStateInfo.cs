// Stand-in for the Unity engine (UnityEngine.AnimatorStateInfo): the state an Animator last played.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		readonly int hash;
		readonly float time;

		internal AnimatorStateInfo(int hash, float normalizedTime) { this.hash = hash; time = normalizedTime; }

		// The game plays states by their full path hash ("Base Layer.Idle"), so both hashes are that one.
		public int nameHash { get { return hash; } }
		public int fullPathHash { get { return hash; } }
		public float normalizedTime { get { return time; } }
	}
}
