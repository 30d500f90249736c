/*
 * Tile panel that flips over once the player walks off it and changes its tile's type to
 * newTileType. It resets to level on entering craft or gameplay. Start registers the instance in
 * the static list, waits for the prop's tile, then hides that tile's top mesh so the panel stands
 * in its place. OnDestroy restores the top unless the game is quitting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrapFlip : MonoBehaviour {
    public Prop _prop;
    public Transform _transform;
    public Collider _collider;
    public bool flipped;
    private bool flipping;
    public TileType newTileType;
    /// <summary>
    /// Holds every live panel; OnDestroy sets it to null when the last one leaves, and Start
    /// recreates it.
    /// </summary>
    public static List<TrapFlip> traps = new List<TrapFlip>();

    IEnumerator Start() {
        if (traps==null)
            traps = new List<TrapFlip>();

        if (!traps.Contains(this))
            traps.Add(this);

        // Waits each frame until the prop has been given a tile.
        while (_prop.tile==null) {
            yield return null;
        }

        if (_prop.tile!=null) {            
            _prop.tile._noTop = true;
            _prop.tile._isDirty = true;
            MeshBuilder.inst.rebuildNow = true;
        }
    }

    public void OnEnterCraft() {
        _transform.localEulerAngles = new Vector3(0,0,0);
        flipped = false;
        _collider.enabled = true;
        _prop.tile._Type = TileType.Level;
    }

    public void OnEnterGameplay() {
        _transform.localEulerAngles = new Vector3(0,0,0);
        flipped = false;
        _collider.enabled = true;
        if (_prop.tile!=null) {
            _prop.tile._Type = TileType.Level;
        }
    }

    /// <summary>
    /// The flip happens on exit, not entry, so the player is already off the panel when it drops
    /// away.
    /// </summary>
    void OnTriggerExit(Collider trigger) {
        if (flipping)
            return;

        if (!flipped) {
            if (trigger.CompareTag("Player")) {
                _collider.enabled = false;
                Flip(true);
            }
        }
    }

    void Flip(bool state) {
        flipping = true;
        StartCoroutine(FlipNow(state));
    }

    IEnumerator FlipNow(bool state) {
        // Rotates to 180 degrees over 0.25 s when flipping, or back to 0 when restoring.
        _transform.localEulerAnglesTo(0.25f,(state) ? new Vector3(180,0,0) : new Vector3(0,0,0),false);
        flipped = state;
        if (state) {
            _collider.enabled = false;
            // Changes the tile type first, then calls AdjustBridgeTile on the tile.
            _prop.tile._Type = newTileType;
            _prop.tile.AdjustBridgeTile();
            yield return null;
        }
        else {
            // When restoring, the collider returns 0.3 s later, just after the 0.25 s rotation
            // ends.
            yield return new WaitForSeconds(0.3f);
            _collider.enabled = state;
            _prop.tile._Type = TileType.Level;
        }
        flipping = false;
    }

    void OnDestroy() {
        if (traps!=null && traps.Contains(this))
            traps.Remove(this);

        if (traps!=null && traps.Count==0)
            traps = null;

        // Restores the tile top; MeshBuilder is checked because it may already be gone during
        // teardown.
        if (!GM.isQuitting && _prop.tile!=null) {            
            _prop.tile._noTop = false;
            _prop.tile._isDirty = true;
            if (MeshBuilder.inst!=null)
                MeshBuilder.inst.rebuildNow = true;
        }
    }
}
