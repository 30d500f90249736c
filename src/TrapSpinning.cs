/*
 * Registers each spinning trap in LevelManager's _spinningTraps list while enabled and removes it
 * when disabled; Spin tweens the local rotation toward the given target over half a second with
 * CircIn easing.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrapSpinning : TrapBase
{
    public Transform _transform;

    private bool canSpin = true;

    void OnEnable()
    {
        // The Contains check keeps a single entry across repeated enables; LevelManager.inst must
        // exist at this point.
        if (!LevelManager.inst._spinningTraps.Contains(this))
            LevelManager.inst._spinningTraps.Add(this);
    }

    void OnDisable()
    {
        if (LevelManager.inst._spinningTraps.Contains(this))
            LevelManager.inst._spinningTraps.Remove(this);
    }

    public void Spin(Vector3 rotateTo)
    {
        Go.to(_transform, 0.5f, new GoTweenConfig().localRotation(rotateTo).setEaseType(GoEaseType.CircIn));
    }

    public void OnEnterCraft()
    {

    }

    public void OnEnterGameplay()
    {

    }

    public override void SpringTrap()
    {
    }
}
