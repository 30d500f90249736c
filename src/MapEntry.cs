/*
 * One grid tile of the world map. The serialized fields hold the adventure id, the campaign flags,
 * the grid position, the tile type and the neighbour ids. The JsonIgnore fields hold runtime links
 * to neighbour entries and to the scene marker, which MapManager rebuilds after loading.
 */
using UnityEngine;
using Pathfinding.Serialization.JsonFx;

public class MapEntry
{
    public string a; // aid
    public uint v; // version, not in use
    public bool c; // campaign
    public bool camp;
    public int px; // position x
    public int py; // position y
    public int t; // type 
    public string[] n;

    [JsonIgnore]
    public MapEntry[] neighbours;
    [JsonIgnore]
    public MapMarker marker;
    [JsonIgnore]
    public bool needsUpdate;
    [JsonIgnore]
    public bool blocked;

    public MapEntry()
    {
        a = string.Empty;
        v = 0;
        c = false;
        px = -1;
        py = -1;
        t = -1;
        n = null;
        camp = false;
    }

    public string GetID()
    {
        // Tile (3,-2) gives "3_-2". MapManager uses this id for tile object names and for the
        // neighbour ids in n.
        return px + "_" + py;
    }

    public bool isUsed()
    {
        // A home tile (t == 0) counts as used even without an adventure id.
        return t == 0 || !string.IsNullOrEmpty( a );
    }

    public bool Blocked()
    {
        return blocked;
    }

    public void CopyNeighboursFrom( MapEntry from )
    {
        // Reuses the same neighbour entries, not copies, so from.neighbours must already be
        // filled.
        neighbours = new MapEntry[from.neighbours.Length];
        for ( int i = 0; i < from.neighbours.Length; i++ )
        {
            neighbours[i] = from.neighbours[i];
        }
    }
}
