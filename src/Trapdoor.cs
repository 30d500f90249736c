/*
 * Opens a trapdoor by rotating its two halves to ±90° on z, marking the blocked tiles' path nodes
 * unwalkable and hiding the tiles. Resetting rotates the halves back, restores walkability at
 * once, and shows the tiles again only after the right door's tween completes. A trap with no
 * logic gate inputs is sprung directly, optionally closing itself after autoResetTime. A trap with
 * inputs follows OnLogicGateChanged instead. Both routes act only in the Game or Test states, and
 * entering craft mode always resets the doors.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Trapdoor : TrapBase
{
    public float opentime = 0.2f;

    public Transform _doorLeft;
    public Transform _doorRight;
    /// <summary>
    /// Zero or less disables the automatic close after SpringTrap.
    /// </summary>
    public float autoResetTime;

    /// <summary>
    /// Holds the last logic gate state that was applied.
    /// </summary>
    public bool blocked;

    private Prop _prop;

    void Awake()
    {
        // The cached Prop supplies the logic gate and blocked tiles that every other method reads.
        if (_prop == null)
            _prop = GetComponent<Prop>();
    }

    public void OnEnterCraft()
    {
        ResetTrap();
        SetTiles(true);
    }

    public void OnEnterGameplay()
    {
    }

    public override void SpringTrap()
    {
        // Gated trapdoors ignore direct springing and respond only through OnLogicGateChanged.
        if (_prop.logicGate.inputs.Count == 0)
        {
            if (GM.inst.state != GameState.Game && GM.inst.state != GameState.Test)
                return;

            // Killing running tweens lets an opening interrupt a door that is still closing.
            Go.killAllTweensWithTarget(_doorLeft);
            Go.killAllTweensWithTarget(_doorRight);

            Go.to(_doorLeft, opentime, new GoTweenConfig().localRotation(new Vector3(0, 0, 90f)));
            Go.to(_doorRight, opentime, new GoTweenConfig().localRotation(new Vector3(0, 0, -90f)));

            SetWalkable(false);

            if (autoResetTime > 0)
            {
                // Each spring starts its own timer, so springing twice within autoResetTime
                // schedules two resets.
                StartCoroutine(StartResetTimer());
            }
        }
    }

    /// <summary>
    /// Opens like SpringTrap but never starts the auto-reset timer; closing comes from
    /// OnLogicGateChanged.
    /// </summary>
    public void SpringTrapViaSwitch()
    {
        if (GM.inst.state != GameState.Game && GM.inst.state != GameState.Test)
            return;

        Go.killAllTweensWithTarget(_doorLeft);
        Go.killAllTweensWithTarget(_doorRight);

        Go.to(_doorLeft, opentime, new GoTweenConfig().localRotation(new Vector3(0, 0, 90f)));
        Go.to(_doorRight, opentime, new GoTweenConfig().localRotation(new Vector3(0, 0, -90f)));

        SetWalkable(false);
    }

    public void ResetTrap()
    {
        Go.killAllTweensWithTarget(_doorLeft);
        Go.killAllTweensWithTarget(_doorRight);

        Go.to(_doorLeft, opentime, new GoTweenConfig().localRotation(Vector3.zero));
        // Only the right door carries the completion callback, so the tiles reappear opentime
        // seconds after the close begins.
        Go.to(_doorRight, opentime, new GoTweenConfig().localRotation(Vector3.zero).onComplete(OnCompletedTrapDoor));

        // Walkability returns immediately, before the tiles are visible again.
        SetWalkable(true);
    }

    void OnCompletedTrapDoor(AbstractGoTween tween)
    {
        SetTiles(true);
    }

    IEnumerator StartResetTimer()
    {
        yield return new WaitForSeconds(autoResetTime);
        ResetTrap();
    }

    void SetTiles(bool state)
    {
        foreach (Tile t in _prop.blockedTiles)
        {
            if (t._collider != null)
                t._collider.enabled = state;
            t._visible = state;
            t._isDirty = true;
        }
        // Flags the mesh builder to rebuild so the visibility changes take effect.
        MeshBuilder.inst.rebuildNow = true;
    }

    void SetWalkable(bool state)
    {
        foreach (Tile t in _prop.blockedTiles)
        {
            // Each tile maps to the path node nearest its navpoint; a tile with no node is logged
            // and skipped.
            FeatherPath.Node nt = FeatherPath.inst.GetNearest(t._navpoint.position);
            if (nt != null)
            {
                FeatherPath.inst.SetNodeWalkable(nt, state, false);
            }
            else
            {
                uTools.Log("No node found for tile " + t._ID, Color.red);
            }
        }

        // Only opening hides tiles here; showing them waits for OnCompletedTrapDoor.
        if (!state)
            SetTiles(state);
    }

    public void OnLogicGateChanged(bool state)
    {
        // When ignored, blocked keeps its previous value.
        if (_prop.logicGate.inputs.Count == 0 || (GM.inst.state != GameState.Game && GM.inst.state != GameState.Test))
            return;

        if (!state)
            ResetTrap();
        else
            SpringTrapViaSwitch();

        blocked = state;
    }
}
