/*
 * Drives a wind shader on one renderer. At quality 0, Awake swaps in nonWindShader and never
 * registers the object. Otherwise it registers the object in staticList, stores the current shader
 * as the wind shader and applies a default wind.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindController : MonoBehaviour 
{
	public Renderer itemToControl;
	private Shader windShader;
	public Shader nonWindShader;
	public Transform rangeBottom;
	public Transform rangeTop;
	public float amountMultiplier = 1.0f;
	public float yDampener = 1.0f;
	public static List<WindController> staticList = new List<WindController>();
	
	void Awake()
	{
		if((int)UserManager.master.s.quality == 0)
		{
			itemToControl.material.shader = nonWindShader;
		}
		else
		{
			if(staticList.Contains(this) == false)
			{
				staticList.Add(this);
			}
			windShader = itemToControl.material.shader;
			SetWind(new Vector2(0.3f, 0.15f), 0.2f);
		}
	}
 	
 	public void SetWind (Vector2 dir, float amount) 
	{
		// Does nothing at quality 0, so objects set up with the non-wind shader keep it.
		if((int)UserManager.master.s.quality > 0)
		{
 			if(itemToControl.material.shader != windShader)
			{
				itemToControl.material.shader = windShader;
			}
			// The wind values are written only if the material's shader has a _Direction property.
			if(itemToControl.material.HasProperty("_Direction"))
			{
				itemToControl.material.SetVector("_Direction", new Vector4(dir.x * amountMultiplier, dir.y * amountMultiplier, 0.0f, 0.0f));
				itemToControl.material.SetFloat("_Amount", amount);
				itemToControl.material.SetFloat("_Ydampen", yDampener);
				// The bend range runs between the world heights of the two range transforms.
				itemToControl.material.SetFloat("_Bottom", rangeBottom.position.y);
				itemToControl.material.SetFloat("_Top", rangeTop.position.y);
			}
		}
	}
	
	void OnDestroy()
	{
		if(staticList.Contains(this))
		{
			staticList.Remove(this);
		}
	}
	
	[ContextMenu("DoIt")]
	public void AdjustWind()
	{
		for (int i = 0; i < staticList.Count; i++) 
		{
			// Applies one stronger wind to every registered object.
			staticList[i].SetWind(new Vector2(3.0f, 2.0f), 0.5f);
		}
	}
}
