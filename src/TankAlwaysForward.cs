/*
 * Moves the object forward by Speed on each physics step and scrolls TrailMaterial's texture
 * sideways by TrailSpeed.
 */
using UnityEngine;

public class TankAlwaysForward : MonoBehaviour
{
	public Material TrailMaterial;
	public float Speed;
	public float TrailSpeed;

	void FixedUpdate()
	{
		// No deltaTime is applied, so Speed is distance per FixedUpdate; at the default 0.02 s
		// step, Speed 0.1 gives 5 units per second.
		transform.position += transform.forward * Speed;

		TrailMaterial.mainTextureOffset = new Vector2(TrailMaterial.mainTextureOffset.x + TrailSpeed, TrailMaterial.mainTextureOffset.y);
	}
}
