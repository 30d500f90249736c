/*
 * Tracks trigger gates in a static activeGates list, adding each gate on Awake and removing it on
 * destroy. Pulse clears the gate's state, and entering craft or gameplay calls it. SetConnections
 * destroys and forgets every connection LineRenderer for either argument, and RebuildConnections
 * goes through it. TriggerGateData stores a gate's linked tile ID and rule as ints, and
 * RestoreGate writes back only the rule.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerGate : MonoBehaviour
{
    public bool state = false;
    public TriggerGateRules gateRules = TriggerGateRules.OnOneOn;
    public Tile linkedTile;

    private List<LineRenderer> connections = new List<LineRenderer>();
    /// <summary>
    /// The list is static, so it holds the gates of every instance in one shared collection.
    /// </summary>
    public static List<TriggerGate> activeGates = new List<TriggerGate>();

    void Awake()
    {
        activeGates.Add(this);
    }

    void OnDestroy()
    {
        if (activeGates.Contains(this))
            activeGates.Remove(this);
    }

    void OnEnterCraft()
    {
        Pulse();
    }

    void OnEnterGameplay()
    {
        Pulse();
    }

    public void SetConnections(bool state)
    {
        if (!state)
        {
            foreach (LineRenderer r in connections)
            {
                DestroyImmediate(r.gameObject);
            }
            connections.Clear();
        }
        else
        {
            foreach (LineRenderer r in connections)
            {
                DestroyImmediate(r.gameObject);
            }
            connections.Clear();
        }
    }

    public void RebuildConnections()
    {
        SetConnections(true);
    }

    public void Pulse()
    {
        state = false;
    }
}

public class TriggerGateData
{
    public int r = 0;
    /// <summary>
    /// Minus one marks no linked tile.
    /// </summary>
    public int t = -1;

    public List<int> s = new List<int>();

    public TriggerGateData()
    {
        t = -1;
        r = 0;
        s = new List<int>();
    }

    public TriggerGateData(TriggerGate from)
    {
        // Without a linked tile the defaults stay, so r is 0 and t is -1 whatever rule the gate
        // has.
        if (from.linkedTile != null)
        {
            t = from.linkedTile._ID;
            r = (int)from.gateRules;
            s = new List<int>();
        }
    }

    public void RestoreGate(ref TriggerGate gate)
    {
        // Only the rule is applied; t and s are left unused here.
        gate.gateRules = (TriggerGateRules)r;
    }
}
