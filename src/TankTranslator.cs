/*
 * On an A or D key press, shifts the object sideways by TranslateDistance and, when
 * TrailTranslationEnabled is set, passes the same vector to every child TrailRenderer_Base.
 */
using UnityEngine;
using PigeonCoopToolkit.Effects.Trails;
public class TankTranslator : MonoBehaviour {

	public float TranslateDistance ;

	public bool TrailTranslationEnabled;

	// Update is called once per frame
	void Update () 
	{
		Vector3 translation = Vector3.zero;

		// GetKeyDown is true only on the frame the key goes down, and the else-if makes A win when
		// both keys go down together.
		if(Input.GetKeyDown(KeyCode.A))
		{
			translation = transform.right * TranslateDistance;
		}
		else if(Input.GetKeyDown(KeyCode.D))
		{
			// D uses the negated right vector, so A and D move by equal distances in opposite
			// directions.
			translation = -transform.right * TranslateDistance;
		}

		// A zero vector means no key went down this frame, so neither the transform nor the trails
		// are touched.
		if(translation != Vector3.zero)
		{
			transform.Translate(translation);

			if(TrailTranslationEnabled)
			{
				// Children are looked up on every press, so trails added at runtime are included.
				TrailRenderer_Base[] trails = GetComponentsInChildren<TrailRenderer_Base>();
				foreach(TrailRenderer_Base trail in trails)
				{
					trail.Translate(translation);
				}
			}
		}
	}
}
