/*
 * Fades a panel's alpha up on hover or highlight and down when it ends.
 */
using UnityEngine;
using System.Collections;

public class UIToggleOnHover : MonoBehaviour 
{
    public UIPanel hoverObject;
    public bool fadingDirection;

    void OnHover(bool state)
    {
        StartCoroutine(ToggleFade(state));
    }

    void OnHighlightStateChange(bool state)
    {
        StartCoroutine(ToggleFade(state));
    }

    IEnumerator ToggleFade(bool state)
    {
        fadingDirection = state;

        // Each call starts a new coroutine, and the shared fadingDirection stops an older one once
        // the direction changes. At 4 per second, a full fade takes a quarter second.
        while ((((fadingDirection) && hoverObject.alpha < 1) || ((!fadingDirection) && hoverObject.alpha > 0)) && fadingDirection == state)
        {
            if (fadingDirection) { hoverObject.alpha += Time.deltaTime * 4; } else { hoverObject.alpha -= Time.deltaTime * 4; }
            yield return null;
        }
    }
}
