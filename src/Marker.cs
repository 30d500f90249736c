using UnityEngine;

/// <summary>
/// Base of the editor-placed markers (enemies, NPCs, player spawn and exit). It keeps the tile it
/// stands on and its editor visual; MarkerManager sends it OnEnterGameplay/OnEnterCraft.
/// </summary>
public class Marker : MonoBehaviour
{
	public Tile tile;
	/// <summary>Prefab name under Resources/Markers, set by MarkerManager and saved in MarkerData.</summary>
	public string type = string.Empty;
	public int id;
	public GameObject visual;

	public MarkerType markerType
	{
		get { return _EnemyMarker != null ? MarkerType.Enemy : (_NPCMarker != null ? MarkerType.NPC : MarkerType.Utility); }
	}

	public virtual EnemyMarker _EnemyMarker
	{
		get { return null; }
	}

	public virtual NPCMarker _NPCMarker
	{
		get { return null; }
	}

	public virtual void MoveMarker(Tile newTile)
	{
		if (tile != null)
			tile.RemoveMarker();
		newTile.AttachMarker(this, true);
		transform.position = newTile._centerTop;
	}

	/// <summary>The editor visual is hidden in play and shown again in craft.</summary>
	public virtual void OnEnterGameplay()
	{
		ToggleVisual(false);
	}

	public virtual void OnEnterCraft()
	{
		ToggleVisual(true);
	}

	public void ToggleVisual(bool state)
	{
		if (visual != null)
			visual.SetActive(state);
	}

	/// <summary>Turns the marker by 45 degree steps, one per neighbour direction; dir -1 turns left.</summary>
	public void Rotate(int dir)
	{
		transform.localEulerAngles = new Vector3(0f, Mathf.Repeat(transform.localEulerAngles.y + 45f * dir, 360f), 0f);
	}
}
