// Stand-in for the Unity engine (UnityEngine.Animator): holds its parameters and the state last played per layer, animates nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public float speed = 1f;
		public bool applyRootMotion;
		public bool isHuman = true;
		public AnimatorCullingMode cullingMode;
		public RuntimeAnimatorController runtimeAnimatorController;
		// Bools, ints, floats and set triggers, by name hash (bools and triggers as 1/0).
		Dictionary<int, float> parameters = new Dictionary<int, float>();
		Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();
		int owner;	// instance id of who made the two dictionaries: a clone made by Instantiate takes copies of its own

		// A stable hash of the name (32-bit FNV-1a), the same in every run.
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) h = (h ^ c) * 16777619;
			return (int)h;
		}

		// No root motion: the root is where the object is.
		public Vector3 rootPosition { get { return transform.position; } }

		public void SetBool(int id, bool value) { Set(id, value ? 1f : 0f); }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetInteger(int id, int value) { Set(id, value); }
		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetFloat(int id, float value) { Set(id, value); }
		public void SetTrigger(int id) { Set(id, 1f); }

		public float GetFloat(int id)
		{
			float v;
			return Own().parameters.TryGetValue(id, out v) ? v : 0f;
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Own().states[layer < 0 ? 0 : layer] = new AnimatorStateInfo(stateNameHash, float.IsInfinity(normalizedTime) ? 0f : normalizedTime);
			Engine.PlayClip(this, stateNameHash);
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(StringToHash(stateName), layer, normalizedTime); }

		// Cross-fades end at once.
		public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Play(stateNameHash, layer, normalizedTime);
		}

		public bool IsInTransition(int layerIndex) { return false; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo s;
			Own().states.TryGetValue(layerIndex, out s);
			return s;
		}

		// The descendant named after the bone (e.g. "Hips"), or null.
		public Transform GetBoneTransform(HumanBodyBones humanBoneId) { return Find(transform, humanBoneId.ToString()); }

		static Transform Find(Transform t, string name)
		{
			for (int i = 0; i < t.childCount; i++)
			{
				Transform c = t.GetChild(i), f = c.name == name ? c : Find(c, name);
				if (f != null) return f;
			}
			return null;
		}

		void Set(int id, float v) { Own().parameters[id] = v; }

		Animator Own()
		{
			if (owner != GetInstanceID())
			{
				owner = GetInstanceID();
				parameters = new Dictionary<int, float>(parameters);
				states = new Dictionary<int, AnimatorStateInfo>(states);
			}
			return this;
		}
	}
}
