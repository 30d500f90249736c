/*
 * Keeps a singleton registry of tile triggers. It creates them from prefabs at a tile's top
 * centre, links tile and trigger both ways, and tells each one when craft mode or gameplay starts.
 * Blockers go into the same triggers list and the same tile slot, so removal, clearing and
 * notifications treat them like triggers.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class LevelTriggerManager : MonoBehaviour
{
    public LevelTrigger triggerPrefab;
    public LevelBlocker blockerPrefab;

    public static LevelTriggerManager inst = null;

    public List<LevelTrigger> triggers = new List<LevelTrigger>();

    private void Awake()
    {
        // Each Awake overwrites inst, so the most recently woken instance is the one reached
        // through inst.
        inst = this;
    }

    private void Start()
    {

    }

    /// <summary>
    /// The tile and the list are linked only if the instance casts to LevelTrigger; otherwise null
    /// is returned and nothing is registered.
    /// </summary>
    public LevelTrigger AddTrigger(Tile tile, bool isNew = true)
    {
        LevelTrigger trig = Instantiate(triggerPrefab, tile._centerTop, Quaternion.identity) as LevelTrigger;

        if (trig != null)
        {
            triggers.Add(trig);
            trig._tile = tile;
            tile._trigger = trig;
        }

        return trig;
    }

    /// <summary>
    /// Stored in the LevelTrigger list and in tile._trigger, so a blocker replaces any trigger link
    /// already on that tile.
    /// </summary>
    public LevelBlocker AddBlocker(Tile tile, bool isNew = true)
    {
        LevelBlocker blocker = Instantiate(blockerPrefab, tile._centerTop, Quaternion.identity) as LevelBlocker;

        if (blocker != null)
        {
            triggers.Add(blocker);
            blocker._tile = tile;
            tile._trigger = blocker;
        }

        return blocker;
    }

    /// <summary>
    /// The tile's link is cleared before the object is destroyed, so the trigger must still have a
    /// tile at this point.
    /// </summary>
    public void RemoveTrigger(LevelTrigger trigger)
    {
        if (trigger != null)
        {
            if (triggers.Contains(trigger))
            {
                triggers.Remove(trigger);
            }

            trigger._tile._trigger = null;

            Destroy(trigger.gameObject);
        }
    }

    /// <summary>
    /// Destroys every non-null entry and then empties the list; the tiles' _trigger fields are not
    /// reset here.
    /// </summary>
    public void DestroyAllTriggers()
    {
        foreach (LevelTrigger removeTrigger in triggers)
            if (removeTrigger != null)
                Destroy(removeTrigger.gameObject);
        triggers.Clear();
    }

    public void NotifyTriggersCraftModeStart()
    {
        // Null entries, including destroyed Unity objects that compare equal to null, are skipped.
        foreach (var trig in triggers)
        {
            if (trig != null)
            {
                trig.OnEnterCraft();
            }
        }
    }

    public void NotifyTriggersGameModeStart()
    {
        foreach (var trig in triggers)
        {
            if (trig != null)
            {
                trig.OnEnterGameplay();
            }
        }
    }

    public bool CheckAllBounds(LevelTrigger trigger)
    {
		return false;
    }
}
