// Stand-in for Unity's Standard Assets (UnityStandardAssets.ImageEffects.Antialiasing): an image effect that holds its switch, draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Antialiasing : MonoBehaviour
	{
	}
}
