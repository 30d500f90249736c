// Stand-in for the Unity engine (UnityEngine.Collision): plain data of a contact.
namespace UnityEngine
{
	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts = new ContactPoint[0];

		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}
}
