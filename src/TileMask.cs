using UnityEngine;

/// <summary>
/// A fog-of-war cover over a level tile. Play starts with every cover shown; a cover lifts for
/// good once a player comes within revealRadius of it.
/// </summary>
public class TileMask : MonoBehaviour
{
	public Renderer maskRenderer;
	public float revealRadius = 6f;
	private bool masked;

	void Awake()
	{
		if (maskRenderer == null)
			maskRenderer = GetComponent<Renderer>();
	}

	void OnEnable()
	{
		if (LevelManager.inst != null && !LevelManager.inst._maskTiles.Contains(this))
			LevelManager.inst._maskTiles.Add(this);
	}

	void OnDestroy()
	{
		if (LevelManager.inst != null)
			LevelManager.inst._maskTiles.Remove(this);
	}

	public void Reset(bool state)
	{
		masked = state;
		if (maskRenderer != null)
			maskRenderer.enabled = state;
	}

	void Update()
	{
		if (!masked || LevelManager.inst == null)
			return;
		for (int i = 0; i < LevelManager.inst._characters.Count; i++)
		{
			CharController c = LevelManager.inst._characters[i];
			if (c != null && Vector3.Distance(c.transform.position, transform.position) < revealRadius)
			{
				Reset(false);
				return;
			}
		}
	}
}
