// Stand-in for the Unity engine (UnityEngine.LineRenderer): holds its points, draws nothing.
namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		Vector3[] points = new Vector3[2];

		public void SetPosition(int index, Vector3 position)
		{
			if (index >= points.Length) System.Array.Resize(ref points, index + 1);
			points[index] = position;
		}
	}
}
