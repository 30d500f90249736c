/*
 * Singleton end screen. Awake hides both roots. Toggle hands gamepad focus to its container, shows
 * or hides _finalRoot and selects the continue key. Continue loads the _Menu level.
 */
using UnityEngine;

public class UIDragonComplete : MonoBehaviour {
    public static UIDragonComplete inst = null;

    public GameObject _root;
    public GameObject _finalRoot;
    public UIContainer _container;

    public UIControllerKeys _continueKey;
    public UIControllerKeys _cancelKey;

    void Awake()
    {
        inst = this;
        _finalRoot.SetActive(false);
        _root.SetActive(false);
    }

    public void Toggle(bool state)
    {
        // Focus and the selected key are set even when state is false; only _finalRoot follows
        // state.
        GamepadManager.inst.SetUIContainer(GM.theCharacter.controllerID, _container, true, false, true);
        _finalRoot.SetActive(state);
        _container.SetCurrentControl(_continueKey);
    }

    public void OnClickedContinue()
    {
        GM.inst.LoadLevel("_Menu", 0);
    }
}
