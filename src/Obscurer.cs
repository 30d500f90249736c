using UnityEngine;

/// <summary>
/// Scenery that would hide a player from the camera (tall walls, roofs). While it stands between
/// the first camera and a local player its renderers are hidden.
/// </summary>
public class Obscurer : MonoBehaviour
{
	public Renderer[] renderers = new Renderer[0];
	public Collider blockArea;

	void OnEnable()
	{
		if (LevelManager.inst != null && !LevelManager.inst._visualBlockers.Contains(this))
			LevelManager.inst._visualBlockers.Add(this);
	}

	void OnDestroy()
	{
		if (LevelManager.inst != null)
			LevelManager.inst._visualBlockers.Remove(this);
	}

	public void SetBlocking()
	{
		bool blocking = false;
		if (blockArea != null && CameraManager.inst != null && CameraManager.inst.actualCamera.Count > 0 && (GM.inst.state == GameState.Game || GM.inst.state == GameState.Test))
		{
			Vector3 eye = CameraManager.inst.actualCamera[0].position;
			for (int i = 0; i < GM.theCharacters.Count && !blocking; i++)
			{
				CharController c = GM.theCharacters[i].controller;
				if (c == null || !GM.theCharacters[i].isLocal)
					continue;
				Vector3 toPlayer = c.transform.position - eye;
				RaycastHit[] hits = Physics.RaycastAll(eye, toPlayer, toPlayer.magnitude);
				for (int h = 0; h < hits.Length; h++)
				{
					if (hits[h].collider == blockArea)
						blocking = true;
				}
			}
		}
		for (int i = 0; i < renderers.Length; i++)
		{
			if (renderers[i] != null)
				renderers[i].enabled = !blocking;
		}
	}
}
