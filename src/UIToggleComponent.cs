/*
 * Shows one of two child objects based on a boolean flag and runs the matching callback list each
 * time the flag is set. ToggleSwitch flips the flag and then goes through SetState, so both paths
 * show the same objects and fire the same callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIToggleComponent : MonoBehaviour
{
    public UILabel rightLabel;
    public UISprite rightSprite;
    public UIControllerKeys keys;

    public int index;
    public bool state = false;

    public GameObject onRoot;
    public GameObject offRoot;

    [HideInInspector]
    public List<EventDelegate> onToggleOn = new List<EventDelegate>();

    [HideInInspector]
    public List<EventDelegate> onToggleOff = new List<EventDelegate>();

    public void SetState(bool newState)
    {
        state = newState;

        onRoot.SetActive(state);
        offRoot.SetActive(!state);

        // Callbacks fire on every call, even when the new state equals the old one.
        if (state && onToggleOn.Count > 0)
        {
            EventDelegate.Execute(onToggleOn);
        }
        else if (!state && onToggleOff.Count > 0)
        {
            EventDelegate.Execute(onToggleOff);
        }
    }

    public void ToggleSwitch()
    {
        state = !state;

        SetState(state);
    }

    /// <summary>
    /// The parameter hides the state field, so this only toggles the whole GameObject and leaves
    /// the toggle flag alone.
    /// </summary>
    public void SetActive(bool state)
    {
        gameObject.SetActive(state);
    }

    void Reset() {
        keys = GetComponent<UIControllerKeys>();
    }

}
