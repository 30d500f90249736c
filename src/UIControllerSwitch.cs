/*
 * Runs a "choose your controller" prompt. Enabling it clears the master controller ID, marks the
 * previous ID as free and starts polling. While no master exists, each Update asks IC to detect a
 * controller, or falls back to mouse mode with ID 0 when Space is released, and flashes the prompt
 * meanwhile. Once an ID is set, it closes settings, restores the gameplay UI and camera target
 * outside the menu, and deactivates itself.
 */
using UnityEngine;

public class UIControllerSwitch : MonoBehaviour {

    public bool isActive = false;
    public UILabel messageLabel;
    public Color flashLow;
    public Color flashHigh;
    int lastId = -1;

    void OnEnable()
    {
        // The old ID is kept so it can be released in availableIDs and later handed to
        // ProcessBack.
        lastId = IC.inst.masterID;
        IC.inst.masterID = -1;
        GM.theCharacter.controllerID = -1;
        isActive = true;
        IC.inst.availableIDs[lastId] = true;
    }

    void OnDisable()
    {
        isActive = false;
        if (GM.inst.masterUICamera != null)
        {
            // UI mouse input is on exactly when the input mode isn't Controller.
            GM.inst.masterUICamera.useMouse = GM.theCharacter.inputMode != InputMode.Controller;
        }

    }

    void Update()
    {
        if (!isActive)
            return;
        if (IC.inst.masterID < 0)
        {
            IC.inst.GetMasterControllerNumber();
            if (IC.inst.masterID > -1)
            {
                GM.theCharacter.inputMode = InputMode.Controller;
                GM.theCharacter.controllerID = IC.inst.masterID;
                Cursor.visible = false;
            }
            // This check runs after controller detection. A Space release in the same frame
            // therefore leaves mouse mode in place.
            if (Input.GetKeyUp(KeyCode.Space))
            {
                IC.inst.masterID = 0;
                GM.theCharacter.inputMode = InputMode.Mouse;
                GM.theCharacter.controllerID = 0;
                Cursor.SetCursor(UserManager.master.s.customMouseCursor ? GM.inst._cursor : null, Vector2.zero, CursorMode.Auto);
                Cursor.visible = true;
                Cursor.SetCursor(UserManager.master.s.customMouseCursor ? GM.inst._cursor : null, Vector2.zero, CursorMode.Auto);

            }
            // The early return keeps the prompt up and flashing until an ID exists.
            FlashMessage();
            return;
        }
        UISettingsDisplay.inst.Toggle(false, true);
        if (GM.inst.state != GameState.Menu)
        {
            GamepadManager.inst.ProcessBack(lastId, true);
            GamepadManager.inst.SetUIContainer(GamepadManager.inst.rootUIContainer, true);


            
			if(GM.theCharacter.inputMode == InputMode.Mouse) {
				// Mouse mode aims camera 0 at its own transform; controller mode clears the
				// target.
				CameraManager.inst.targetTransform[0] = CameraManager.inst._transform[0];
			} else {
				CameraManager.inst.targetTransform[0] = null;
            }
            
            UICreatorDashboard.inst.Toggle(true);
        }
        // Deactivating the object runs OnDisable, which syncs the UI camera's mouse use.
        NGUITools.SetActive(gameObject, false);
    }

    public void FlashMessage()
    {
        // PingPong sweeps 0→1→0 once per second; at 0.25 s the colour is halfway between flashHigh
        // and flashLow.
        float flash = Mathf.PingPong(Time.time * 2, 1);
        messageLabel.color = Color.Lerp(flashHigh, flashLow, flash);
    }
}
