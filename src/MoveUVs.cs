/*
 * Scrolls the texture offsets of the listed material properties, but only in Test edit mode, at
 * most once every updateTime seconds.
 */
using UnityEngine;

public class MoveUVs : MonoBehaviour 
{
	
	public float updateTime = 0.025f;
	private float nextUpdate;
	public Vector2 speedUV = new Vector2(0.03f, 0.035f);
	public Material _material;
	
	public string[] properties;
	// Update is called once per frame
	void Update () 
	{
		if(LevelManager.inst != null && LevelManager.inst.currentEditMode == EditModes.Test && nextUpdate < Time.time)
		{
			for (int i = 0; i < properties.Length; i++) 
			{
				// The offset is absolute time times speed: at 10 seconds the default speed gives
				// (0.3, 0.35).
				_material.SetTextureOffset(properties[i], Time.time * speedUV);
			}
			nextUpdate = Time.time + updateTime;
		}
	}
}
