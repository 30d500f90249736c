// Stand-in for the Unity engine (UnityEngine.Gradient): the game only makes default gradients.
namespace UnityEngine
{
	[System.Serializable]
	public class Gradient
	{
		// A new Unity gradient is white at every time, and nothing here sets keys.
		public Color Evaluate(float time) { return Color.white; }
	}
}
