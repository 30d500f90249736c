// Stand-in for Vectrosity VectorLine: holds the line's points, colour and drawing state; draws nothing.
using UnityEngine;

namespace Vectrosity
{
	/// <summary>
	/// Only records the points, colour, material, width and drawing flag. Unlike Vectrosity,
	/// nothing is drawn, and Destroy only sets the caller's reference to null.
	/// </summary>
	public class VectorLine
	{
		public string name;
		public Vector3[] points3;
		public Color color;
		public Material material;
		public float lineWidth;
		public LineType lineType;
		public bool isAutoDrawing;

		public VectorLine(string name, Vector3[] points, Color color, Material material, float width, LineType lineType = LineType.Discrete)
		{
			this.name = name;
			points3 = points;
			this.color = color;
			this.material = material;
			lineWidth = width;
			this.lineType = lineType;
		}

		public VectorLine(string name, Vector3[] points, Material material, float width) : this(name, points, Color.white, material, width)
		{
		}

		public void Draw3DAuto()
		{
			isAutoDrawing = true;
		}

		public void StopDrawing3DAuto()
		{
			isAutoDrawing = false;
		}

		public void SetColor(Color color)
		{
			this.color = color;
		}

		// Circle around origin in the plane facing up: segments+1 points (Continuous) or segment pairs (Discrete) from index on.
		public void MakeCircle(Vector3 origin, Vector3 up, float radius, int segments, int index)
		{
			Vector3 a = Vector3.Cross(up, Mathf.Abs(up.normalized.x) > 0.9f ? Vector3.forward : Vector3.right).normalized;
			Vector3 b = Vector3.Cross(up.normalized, a);
			for (int i = 0; i < segments; i++)
				for (int j = 0; j < 2; j++)
				{
					int n = lineType == LineType.Continuous ? index + i + j : index + 2 * i + j;
					double angle = 2 * System.Math.PI * (i + j) / segments;
					if (n < points3.Length)
						points3[n] = origin + (a * (float)System.Math.Cos(angle) + b * (float)System.Math.Sin(angle)) * radius;
				}
		}

		public static void Destroy(ref VectorLine line)
		{
			line = null;
		}
	}
}
