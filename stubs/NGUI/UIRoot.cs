// Stand-in for NGUI (UIRoot): holds manualHeight; no screen scaling is done.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	protected virtual void Awake() { }

	protected virtual void OnEnable() { }

	protected virtual void OnDisable() { }
}
