// Stand-in for the Unity engine (UnityEngine.Random): a seedable generator (System.Random underneath).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		// Makes the sequence repeatable (host and tests).
		public static void InitState(int seed) { rng = new System.Random(seed); }

		// 0..1, both ends included.
		public static float value { get { return (float)(rng.Next() / (double)(int.MaxValue - 1)); } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		// max excluded; min when max == min; (max, min] when max < min.
		public static int Range(int min, int max)
		{
			if (min < max) return rng.Next(min, max);
			return min > max ? rng.Next(max + 1, min + 1) : min;
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double a = rng.NextDouble() * 2 * Math.PI, r = Math.Sqrt(value);
				return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r));
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				double z = value * 2 - 1, a = rng.NextDouble() * 2 * Math.PI, r = Math.Sqrt(1 - z * z);
				return new Vector3((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r), (float)z);
			}
		}

		// Uniform over all rotations.
		public static Quaternion rotation
		{
			get
			{
				double u1 = rng.NextDouble(), u2 = rng.NextDouble() * 2 * Math.PI, u3 = rng.NextDouble() * 2 * Math.PI;
				double a = Math.Sqrt(1 - u1), b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}
	}
}
