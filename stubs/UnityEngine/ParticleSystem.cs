// Stand-in for the Unity engine (UnityEngine.ParticleSystem): holds its state and where the particles were emitted, simulates and draws nothing.
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position, velocity;
		}

		public float emissionRate = 10f;
		bool playing;
		// Replaced, never changed in place: clones made by Instantiate must not share it.
		Particle[] parts = new Particle[0];

		public bool isPlaying { get { return playing; } }
		public int particleCount { get { return parts.Length; } }

		public void Play(bool withChildren = true) { playing = true; }
		public void Stop(bool withChildren = true) { playing = false; }
		public void Clear(bool withChildren = true) { parts = new Particle[0]; }

		public void Emit(int count)
		{
			var p = new Particle { position = transform.position };
			Particle[] more = new Particle[Math.Max(count, 0)];
			Array.Fill(more, p);
			parts = [.. parts, .. more];
		}

		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color)
		{
			parts = [.. parts, new Particle { position = position, velocity = velocity }];
		}

		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, parts.Length);
			Array.Copy(parts, particles, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size) { parts = particles[..Math.Min(size, particles.Length)]; }
	}
}
