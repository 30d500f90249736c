/*
 * Spawns, tracks and destroys NPC marker objects on tiles, cloning them from templates looked up
 * by name. Awake fills the name lookup from _cachedMarkers, so AddNPC only finds templates after
 * Awake has run. Every spawned clone goes into markers, which the notify methods walk to pass on
 * mode changes and which DestroyAllMarkers and RemoveNPC empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPCManager : MonoBehaviour
{
    public List<NPCMarker> _cachedMarkers = new List<NPCMarker>();
    public List<NPCMarker> markers = new List<NPCMarker>();
    public static NPCManager inst = null;

    /// <summary>
    /// Template lookup keyed by GameObject name; when two cached markers share a name, only the
    /// first in the list is kept.
    /// </summary>
    private Dictionary<string, NPCMarker> _markerObjects = new Dictionary<string, NPCMarker>();

    private void Awake()
    {
        inst = this;

        if (_cachedMarkers.Count > 0)
        {
            foreach (NPCMarker marker in _cachedMarkers)
            {
                if (!_markerObjects.ContainsKey(marker.name))
                {
                    _markerObjects.Add(marker.name, marker);
                }
            }
        }
    }

    public void NotifyMarkersGameModeStart()
    {
        for (int i = 0; i < markers.Count; i++)
        {
            markers[i].OnEnterGameplay();
        }
    }

    public void NotifyMarkersCraftModeStart()
    {
        for (int i = 0; i < markers.Count; i++)
        {
            markers[i].OnEnterCraft();
        }
    }

    public void DestroyAllMarkers()
    {
        for (int i = 0; i < markers.Count; i++)
        {
            Destroy(markers[i].gameObject);
        }

        markers = new List<NPCMarker>();
    }

    /// <summary>
    /// Returns null and spawns nothing when no template has this name; otherwise the clone is
    /// placed at the tile's centre top, attached to the tile, and renamed so it no longer carries
    /// Unity's "(Clone)" suffix.
    /// </summary>
    public NPCMarker AddNPC(string name, Tile tile, bool isNew = true)
    {
        NPCMarker result = null;

        if (_markerObjects.ContainsKey(name))
        {
            NPCMarker mObj = (NPCMarker)Instantiate(_markerObjects[name], tile._centerTop, Quaternion.identity);

            if (mObj != null)
            {
                tile.AttachMarker(mObj, isNew);
                mObj.tile = tile;
                result = mObj;
                markers.Add(mObj);

                mObj.gameObject.name = name;
            }
        }
        return result;
    }

    public void RemoveNPC(NPCMarker marker)
    {
        // Needs marker.tile to be set, as AddNPC does; the tile is cleared before the object is
        // destroyed.
        marker.tile.RemoveMarker();
        if (markers.Contains(marker))
        {
            markers.Remove(marker);
        }
        Destroy(marker.gameObject);
    }
}
