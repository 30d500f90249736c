/*
 * Marker with no visible model in play, whose height steps by 0.5 or is set directly, always
 * clamped to minHeight..maxHeight. Its editor visual shows in craft mode and hides in gameplay,
 * and GetHeight feeds the saved height that SetHeight restores on load.
 */
using UnityEngine;

public class NPCMarker_Invisible : NPCMarker {

	public Transform heightTransform;

	public float minHeight;
	public float maxHeight = 5;

	public override bool isInvisible{
		get{
			return true;
		}
	}

	public override void OnEnterCraft ()
	{
		base.OnEnterCraft ();

		ToggleVisual(true);
	}

	public override void OnEnterGameplay ()
	{
		base.OnEnterGameplay ();

		ToggleVisual(false);
	}

	public override void Raise(){
		base.Raise ();

		// E.g. y 4.8 raised gives 5.0 under the default maxHeight.
		heightTransform.localPosition = new Vector3(heightTransform.localPosition.x, Mathf.Clamp(heightTransform.localPosition.y + 0.5f, minHeight, maxHeight), heightTransform.localPosition.z);
	}

	public override void Lower(){
		base.Lower ();

		heightTransform.localPosition = new Vector3(heightTransform.localPosition.x, Mathf.Clamp(heightTransform.localPosition.y - 0.5f, minHeight, maxHeight), heightTransform.localPosition.z);
	}

	public override void SetHeight(float h){
		base.SetHeight(h);

		heightTransform.localPosition = new Vector3(heightTransform.localPosition.x, Mathf.Clamp(h, minHeight, maxHeight), heightTransform.localPosition.z);
	}

	public override float GetHeight(){
		return heightTransform.localPosition.y;
	}
}
