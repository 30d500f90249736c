/*
 * Holds one prop's saved state as a plain record with short field names. The Prop constructor
 * copies the prop's transform, colour, bridge, switch, door, scale, tile and player-spawn arrow
 * values. It also copies the event lists of an attached chest, gate, sliding part, player spawn,
 * teleporter or healer marker, calling PrepareForSave on each entry. GetPropFromData writes these
 * values back onto an existing Prop, reassigns the event lists and calls OnLoaded on each entry.
 * e_open and e_close are shared slots whose meaning depends on which attachment the prop has.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class to hold prop details for saving/loading
/// </summary>
public class PropData
{
    public int id = 0;
	public string a = string.Empty;
    public string inm = string.Empty;
	/// <summary>
	/// Stores the prop's PropType as an int.
	/// </summary>
	public int t;
    /// <summary>
    /// The _ID of the prop's tile, or -1 when it had none.
    /// </summary>
    public int tID = -1;

	public Vector3 p = Vector3.zero;
	public Vector3 r = Vector3.zero;

    /// <summary>
    /// Scale is not being used as a float, please dont break it its for future use
    /// </summary>
    public float sc = 1f;
    /// <summary>
    /// Truncated x scale of itemToScale, so 1.5 is stored as 1.
    /// </summary>
    public int s = 1;
    public int c = 0;
    public int bl = 0;
    public int st = 0;

    // Door state data
    public int k = 0;
    public int l = 0;

    // Player spawn arrow rotations
    public int y0 = 0;
    public int y1 = 0;

    // -1 means not connected
    public int tc = -1;
    public int tt = 0;
    public int tu = 0;

    public List<EventReference> e_open = new List<EventReference>();
    public List<EventReference> e_close = new List<EventReference>();

    #region Init

    /// <summary>
    /// Resets every field that describes the prop and gives it fresh, empty event lists.
    /// </summary>
    public PropData()
    {
        id = 0;
        t = 0;
        a = string.Empty;
        inm = string.Empty;
        tID = -1;
        p = Vector3.zero;
        r = Vector3.zero;
        sc = 1f;
        s = 1;
        c = 0;
        bl = 0;
        st = 0;
        k = 0;

        e_open = new List<EventReference>();
        e_close = new List<EventReference>();
    }

	public PropData(Prop from)
	{
        id = from.id;
        t = ((int)from.type);
		// Stores the GameObject name.
		a = from.name;
        inm = from.internalName;
		p = from.transform.position;
		r = from.transform.eulerAngles;
        sc = from.transform.localScale.x;

        c = from.colorLookup;
        bl = from.bridgeLength;

        st = from.defaultSwitchState;

        if (from._door != null)
        {
            // Saves the door lock as 1 or 0, and the door's requiresKey value as it is. Props
            // without a door store 0 for k.
            l = from._door.permaLocked ? 1 : 0;
            k = from._door.requiresKey;
        }
        else
        {
            k = 0;
        }

        if (from.itemToScale != null)
        {
            s = (int)from.itemToScale.localScale.x;
        }
        else
        {
            s = 1;
        }

        if (from.tile != null)
        {
            tID = from.tile._ID;
        }
        else
        {
            tID = -1;
        }

        if (from.isPlayerSpawn)
        {
            // Both arrow yaw angles are rounded to whole degrees.
            y0 = Mathf.RoundToInt(MarkerPlayerSpawn.inst.arrows[0].localEulerAngles.y);
            y1 = Mathf.RoundToInt(MarkerPlayerSpawn.inst.arrows[1].localEulerAngles.y);
        }

        if (from.attachedChest != null)
        {
            for (int n = 0; n < from.attachedChest.onChestOpened.Count; n++)
            {
                from.attachedChest.onChestOpened[n].PrepareForSave();
            }
            // Keeps a reference to the chest's own list rather than a new list.
            e_open = from.attachedChest.onChestOpened;
        }

        if (from._gate != null)
        {
            for (int o = 0; o < from._gate.onOpened.Count; o++)
            {
                from._gate.onOpened[o].PrepareForSave();
            }

            for (int c = 0; c < from._gate.onClosed.Count; c++)
            {
                from._gate.onClosed[c].PrepareForSave();
            }

            // If a prop has several attachments, blocks further down overwrite e_open and e_close
            // from earlier ones.
            e_open = from._gate.onOpened;
            e_close = from._gate.onClosed;
        }

        if (from._sliding != null)
        {
            for (int o = 0; o < from._sliding.onOpened.Count; o++)
            {
                from._sliding.onOpened[o].PrepareForSave();
            }

            for (int c = 0; c < from._sliding.onClosed.Count; c++)
            {
                from._sliding.onClosed[c].PrepareForSave();
            }

            e_open = from._sliding.onOpened;
            e_close = from._sliding.onClosed;
        }

        if (from.isPlayerSpawn)
        {
            for (int o = 0; o < MarkerPlayerSpawn.inst.onGameStart.Count; o++)
            {
                MarkerPlayerSpawn.inst.onGameStart[o].PrepareForSave();
            }
            // For a player spawn, e_open holds the game-start events and e_close holds the respawn
            // events.
            e_open = MarkerPlayerSpawn.inst.onGameStart;

            for (int c = 0; c < MarkerPlayerSpawn.inst.onRespawn.Count; c++)
            {
                MarkerPlayerSpawn.inst.onRespawn[c].PrepareForSave();
            }
            e_close = MarkerPlayerSpawn.inst.onRespawn;
        }

        if (from.attachedTeleporter != null)
        {
            for (int n = 0; n < from.attachedTeleporter.onTeleported.Count; n++)
            {
                from.attachedTeleporter.onTeleported[n].PrepareForSave();
            }
            e_open = from.attachedTeleporter.onTeleported;

            // tc stays -1 when the teleporter has no connection. Otherwise it holds the _ID of the
            // connected prop's tile.
            if (from.attachedTeleporter.connection != null)
            {
                tc = from.attachedTeleporter.connection._prop.tile._ID;
            }

            tt = (int)from.attachedTeleporter.transitType;
            tu = (int)from.attachedTeleporter.use;
        }

        if (from.attachedHealerMarker != null)
        {
            for (int n = 0; n < from.attachedHealerMarker.onAwardedLife.Count; n++)
            {
                from.attachedHealerMarker.onAwardedLife[n].PrepareForSave();
            }
            e_open = from.attachedHealerMarker.onAwardedLife;

            for (int o = 0; o < from.attachedHealerMarker.onRespawned.Count; o++)
            {
                from.attachedHealerMarker.onRespawned[o].PrepareForSave();
            }
            e_close = from.attachedHealerMarker.onRespawned;
        }
	}

	/// <summary>
	/// The Prop must already exist with its components attached. Only the fields saved above are
	/// written back.
	/// </summary>
	public void GetPropFromData( ref Prop to)
	{
        to.id = id;
        to.type = (PropType)t;
        to.name = a;
        to.transform.position = p;
        to.internalName = inm;

        // Props that randomise their angle or scale keep their own values instead of the saved
        // ones.
        if (!to.randomiseAngle)
        {
            to.transform.eulerAngles = r;
        }

        to.colorLookup = c;
        to.bridgeLength = bl;
        to.defaultSwitchState = st;

        if (to._door != null)
        {
            to._door.requiresKey = k;
            to._door.permaLocked = l == 0 ? false : true;
            to._door.ShowDoorKey(true, false);
        }

        if (to.itemToScale != null && !to.randomiseScale)
        {
            to.itemToScale.localScale = new Vector3(s, s, s);
        }

        if (to.itemToColor != null)
        {
            // Applies the saved palette index to the renderer and light.
            to.CycleColor(c);
        }

        if (tID > -1)
        {
            // Finds the tile by _ID. It stays at its old value when tID is -1.
            to.tile = MeshBuilder.inst._tiles.Find(x => x._ID == tID);
        }

        if (to.isPlayerSpawn)
        {
            MarkerPlayerSpawn.inst.SetRotOnLoad(0, y0);
            MarkerPlayerSpawn.inst.SetRotOnLoad(1, y1);
        }

        if (to.attachedChest != null)
        {
            // Each attachment takes over the saved list object, and then its entries are told they
            // were loaded.
            to.attachedChest.onChestOpened = e_open;
            for (int n = 0; n < to.attachedChest.onChestOpened.Count; n++)
            {
                to.attachedChest.onChestOpened[n].OnLoaded();
            }
        }

        if (to._gate != null)
        {
            to._gate.onOpened = e_open;
            to._gate.onClosed = e_close;

            for (int o = 0; o < to._gate.onOpened.Count; o++)
            {
                to._gate.onOpened[o].OnLoaded();
            }

            for (int c = 0; c < to._gate.onClosed.Count; c++)
            {
                to._gate.onClosed[c].OnLoaded();
            }
        }

        if (to._sliding != null)
        {
            to._sliding.onOpened = e_open;
            to._sliding.onClosed = e_close;

            for (int o = 0; o < to._sliding.onOpened.Count; o++)
            {
                to._sliding.onOpened[o].OnLoaded();
            }

            for (int c = 0; c < to._sliding.onClosed.Count; c++)
            {
                to._sliding.onClosed[c].OnLoaded();
            }
        }

        if (to.isPlayerSpawn)
        {
            MarkerPlayerSpawn.inst.onGameStart = e_open;
            for (int o = 0; o < MarkerPlayerSpawn.inst.onGameStart.Count; o++)
            {
                MarkerPlayerSpawn.inst.onGameStart[o].OnLoaded();
            }

            MarkerPlayerSpawn.inst.onRespawn = e_close;
            for (int c = 0; c < MarkerPlayerSpawn.inst.onRespawn.Count; c++)
            {
                MarkerPlayerSpawn.inst.onRespawn[c].OnLoaded();
            }
        }

        if (to.attachedTeleporter != null)
        {
            to.attachedTeleporter.onTeleported = e_open;
            for (int n = 0; n < to.attachedTeleporter.onTeleported.Count; n++)
            {
                to.attachedTeleporter.onTeleported[n].OnLoaded();
            }

            to.attachedTeleporter.transitType = (TransitType)tt;
            to.attachedTeleporter.use = (TeleportUse)tu;

            // tc is used directly as an index into _tiles. The link is made only if a prop with a
            // teleporter is already on that tile.
            if (tc != -1)
            {
                if (MeshBuilder.inst._tiles[tc].AttachedProp != null)
                {
                    if (MeshBuilder.inst._tiles[tc].AttachedProp.attachedTeleporter != null)
                    {
                        to.attachedTeleporter.ConnectTo(MeshBuilder.inst._tiles[tc].AttachedProp.attachedTeleporter, false);
                    }
                }
            }
        }

        if (to.attachedHealerMarker != null)
        {
            // For a healer marker, e_open holds the awarded-life events and e_close holds the
            // respawn events.
            to.attachedHealerMarker.onAwardedLife = e_open;
            to.attachedHealerMarker.onRespawned = e_close;
            for (int n = 0; n < to.attachedHealerMarker.onAwardedLife.Count; n++)
            {
                to.attachedHealerMarker.onAwardedLife[n].OnLoaded();
            }

            for (int c = 0; c < to.attachedHealerMarker.onRespawned.Count; c++)
            {
                to.attachedHealerMarker.onRespawned[c].OnLoaded();
            }
        }
    }

    #endregion
}
