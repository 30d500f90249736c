/*
 * Routes controller and keyboard menu input to UI containers, keeping a separate focused container
 * and container stack for each controller id. UpdateControllerNavigation runs one input pass: it
 * reads directional input, moves the focused control through ProcessNavigation, then sends button
 * messages such as OnClick, OnB, OnX and OnY to the focused control or container. SetUIContainer
 * changes focus and pushes containers that use the stack, first unwinding the stack when the new
 * container's stackLevel is not above the top one. ProcessBack and ProcessBackToLayer pop the
 * stack and refocus whatever is left on top, while PauseStack and ResumeStack suspend and restore
 * a controller's focus without altering its stack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GamepadManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake becomes the shared one.
    /// </summary>
    public static GamepadManager inst = null;

    /// <summary>
    /// Focused container per controller id; a null value means that controller has no focus, so
    /// navigation and button handling do nothing for it.
    /// </summary>
    private Dictionary<int, UIContainer> currentUIContainer = new Dictionary<int, UIContainer>();

    /// <summary>
    /// Per-id history of containers that use the stack; the top is where Back returns to, and the
    /// back methods never pop the last remaining entry.
    /// </summary>
    public Dictionary<int, Stack<UIContainer>> containerStack = new Dictionary<int, Stack<UIContainer>>();

    /// <summary>
    /// Fallback focus for ResumeStack when the controller's stack is empty.
    /// </summary>
    public UIContainer rootUIContainer;

    /// <summary>
    /// When true, Back only sends OnB to the focused container and control and plays the back
    /// sound, leaving the stack untouched.
    /// </summary>
    public bool blockBack = false;

    /// <summary>
    /// Gates keyboard Back in mouse mode; it is false while the character customisation root or
    /// class selection root is active or an alert box is open.
    /// </summary>
    public bool allowTab
    {
        get
        {
            if (UICustomiseCharacter.inst != null && UICustomiseCharacter.inst.root.activeInHierarchy)
            {
                return false;
            }

            if (CharacterClassSelect.inst != null && CharacterClassSelect.inst._root.activeInHierarchy)
            {
                return false;
            }

            if (UIAlertBox.inst.open)
            {
                return false;
            }

            return true;
        }
    }

    void Awake()
    {
        inst = this;
    }


    /// <summary>
    /// Does nothing while there is no master controller, that is while masterID is below zero.
    /// </summary>
    public void UpdateControllerNavigation()
    {
        if (IC.inst.masterID < 0)
        {
            return;
        }

        UpdateControllerNavigation(IC.inst.masterID);
    }

    public void UpdateControllerNavigation(int cId, InputMode inputMode = InputMode.Controller)
    {
        // Registers cId with a null container on first use so the direct indexer reads below
        // cannot throw.
        if (!currentUIContainer.ContainsKey(cId))
        {
            currentUIContainer.Add(cId, null);
        }

        // Only ids above zero flash the highlight of their focused control.
        if (cId > 0 && currentUIContainer[cId] != null && currentUIContainer[cId].currentControl != null && currentUIContainer[cId].currentControl.shouldFlashHighlight)
        {
            currentUIContainer[cId].currentControl.FlashHighlight();
        }

        Navigation nav = Navigation.None;
        if (inputMode == InputMode.Controller)
        {
            nav = IC.inst.GetNavigation(cId);
        }
        else if (inputMode == InputMode.Mouse)
        {
            // Keyboard moves are read on key-up, so each release steps exactly one control.
            if (IC.inst.GetKeyUp(KBAction.MoveUp)) { nav = Navigation.Up; }
            else if (IC.inst.GetKeyUp(KBAction.MoveDown)) { nav = Navigation.Down; }
            else if (IC.inst.GetKeyUp(KBAction.MoveLeft)) { nav = Navigation.Left; }
            else if (IC.inst.GetKeyUp(KBAction.MoveRight)) { nav = Navigation.Right; }
        }
        
        // Navigation runs before button handling, so a button read in the same call acts on the
        // control just moved to.
        ProcessNavigation(cId, nav);

        if (currentUIContainer[cId] != null)
        {
            if (currentUIContainer[cId].currentControl != null)
            {
                bool leftBump = false;
                bool rightBum = false;

                // LB and RB map to Q and E on the keyboard; at most one of OnLB or OnRB is sent
                // per call, with LB taking precedence.
                if (inputMode == InputMode.Controller)
                {
                    leftBump = IC.inst.GetInputUp(cId, GamePadInput.LB);
                    rightBum = IC.inst.GetInputUp(cId, GamePadInput.RB);
                }
                else
                {
                    leftBump = Input.GetKeyUp(KeyCode.Q);
                    rightBum = Input.GetKeyUp(KeyCode.E);
                }

                if (leftBump)
                {
                    currentUIContainer[cId].currentControl.SendMessage("OnLB", SendMessageOptions.DontRequireReceiver);
                }
                else if (rightBum)
                {
                    currentUIContainer[cId].currentControl.SendMessage("OnRB", SendMessageOptions.DontRequireReceiver);
                }
            }

            bool clickControl = false;
            bool clickBack = false;

            if (inputMode == InputMode.Controller)
            {
                clickControl = IC.inst.GetInputUp(cId, GamePadInput.A);
            }
            else
            {
                clickControl = Input.GetKeyUp(KeyCode.Return);
            }

            if (inputMode == InputMode.Controller)
            {
                clickBack = IC.inst.GetInputUp(cId, GamePadInput.B);
            }
            else
            {
                // Keyboard Back is suppressed while a text input is active or allowTab is false.
                clickBack = (IC.inst.GetKeyUp(KBAction.Inventory) && UIInput.current == null && allowTab);
            }

            // At most one button branch runs per call, checked in the order confirm, back, X, Y,
            // left stick; X, Y and stick presses are read from the gamepad even in mouse mode.
            if (clickControl)
            {
                if (currentUIContainer[cId].currentControl != null)
                {
                    // The pressed control is captured first because SetUIContainer below can
                    // replace the focused container, and OnClick must still reach the control that
                    // was pressed, with lastUsedById recording which controller pressed it.
                    UIControllerKeys current = currentUIContainer[cId].currentControl;

                    if (currentUIContainer[cId].currentControl.focusContainer != null)
                    {
                        SetUIContainer(cId, currentUIContainer[cId].currentControl.focusContainer, true);
                    }

                    if (current != null)
                    {
                        current.lastUsedById = cId;
                        current.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
            else if (clickBack)
            {
                if (blockBack)
                {
                    if (currentUIContainer[cId] != null)
                    {
                        currentUIContainer[cId].SendMessage("OnB", SendMessageOptions.DontRequireReceiver);
                    }
                    if (currentUIContainer[cId] != null && currentUIContainer[cId].currentControl != null)
                    {
                        currentUIContainer[cId].currentControl.gameObject.SendMessage("OnB", SendMessageOptions.DontRequireReceiver);
                    }
                    SoundManager.inst.PlayMenuSFX(MenuSFX.Back);
                }
                else
                {

                    SoundManager.inst.PlayMenuSFX(MenuSFX.Back);
                    ProcessBack(cId);
                }

            }
            else if (IC.inst.GetInputUp(cId, GamePadInput.X))
            {
                if (currentUIContainer[cId].currentControl != null)
                {
                    currentUIContainer[cId].currentControl.SendMessage("OnX", SendMessageOptions.DontRequireReceiver);
                    SoundManager.inst.PlayMenuSFX(MenuSFX.Click);
                }
            }
            else if (IC.inst.GetInputUp(cId, GamePadInput.Y))
            {
                if (currentUIContainer[cId].currentControl != null)
                {
                    currentUIContainer[cId].currentControl.SendMessage("OnY", SendMessageOptions.DontRequireReceiver);
                    SoundManager.inst.PlayMenuSFX(MenuSFX.Click);
                }
            }
            else if (IC.inst.GetInputUp(cId, GamePadInput.LEFTSTICK))
            {
                if (currentUIContainer[cId].currentControl != null)
                {
                    currentUIContainer[cId].currentControl.SendMessage("OnLeftStickPush", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    /// <summary>
    /// Clears focus but keeps the stack, so while paused the input pass finds no container and
    /// ignores input until ResumeStack restores focus.
    /// </summary>
    public void PauseStack(int cId)
    {
        currentUIContainer[cId] = null;
    }

    public void ResumeStack(int cId)
    {
        // Indexes containerStack directly, so cId must already have a stack, which SetUIContainer
        // creates. The stack top is restored without calling SetFocus, whereas the root fallback
        // goes through SetUIContainer and is pushed.
        if (containerStack[cId] != null && containerStack[cId].Count > 0)
        {
            currentUIContainer[cId] = containerStack[cId].Peek();
        }
        else
        {
            SetUIContainer(cId, rootUIContainer);
        }
    }

    /// <summary>
    /// Sends OnB to the control and then to the container, pops the top, then keeps popping and
    /// unfocusing entries until the top has stackLevel equal to layer or only one entry remains,
    /// and focuses that top without pushing it again. Example: stack levels 0, 1, 2, 3 with layer 1
    /// pops 3 and then 2, leaving level 1 focused.
    /// </summary>
    public void ProcessBackToLayer(int cId, int layer)
    {
        if (currentUIContainer[cId] != null && currentUIContainer[cId].currentControl != null)
        {
            currentUIContainer[cId].currentControl.gameObject.SendMessage("OnB", SendMessageOptions.DontRequireReceiver);
        }
        if (currentUIContainer[cId] != null)
        {
            currentUIContainer[cId].SendMessage("OnB", SendMessageOptions.DontRequireReceiver);
        }
     
        if (currentUIContainer[cId] != null)
        {
            if (currentUIContainer[cId].useStack)
            {
                if (LevelManager.inst != null)
                {
                    if (containerStack[cId].Count > 1)
                    {
                        containerStack[cId].Pop();

                        while (containerStack[cId].Count > 1 && containerStack[cId].Peek().stackLevel != layer)
                        {
                            UIContainer c = containerStack[cId].Pop();
                            c.SetFocus(false, true);
                        }
                        SetUIContainer(cId, containerStack[cId].Peek(), false, true);
                    }
                }
            }
            else
            {
                // A container that does not use the stack simply loses focus, leaving the
                // controller with none.
                SetUIContainer(cId, null);
            }
        }
    }

    /// <summary>
    /// Steps back one level by popping the top and refocusing the new top, or with toTop unwinds to
    /// the bottom entry. Popping happens only when LevelManager.inst exists and the stack holds
    /// more than one entry; otherwise only the OnB messages are sent. The editor stats info is
    /// cleared on every call.
    /// </summary>
    public void ProcessBack(int cId, bool toTop = false)
    {
        if (currentUIContainer.ContainsKey(cId))
        {
            if (currentUIContainer[cId] != null && currentUIContainer[cId].currentControl != null)
            {
                currentUIContainer[cId].currentControl.gameObject.SendMessage("OnB", SendMessageOptions.DontRequireReceiver);
            }

            if (currentUIContainer[cId] != null)
            {
                currentUIContainer[cId].SendMessage("OnB", SendMessageOptions.DontRequireReceiver);
            }

            if (currentUIContainer[cId] != null)
            {
                if (currentUIContainer[cId].useStack)
                {
                    if (LevelManager.inst != null)
                    {
                        if (containerStack[cId].Count > 1)
                        {
                            containerStack[cId].Pop();

                            if (toTop)
                            {
                                while (containerStack[cId].Count > 1)
                                {
                                    UIContainer c = containerStack[cId].Pop();
                                    c.SetFocus(false, true);
                                }
                            }
                            // addStack is false because the target is already on the stack, and
                            // disableOld passes the disable flag when unfocusing the container
                            // being left.
                            SetUIContainer(cId, containerStack[cId].Peek(), false, true);
                        }
                    }
                }
                else
                {
                    SetUIContainer(cId, null);
                }
            }
        }

        if (UIEditorStats.inst != null)
        {
            UIEditorStats.inst.Clearinfo();
        }
    }

    /// <summary>
    /// Logs each id's focused container name, or NULL, followed by every stack.
    /// </summary>
    public void DebugContainer()
    {
        foreach (KeyValuePair<int, UIContainer> kv in currentUIContainer)
        {
            uTools.Log(string.Format("{0} - {1}", kv.Key, (kv.Value != null ? kv.Value.gameObject.name : "NULL")), Color.yellow);
        }

        DebugStack();
    }

    void DebugStack()
    {
        foreach (KeyValuePair<int,Stack<UIContainer>> kv in containerStack)
        {
            // ToArray lists the top first, so entry 0 is the top of the stack.
            UIContainer[] v = kv.Value.ToArray();
            for (int i = 0; i < v.Length; i++)
            {
                Debug.Log(string.Format("Stack {2}: {0} - {1}", i, (v[i] != null ? v[i].gameObject.name : "NULL"), kv.Key));
            }
        }
    }

    /// <summary>
    /// Returns null for an id that was never registered, the same as for an unfocused one.
    /// </summary>
    public UIContainer GetUIContainer(int cId)
    {
        UIContainer container = null;
        if (currentUIContainer.ContainsKey(cId))
        {
            container = currentUIContainer[cId];
        }

        return container;
    }

    /// <summary>
    /// Shortcut for the master controller; ignored while no master id exists.
    /// </summary>
    public void SetUIContainer(UIContainer container, bool addStack = true)
    {
        if (IC.inst.masterID < 0)
        {
            return;
        }

        SetUIContainer(IC.inst.masterID, container, addStack);
    }

    public void SetUIContainer(int cId, UIContainer container, bool addStack = true, bool disableOld = false, bool processLastContainer = true)
    {
        if (!currentUIContainer.ContainsKey(cId))
        {
            currentUIContainer.Add(cId, null);
        }

        if (!containerStack.ContainsKey(cId))
        {
            containerStack.Add(cId, new Stack<UIContainer>());
        }

        // If the stack top is at the same or a deeper stackLevel than the new container, the stack
        // is first unwound to one level below it. Example: top at level 2 and a new level-2
        // container calls ProcessBackToLayer with layer 1, so the new container replaces the old
        // level-2 entry rather than stacking on it.
        if (addStack && container != null)
        {
            if (containerStack[cId].Count > 0 && containerStack[cId].Peek() != null
                && containerStack[cId].Peek().stackLevel >= container.stackLevel)
            {
                ProcessBackToLayer(cId, container.stackLevel - 1);
            }
        }

        if (currentUIContainer[cId] != null && currentUIContainer[cId] != container)
        {
            // With processLastContainer false, the old container keeps its focus state.
            if (processLastContainer)
            {
                currentUIContainer[cId].SetFocus(false, disableOld);
            }
        }

        currentUIContainer[cId] = container;

        // Only containers that use the stack are pushed, and a container already anywhere in the
        // stack is not pushed twice.
        if (addStack && container != null && container.useStack)
        {
            if (!containerStack[cId].Contains(container))
            {
                containerStack[cId].Push(container);
            }
        }

        if (currentUIContainer[cId] != null)
        {
            currentUIContainer[cId].SetFocus(true, disableOld);
        }
    }





    /// <summary>
    /// No-op for Navigation.None. CheckNav picks the target; the control moves to it when one is
    /// found, otherwise it receives OnFailedMove with the attempted direction.
    /// </summary>
    void ProcessNavigation(int cId, Navigation nav)
    {
        if (nav == Navigation.None)
        {
            return;
        }

        if (!currentUIContainer.ContainsKey(cId))
        {
            currentUIContainer.Add(cId, null);
        }

        if (currentUIContainer[cId] != null && currentUIContainer[cId].currentControl != null)
        {
            UIControllerKeys newtarget = null;
            if (currentUIContainer[cId].currentControl.CheckNav(nav, out newtarget) && newtarget != null)
            {
                currentUIContainer[cId].currentControl.Move(newtarget);
            }
            else
            {
                currentUIContainer[cId].currentControl.SendMessage("OnFailedMove", nav, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Stack.CopyTo writes the top first, so pushing the array from its end restores the same
    /// order: bottom A and top C give the array C, B, A, which is pushed as A, B, C. Both ids end
    /// up holding the same container objects and the same focused container, and lastId must
    /// already have a stack.
    /// </summary>
    public void CopyContainerStack(int lastId, int newId)
    {
        Debug.Log(string.Format("Copying stack from {0} to {1}", lastId, newId));
        containerStack[newId] = new Stack<UIContainer>();
        UIContainer[] s = new UIContainer[containerStack[lastId].Count];
        containerStack[lastId].CopyTo(s, 0);
        for (int i = s.Length - 1; i >= 0; i--)
        {
            containerStack[newId].Push(s[i]);

        }

        currentUIContainer[newId] = currentUIContainer[lastId];
    }

    /// <summary>
    /// Keeps the id's dictionary entries but empties them; unknown ids are ignored.
    /// </summary>
    public void ClearStack(int id)
    {
        if (currentUIContainer.ContainsKey(id))
        {
            currentUIContainer[id] = null;
        }
        if (containerStack.ContainsKey(id))
        {
            containerStack[id].Clear();
        }

    }
}
