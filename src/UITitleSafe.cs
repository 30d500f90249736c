/*
 * Sizes a widget to the screen scaled by UIRootBetter.titleMultiplier and keeps it listed in
 * GM.inst.titleSafeAnchors while it is enabled.
 */
using UnityEngine;
using System;

public class UITitleSafe : MonoBehaviour
{
    public UIWidget _widget;

    public void Start()
    {
        // For example, a 1920 × 1080 screen with a multiplier of 0.9 gives 1728 × 972.
        _widget.width = Mathf.RoundToInt(Screen.width * UIRootBetter.titleMultiplier);
        _widget.height = Mathf.RoundToInt(Screen.height * UIRootBetter.titleMultiplier);
    }

    void OnEnable()
    {
        if (GM.inst != null && !GM.inst.titleSafeAnchors.Contains(this))
        {
            GM.inst.titleSafeAnchors.Add(this);
        }
    }

    void OnDisable()
    {
        if (GM.inst != null && GM.inst.titleSafeAnchors.Contains(this))
        {
            GM.inst.titleSafeAnchors.Remove(this);
        }
    }

    [ContextMenu("ResetTitleSafe")]
    public void ResetTitleSafe()
    {
        Start();
    }
}
