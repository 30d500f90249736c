/*
 * Holds a save-ready snapshot of an enemy marker and applies it back to a marker. Building from a
 * marker first calls PrepareForSave on each event reference, then copies id, type, name, local
 * transform, respawn flag, display name and tile ID, keeping a reference to the marker's behaviour
 * data object rather than a copy. GetMarkerFromData reverses this, looks the tile up by ID, calls
 * OnLoaded on each event reference and refreshes the marker's icons.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyMarkerData
{
    public int id;
    public int t;
    public string n = string.Empty;
    public int tID;
    public Vector3 p = Vector3.zero;
    public Vector3 r = Vector3.zero;
    public EnemyBehaviourData data;
    public bool res;
    public string nm = string.Empty;

    public EnemyMarkerData()
    {
        id = 0;
        t = 0;
        n = string.Empty;
        // -1 means no tile; GetMarkerFromData looks a tile up only for values above -1.
        tID = -1;
        p = Vector3.zero;
        r = Vector3.zero;
        data = new EnemyBehaviourData();
        res = false;
        nm = string.Empty;
    }
    public EnemyMarkerData(EnemyMarker from)
    {
        for (int i = 0; i < from.enemyData.onKilled.Count; i++)
        {
            from.enemyData.onKilled[i].PrepareForSave();
        }

        for (int i = 0; i < from.enemyData.onHalfHP.Count; i++)
        {
            from.enemyData.onHalfHP[i].PrepareForSave();
        }

        id = from.id;
        t = (int)from.enemyType;
        n = from.gameObject.name;
        p = from.transform.localPosition;
        r = from.transform.localEulerAngles;
        data = from.enemyData;
        res = from.respawning;
        nm = from.enemyGameName;
        if (from.tile != null)
        {
            tID = from.tile._ID;
        }
        else
        {
            tID = -1;
        }
    }
    public void GetMarkerFromData(ref EnemyMarker to)
    {
        to.id = id;
        to.enemyType = (EnemyType)t;
        to.name = n;
        to.transform.localPosition = p;
        to.transform.localEulerAngles = r;
        to.enemyData = data;
        to.respawning = res;
        to.enemyGameName = nm;
        if (tID > -1)
        {
			// If no tile has this ID, Find returns null and the marker is left without a tile.
			to.tile = MeshBuilder.inst._tiles.Find(x => x._ID == tID);
        }

        for (int i = 0; i < to.enemyData.onKilled.Count; i++)
        {
            to.enemyData.onKilled[i].OnLoaded();
        }

        for (int i = 0; i < to.enemyData.onHalfHP.Count; i++)
        {
            to.enemyData.onHalfHP[i].OnLoaded();
        }

        to.UpdateIcons();
    }
    /// <summary>
    /// Replaces data with fresh patrol data, so earlier settings and event lists are dropped, and
    /// stores the given list itself as the waypoints.
    /// </summary>
    public void AddPatrol(PatrolType patrolType, List<Vector3> points)
    {
        data = new EnemyBehaviourData();
        data.behaviourType = BehaviourType.Patrol;
        data.patrolType = patrolType;
        data.pathPositions = points;
    }
}
