/*
 * Holds one enemy marker's editable behaviour settings as a serializable value: wake radius, key
 * drop, colour, size, difficulty, mutation and drop options, patrol waypoints and start rotation,
 * plus the event lists fired on death and at half health. The waypoint helpers create the list if
 * it is null when adding, skip repeated points, and report through their bool result and the log
 * whether a removal or reversal happened.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EnemyBehaviourData
{
    public BehaviourType behaviourType;
    public float wakeRadius;
    public int dropsKey = 0;
    public int colorSwatch = 0;
    public int colorOverride = 0;
    public int sizeOverride = 0;
    public int difficulty = 0;
    public bool mutate = false;
    public MutateType mutateType = MutateType.Default;
    public DropType dropType = DropType.DropAll;
    public List<Vector3> pathPositions;
    public PatrolType patrolType;
    public float startRot;

	public List<EventReference> onKilled = new List<EventReference>();
	public List<EventReference> onHalfHP = new List<EventReference>();

    /// <summary>
    /// The constructor runs after the field initialisers, so its values win: sizeOverride ends up
    /// -1 even though its initialiser says 0, and wakeRadius -1 is the value EnemyMarker treats as
    /// unset.
    /// </summary>
    public EnemyBehaviourData()
    {
        behaviourType = BehaviourType.Attack;
        dropsKey = 0;
        wakeRadius = -1;
        difficulty = 0;
		pathPositions = new List<Vector3>();
		patrolType = PatrolType.PingPong;
        mutate = false;
        mutateType = MutateType.Default;
        dropType = DropType.DropAll;
        colorOverride = 0;
        colorSwatch = 0;
        sizeOverride = -1;
    }

    /// <summary>
    /// Returns 0 rather than throwing when the list is null.
    /// </summary>
    public int pathLength
    {
        get
        {
            int length = 0;
            if (pathPositions != null)
            {
                length = pathPositions.Count;
            }
            return length;
        }
    }
    public void AddPathPosition(Vector3 pos)
    {
        if (pathPositions == null)
        {
            pathPositions = new List<Vector3>();
        }

        // An exact repeat of a point already in the path is ignored and nothing is logged.
        if (!pathPositions.Contains(pos))
        {
            pathPositions.Add(pos);
            Debug.Log("Added pos " + pos);
        }
    }
    public bool RemovePath(Vector3 pos)
    {
        if (pathPositions != null && pathPositions.Contains(pos))
        {
            // List.Remove deletes only the first matching entry.
            pathPositions.Remove(pos);
            Debug.Log("Removed pos at " + pos);
            return true;
        }
        else
        {
            Debug.LogError("Path pos wasn't in the array");
        }
        return false;
    }

    public bool RemovePath(int pos)
    {
        if (pathPositions != null && pathPositions.Count > pos)
        {
			pathPositions.RemoveAt(pos);
			Debug.Log("Removed array pos at " + pos);
            return true;
        }
        else
        {
            Debug.LogError("Path isn't long enough!");
        }
        return false;
    }
    /// <summary>
    /// Reverses the list in place; a null or empty list returns false.
    /// </summary>
    public bool ReversePath()
    {
        if (pathPositions != null && pathPositions.Count > 0)
        {
            pathPositions.Reverse();
            return true;
        }
        return false;
    }
}
