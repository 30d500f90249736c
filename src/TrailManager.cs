/*
 * Switches emission on or off for every assigned trail renderer and sets the start width of their
 * size curves. Reset collects the trail renderers from the children.
 */
using UnityEngine;
using PigeonCoopToolkit.Effects.Trails;

public class TrailManager : MonoBehaviour 
{
	public TrailRenderer_Base[] renderers;

	public void Toggle (bool state) 
	{
 		for (int i = 0; i < renderers.Length; i++) 
		{
			if(renderers[i] != null)
			{
				renderers[i].Emit = state;
			}
		}
		
	}
	
	public void SetSize (float size) 
	{
		for(int i = 0; i < renderers.Length; i++)
		{
 			if(renderers[i] != null)
			{
				// Only the first key changes; the key array is written back to the curve so the
				// edit takes effect.
				Keyframe[] keys = renderers[i].TrailData.SizeOverLife.keys;
				keys[0].value = size;
				renderers[i].TrailData.SizeOverLife.keys = keys;
 			}
		}
	}
	
	void Reset()
	{   
		renderers = GetComponentsInChildren<TrailRenderer_Base>();
 	}
}
