/*
 * One step of a staircase. It switches all of its colliders on or off, and for Bridge tiles only
 * it resizes each box collider to fit a measured gap beneath. Steps passes in that gap as a
 * raycast distance. Both height methods cast every collider to BoxCollider.
 */
using UnityEngine;

public class StepPiece : MonoBehaviour
{
    public Tile _tile;
    public Collider[] _colliders;
    public Transform _item;
    public float underneathHeight;

    /// <summary>
    /// Set the whole piece colliders on / off
    /// </summary>
    /// <param name="state">state</param>
    public void SetColliders(bool state)
    {
        for (int i = 0; i < _colliders.Length; i++)
        {
            _colliders[i].enabled = state;
        }
    }

    /// <summary>
    /// Set the whole piece colliders height
    /// </summary>
    /// <param name="height">height</param>
    public void SetCollidersHeight(float height)
    {
        // Non-Bridge tiles keep their colliders and underneathHeight unchanged.
        if (_tile._Type == TileType.Bridge)
        {
            underneathHeight = height;
            // Gaps above 1.05 get the fixed thin-slab shape instead.
            if (height > 1.05f)
            {
                SetCollidersHeight(false);
            }
            else
            {
                float transformParent_pos = transform.parent.position.y;
                for (int i = 0; i < _colliders.Length; i++)
                {
                    BoxCollider col = (BoxCollider)_colliders[i];

                    // These three steps reduce to centerY = 0.895 - height/2. Example: height 0.5
                    // gives 0.475, then 0.875, then 0.645, with box height 0.65.
                    float centerY = 0.45f + ((height  - 0.45f) * 0.5f); // 0.45f is just above midway point. +0 means "bottom of object". +1.05 means 1.05 above the object.  .45 half
                    centerY += (0.9f - height); 

                    centerY -= 0.23f;

                    col.center = new Vector3(0.0f, centerY, 0.0f);
                    col.size = new Vector3(0.98f, height + 0.15f, 0.98f);
                }
            }
        } 
    }

    /// <summary>
    /// True gives a tall 0.8 box centred at 0.55. False gives a thin 0.3 slab at 0.825, which is
    /// used for large gaps or when nothing is hit below.
    /// </summary>
    public void SetCollidersHeight(bool isClose)
    {
        if (_tile._Type == TileType.Bridge)
        {
            for (int i = 0; i < _colliders.Length; i++)
            {
                BoxCollider col = (BoxCollider)_colliders[i];
                col.center = isClose ? new Vector3(0.0f, 0.55f, 0.0f) : new Vector3(0.0f, 0.825f, 0.0f);
                col.size = isClose ? new Vector3(0.98f, 0.8f, 0.98f) : new Vector3(0.98f, 0.3f, 0.98f);
            }
        }
    }
}
