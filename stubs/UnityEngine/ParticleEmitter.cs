// Stand-in for the Unity engine (UnityEngine.ParticleEmitter, the legacy particles): holds its settings, emits nothing.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool enabled = true, emit = true;
		public float minEmission = 50f, maxEmission = 50f, minSize = 0.1f, maxSize = 0.1f;
	}
}
