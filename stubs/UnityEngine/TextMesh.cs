// Stand-in for the Unity engine (UnityEngine.TextMesh): holds its text and look, draws nothing.
namespace UnityEngine
{
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public float characterSize = 1f;
	}
}
