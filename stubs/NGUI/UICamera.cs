// Stand-in for NGUI (UICamera): holds the event state (touch, hovered and selected object) that the game reads and sets; no raycasting.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	static List<UICamera> list = new List<UICamera>();
	static GameObject mSelected;

	public static int currentTouchID = -100;
	public static GameObject hoveredObject;

	public LayerMask eventReceiverMask = -1;
	public bool useMouse = true;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	public static bool isOverUI { get { return hoveredObject != null; } }

	/// <summary>The camera of the first enabled UICamera.</summary>
	public static Camera mainCamera { get { return list.Count > 0 ? list[0].cachedCamera : null; } }

	/// <summary>Setting it sends OnSelect(false) to the old object and OnSelect(true) to the new one, as NGUI does.</summary>
	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = value;
			if (old != null) old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			if (value != null) value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnEnable() { list.Add(this); }

	void OnDisable() { list.Remove(this); }
}
