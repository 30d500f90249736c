// Stand-in for the Unity engine (UnityEngine.Resolution).
namespace UnityEngine
{
	public struct Resolution
	{
		public int width, height, refreshRate;

		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}
}
