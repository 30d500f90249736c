/*
 * Drives a spear trap by tweening its transform's scale: extended while crafting, retracted in
 * gameplay, and toggled by ToggleTrap over 0.3 seconds.
 */
using UnityEngine;

public class TrapSpear : TrapBase
{
    public Transform _transform;
    public Vector3 scaleTriggered = new Vector3(0, 0, 0);
    public Vector3 scaleClosed = new Vector3(0, -0.55f, 0);

    public void OnEnterCraft()
    {
        _transform.localScale = scaleTriggered;
    }

    public void OnEnterGameplay()
    {
        _transform.localScale = scaleClosed;
    }

    public override void SpringTrap()
    {
        // Killing earlier tweens lets a repeated spring restart cleanly: extend in 0.1s, stay out,
        // then begin retracting at 3s and finish at 4s.
        Go.killAllTweensWithTarget(_transform);
        Go.to(_transform, 0.1f, new GoTweenConfig().scale(scaleTriggered));
        Go.to(_transform, 1f, new GoTweenConfig().scale(scaleClosed).setDelay(3f));
    }

    public override void ToggleTrap(bool state)
    {
        base.ToggleTrap(state);

        if (state)
            Go.to(_transform, 0.3f, new GoTweenConfig().scale(scaleTriggered));
        else
            Go.to(_transform, 0.3f, new GoTweenConfig().scale(scaleClosed));
    }
}
