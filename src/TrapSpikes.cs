/*
 * Drives a spike trap by tweening its local position: raised while crafting, lowered in gameplay,
 * and moved by ToggleTrap over 0.3 seconds.
 */
using UnityEngine;

public class TrapSpikes : TrapBase
{
    public Transform _transform;
    public Vector3 posTriggered = new Vector3(0, 0, 0);
    public Vector3 posClosed = new Vector3(0, -0.55f, 0);

    public void OnEnterCraft()
    {
        _transform.localPosition = posTriggered;
    }

    public void OnEnterGameplay()
    {
        _transform.localPosition = posClosed;
    }

    public override void SpringTrap()
    {
        // The spikes rise in 0.1s; the 3s delay keeps them raised before a 1s descent, ending 4s
        // after springing.
        Go.to(_transform, 0.1f, new GoTweenConfig().localPosition(posTriggered));
        Go.to(_transform, 1f, new GoTweenConfig().localPosition(posClosed).setDelay(3f));
    }

    public override void ToggleTrap(bool state)
    {
        base.ToggleTrap(state);

        if (state)
            Go.to(_transform, 0.3f, new GoTweenConfig().localPosition(posTriggered));
        else
            Go.to(_transform, 0.3f, new GoTweenConfig().localPosition(posClosed));
    }
}
