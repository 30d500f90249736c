/*
 * Drives a slide-in settings panel whose buttons and sliders edit the shared settings object at
 * UserManager.master.s, then relabel everything through UpdateText after each change. Toggle opens
 * the panel by resetting to the Base submenu, handing its container to GamepadManager and tweening
 * the root in. Closing saves settings, releases the container and tweens the root out, and
 * CloseMenu deactivates the root when that tween finishes. Submenus are chosen by SwitchMenu,
 * which indexes the roots and keys arrays with SubMenu values. When ackSettings is set, opening no
 * longer requires a character with a controller, and the key binding button is left alone.
 */
using UnityEngine;

public class UISettingsDisplay : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; with several instances, the last one to wake is the one stored here.
    /// </summary>
    public static UISettingsDisplay inst = null;

    public Vector3 panelOpen = new Vector3(160, 194, 0);
    public Vector3 panelClose = new Vector3(160, -300, 0);
    public Vector3 buttonOpen, buttonClose;
    /// <summary>
    /// In this mode Toggle runs without a character controller, closing first sends a back press to
    /// GamepadManager, ToggleACK_True disables UI through UIManager, and the desktop quit button is
    /// hidden.
    /// </summary>
    public bool ackSettings;

    /// <summary>
    /// Current index into roots and keys, starting at Base, so a first switch to Base deactivates
    /// nothing.
    /// </summary>
    private SubMenu currentMenu = SubMenu.Base;

    // Root canvas
    public GameObject root;

    // UIContainer
    public UIContainer container;

    // Base setting button (settings.png(
    public GameObject openButton;
    public GameObject openButtonIcon;

    // Switch between mouse and controller icons and text display
    public GameObject[] mkbRoots;

    // Controller/Input type settings
    public UILabel controllerLabel;

    // Volume settings
    public UISlider musicVolume, sfxVolume;
    public UILabel musicLabel, sfxLabel;

    // Game settings
    public UILabel qwertyLabel, bloodLabel, enemyHUDlabel, cameraSnapLabel, capFramerateLabel, confirmDonationLabel, vibrateLabel, camRotationLockLabel,
        camShakeLabel, potionAutoPickupLabel;

    // ACK
    public UIControllerKeys invertPitchKey;
    public UILabel invertPitchLabel;
    public UILabel autopitchLabel;

    // Camera settings
    public UISlider moveSensitivity;
    public UILabel moveLabel;

    public UISlider rotateSensitivity;
    public UILabel rotateLabel;

    public UISlider zoomSensitivity;
    public UILabel zoomLabel;

    // Graphical settings
    public UISlider gammaRange;
    public UILabel gammaLabel;

    public UISlider uiScaleRange;
    public UILabel uiScaleLabel;

    public UILabel versionLabel;

    // Options Button (Element of root canvas)
    public UIControllerKeys switchInputKey;
    public UIControllerKeys keyBindingButton;
    public UIControllerKeys resetDataButton;
    public UIControllerKeys rumbleButton;

    /// <summary>
    /// Tracks whether the panel is open or opening; closing while this is true triggers a settings
    /// save.
    /// </summary>
    [HideInInspector]
    public bool open = false;
    public bool isButtonVisible = false;

    // Bind keys
    public UIControllerKeys[] keys;
    public GameObject[] roots;

    /// <summary>
    /// Index into the per-player camera speed arrays; CheckValid requires at least two entries so
    /// indices 0 and 1 stay in range.
    /// </summary>
    private int playerId;

    virtual protected void Awake()
    {
        inst = this;

        // Starts off-screen so the first Toggle(true) tweens in from the closed position.
        root.transform.localPosition = panelClose;
    }

    void Start()
    {
        // Stops before touching the camera arrays, so with missing settings the sliders keep their
        // inspector values.
        if (!CheckValid())
            return;

		sfxVolume.value = UserManager.master.s.volumeSound;
		musicVolume.value = UserManager.master.s.volumeMusic;
		// Sliders hold the inverse of the mapping applied in the change
		// handlers; only index 0 is read here.
		moveSensitivity.value = UserManager.master.s.cameraMoveSpeed[0] - 0.5f;
		rotateSensitivity.value = UserManager.master.s.cameraRotSpeed[0] - 0.5f;
		// Example: zoom speed 2.0 gives (2.0 - 0.5) / 3 = 0.5, and OnChangedZoomSlider maps 0.5
		// back to 0.5 + 0.5 * 3 = 2.0.
		zoomSensitivity.value = (UserManager.master.s.cameraZoomSpeed[0] - 0.5f) / 3f;

		if (gammaRange != null)
			gammaRange.value = UserManager.master.s.gamma;
		if(uiScaleRange != null)
		{
			// Eleven steps put the slider on increments of 0.1, so its label reads from 0.75 to
			// 1.25 in steps of 0.05.
			uiScaleRange.numberOfSteps = 11;
			uiScaleRange.value = UserManager.master.s.uiScale;
		}

		if(versionLabel != null)
		{
			// Bracketed hex codes are NGUI colour tags; the build number is printed with one
			// decimal place.
			versionLabel.text = string.Format("[aaaaaa]v{0} [999999]build [aaaaaa]{1:0.0}", GM.releaseVersion, GM.version);
        }
    }
    /** Toggles the current state */
    public void Toggle()
    {
        Toggle(!open);
    }

    /// <summary>
    /// Logs and returns false when settings are absent or any camera speed array is null or shorter
    /// than two entries; Start and UpdateText stop on false.
    /// </summary>
    private bool CheckValid()
    {
        if (UserManager.master.s == null) { Debug.LogError("No settings entity found!"); return false; }
        if (UserManager.master.s.cameraMoveSpeed == null || UserManager.master.s.cameraRotSpeed == null || UserManager.master.s.cameraZoomSpeed == null)
        { Debug.LogError(string.Format("Camera array is null!")); return false; }
        if (UserManager.master.s.cameraMoveSpeed.Length < 2 || UserManager.master.s.cameraRotSpeed.Length < 2 || UserManager.master.s.cameraZoomSpeed.Length < 2)
        { Debug.LogError(string.Format("Bad camera control array length! Lengths: {0}/{1}/{2}", UserManager.master.s.cameraMoveSpeed.Length, UserManager.master.s.cameraRotSpeed.Length, UserManager.master.s.cameraZoomSpeed.Length)); return false; }
        return true;
    }

    virtual protected void UpdateText(){
        if (!CheckValid()) return;

        controllerLabel.text = GM.theCharacter.inputMode.ToString();
        // Integer division keeps whole percent steps: 0.456 becomes 456, then 45, shown as 45%;
        // levels below 0.01 show OFF.
        musicLabel.text = UserManager.master.s.volumeMusic >= 0.01f ? string.Format("{0}%", (Mathf.RoundToInt(UserManager.master.s.volumeMusic * 1000f)) / 10) : "OFF";
        sfxLabel.text = UserManager.master.s.volumeSound >= 0.01f ? string.Format("{0}%", (Mathf.RoundToInt(UserManager.master.s.volumeSound * 1000f)) / 10) : "OFF";

        // Speeds print as truncated whole percentages: 1.237 shows as 123%.
        moveLabel.text = string.Format("{0}%", (int)(UserManager.master.s.cameraMoveSpeed[playerId] * 100f));
        rotateLabel.text = string.Format("{0}%", (int)(UserManager.master.s.cameraRotSpeed[playerId] * 100f));
        zoomLabel.text = string.Format("{0}%", (int)(UserManager.master.s.cameraZoomSpeed[playerId] * 100f));

        if (potionAutoPickupLabel != null)
            potionAutoPickupLabel.text = string.Format("[999999]POTION AUTO-PICKUP [ffffff]{0}", UserManager.master.s.autoPickupPotions ? "ON" : "OFF");

        if (enemyHUDlabel != null)
            enemyHUDlabel.text = string.Format("[999999]ENEMY HUD [ffffff]{0}", UserManager.master.s.showEnemyHUD ? "VISIBLE" : "OFF");
        if (cameraSnapLabel != null)
            cameraSnapLabel.text = string.Format("[999999]CAMERA SNAPS TO [ffffff]{0}", UserManager.master.s.snap45 ? "45" : "90");

        if (vibrateLabel != null)
            vibrateLabel.text = string.Format("[999999] USE RUMBLE [ffffff]{0}", UserManager.master.s.useVibration ? "YES" : "NO");
        if (rumbleButton != null)
        {
            rumbleButton.SetDisabled(false);
        }

        if (gammaLabel != null)
            gammaLabel.text = string.Format("{0:0.00}", 1f + ((UserManager.master.s.gamma - 0.6f) * 0.5f));

        if (bloodLabel != null)
            bloodLabel.text = string.Format("[999999]BLOOD [ffffff]{0}", UserManager.master.s.showblood ? "ON" : "OFF");

        if (!ackSettings)
        {
            // Key binding can only be used in mouse mode.
            keyBindingButton.SetDisabled(!(GM.theCharacter.inputMode == InputMode.Mouse));
        }

        if (camShakeLabel != null)
            camShakeLabel.text = string.Format("[999999]SHAKE EFFECTS [FFFFFF]{0}", UserManager.master.s.camShake ? "ON" : "OFF");

        if (camRotationLockLabel != null)
            camRotationLockLabel.text = string.Format("[999999]ROTATION LOCK [FFFFFF]{0}", UserManager.master.s.camRotationLock ? "ON" : "OFF");
        // Rotation lock decides the final snap text: while locked it reads OFF whatever snap45
        // holds.
        if (cameraSnapLabel != null)
        {
            if (UserManager.master.s.camRotationLock)
                cameraSnapLabel.text = "[999999]CAMERA SNAP [ffffff]OFF";
            else
                cameraSnapLabel.text = string.Format("[999999]CAMERA SNAPS TO [ffffff]{0}", UserManager.master.s.snap45 ? "45" : "90");
        }

        if (confirmDonationLabel != null)
            confirmDonationLabel.text = string.Format("[999999]CONFIRM DONATION  [FFFFFF]{0}", UserManager.master.s.showDontateConfirm ? "ON" : "OFF");

        if (invertPitchLabel != null)
            invertPitchLabel.text = string.Format("[999999]INVERT CAMERA PITCH [ffffff]{0}", UserManager.master.s.invertPitch ? "ON" : "OFF");

        if (autopitchLabel != null)
            autopitchLabel.text = string.Format("[999999]AUTO CAMERA PITCH [ffffff]{0}", UserManager.master.s.autoCameraPitch ? "ON" : "OFF");

        if (invertPitchKey != null)
            invertPitchKey.SetDisabled(UserManager.master.s.autoCameraPitch);

        if (uiScaleLabel != null)
            uiScaleLabel.text = string.Format("{0:0.00}", 1f + ((UserManager.master.s.uiScale - 0.5f) * 0.5f));
    }


    public void ToggleACK_True()
    {
        if (ackSettings)
        {
            // Both ACK entry points pass false for setMenuState, so the controller's inMenu flag
            // is not changed by them.
            UIManager.inst.DisableUIOnInputChange();
        }
        Toggle(true, false);
    }
    public void ToggleACK_False()
    {
        Toggle(false, false);
    }
    /** Opens or closes the panel */
    public virtual void Toggle(bool state, bool setMenuState = true)
    {
		// Outside ACK mode the call does nothing without a character and controller, so open keeps
		// its old value.
		if(!ackSettings && (GM.theCharacter == null || GM.theCharacter.controller == null)) return;
        // Saves only on an open-to-closed change, so closing an already closed panel doesn't save
        // again.
        if (open && !state)
            UserManager.master.SaveSettings();

        open = state;
        // The menu flag follows the panel unless the caller opts out, as OnLostContainerFocus does
        // while quittingGame is set.
        if (setMenuState && GM.theCharacter != null && GM.theCharacter.controller != null && GM.theCharacter.controller.inMenu != state)
            GM.theCharacter.controller.inMenu = state;

        if (state)
        {
            if(switchInputKey != null)
                switchInputKey.SetDisabled(GM.theCharacters.Count > 1);

            ShowButton(false);
            UpdateText();
            
            // Every open starts at the Base submenu, which also clears blockBack.
            SwitchMenu(SubMenu.Base);
            for (int i = 0; i < mkbRoots.Length; i++)
                if (mkbRoots[i] != null)
                    mkbRoots[i].SetActive(GM.theCharacter.inputMode != InputMode.Controller); // Switch between icons for inputs
            // Set Canvas
            GamepadManager.inst.SetUIContainer(container, false);

            if (setMenuState && GM.theCharacter != null && GM.theCharacter.controller != null && GM.theCharacter.controller.inMenu != state)
                GM.theCharacter.controller.inMenu = state; // Set state of Playcontroller

            root.SetActive(true); // Turn root canvas on

            // Toggle root cavnas
            Go.killAllTweensWithTarget(root.transform);
            Go.to(root.transform, 0.5f, new GoTweenConfig()
                .localPosition(panelOpen, false)
                .setEaseType(GoEaseType.BackOut));

            if (resetDataButton != null)
                resetDataButton.SetDisabled(PhotonNetwork.room != null);
        }
        else
        {
			// In ACK mode a back press is routed first; then the container is released for this
			// character's controller and the first controller display is hidden.
			if(ackSettings)
				GamepadManager.inst.ProcessBack(GM.theCharacter.controllerID, false);
			GamepadManager.inst.SetUIContainer(GM.theCharacter.controllerID, null, false, false, false);
			UIControllerDisplay.inst(0).HideDisplay();

			// The root stays active while sliding out and is only deactivated by CloseMenu once
			// the tween completes.
			Go.to(root.transform, 0.5f, new GoTweenConfig().localPosition(panelClose, false).setEaseType(GoEaseType.BackIn).onComplete(new System.Action<AbstractGoTween>(CloseMenu)));
        }
    }

    public void ShowButton(bool state)
    {
        // Without an open button nothing is animated and isButtonVisible keeps its old value.
        if (openButton == null) return;

        Go.killAllTweensWithTarget(openButton.transform);
        if (state)
        {
            Go.to(openButton.transform, 0.5f, new GoTweenConfig().localPosition(buttonOpen, false).setEaseType(GoEaseType.BackOut));

            // The icon only appears for controller input.
            if (GM.theCharacter != null && openButtonIcon)
                NGUITools.SetActive(openButtonIcon, GM.theCharacter.inputMode == InputMode.Controller);
        }
        else
            Go.to(openButton.transform, 0.5f, new GoTweenConfig().localPosition(buttonClose, false).setEaseType(GoEaseType.BackIn));

        isButtonVisible = state;
    }

     public void CloseMenu(AbstractGoTween tween)
    {
        root.SetActive(false);
    }

    protected bool quittingGame = false;

    /// <summary>
    /// Closes the panel, leaving inMenu untouched if a quit or reset alert set quittingGame, clears
    /// that flag for next time, and slides the open button back in.
    /// </summary>
    public void OnLostContainerFocus()
    {
        Toggle(false, !quittingGame);

        if (quittingGame)
            quittingGame = false;

        ShowButton(true);
    }

    private void SwitchMenu(SubMenu newMenu)
    {
        // Enabling the new root before disabling the old, and skipping the disable when they
        // match, keeps the root visible when the same submenu is chosen again. Example: Base to
        // Camera enables roots[3], disables roots[0] and focuses keys[3].
        roots[(int)newMenu].SetActive(true);
        if(newMenu != currentMenu)
            roots[(int)currentMenu].SetActive(false);
        container.SetCurrentControl(keys[(int)newMenu]);
        currentMenu = newMenu;

        // True in every submenu except Base; OnB brings the panel back to Base.
        GamepadManager.inst.blockBack = currentMenu != SubMenu.Base;
    }

    public void OnB()
    {
        SwitchMenu(SubMenu.Base);
    }

    /// <summary>
    /// Values index roots and keys, so reordering them requires reordering both arrays.
    /// </summary>
    public enum SubMenu
    {
        Base = 0,
        Game = 1,
        Graphics = 2,
        Camera = 3,
        Audio = 4,
        ACK = 5,
    }

    public void Button_BackToOptions()
    {
        SwitchMenu(SubMenu.Base);
    }

    public void Button_GameSettings()
    {
        SwitchMenu(SubMenu.Game);
    }

    public void Button_CameraSettings()
    {
        SwitchMenu(SubMenu.Camera);
    }

    public void Button_GraphicsSettings()
    {
        SwitchMenu(SubMenu.Graphics);
    }

    public void Button_AckSettings()
    {
        SwitchMenu(SubMenu.ACK);
    }

    public void Button_AudioSettings()
    {
        SwitchMenu(SubMenu.Audio);
    }

    // Quit
    public void OnQuitCallback(bool state)
    {
        // On confirm, all characters are saved before Application.Quit; otherwise the panel is
        // reopened.
        if (state)
        {
            Debug.Log("Quit Game");
            UserManager.inst.SaveAllCharacters();
            Application.Quit(); // Exit the game
        }
        else
            Toggle(true);
    }

    // Switch between controller input and mouse input
    public void OnCycleInput()
    {
        // Mouse becomes Controller; any other mode becomes Mouse.
        GM.theCharacter.inputMode = GM.theCharacter.inputMode == InputMode.Mouse ? InputMode.Controller : InputMode.Mouse;
        UpdateText();
    }

    // Toggle auto potion pickup
    public void OnPotionAutoPickup()
    {
        UserManager.master.s.autoPickupPotions = !UserManager.master.s.autoPickupPotions;
        UpdateText();
    }

    // Toggle menu confirmations
    public void OnConfirmDonation()
    {
        UserManager.master.s.showDontateConfirm = !UserManager.master.s.showDontateConfirm;
        UpdateText();
    }

    public void OnToggleUseVibration()
    {
        UserManager.master.s.useVibration = !UserManager.master.s.useVibration;
        UpdateText();
    }

    // Toggle Auto Pitch - ACK
    public void OnToggleAutoPitch()
    {
        UserManager.master.s.autoCameraPitch = !UserManager.master.s.autoCameraPitch;
        UpdateText();
    }

    // Toggle Invert Pitch - ACK
    public void OnToggleInvertPitch()
    {
        UserManager.master.s.invertPitch = !UserManager.master.s.invertPitch;
        UpdateText();
    }

    // Change Sound Effects / Envmt Volume
    public void OnChangedSFXVolume()
    {
        UserManager.master.s.volumeSound = sfxVolume.value;
        UpdateText();
		// The stored level is applied through AudioSourceController.UpdateSources after the label
		// refresh.
		AudioSourceController.UpdateSources();
    }

    // Change Music Volume
    public void OnChangedMusicVolume()
    {
        UserManager.master.s.volumeMusic = musicVolume.value;
        UpdateText();
        AudioSourceController.UpdateSources();
    }

    public void OnChangedGamma()
    {
        UserManager.master.s.gamma = gammaRange.value;
        // The value is stored before SetGamma runs, which takes no argument and so must find it in
        // settings.
        CameraManager.inst.SetGamma();
        UpdateText();
    }


    public void OnChangedUIScale()
    {
        UserManager.master.s.uiScale = uiScaleRange.value;
        // Every UIRootBetter recomputes its height before GM resets title safe areas.
        for (int i = 0; i < UIRootBetter.instances.Count; i++)
            UIRootBetter.instances[i].SetManualHeight();
        GM.inst.ResetTitleSafeAreas();
        UpdateText();
    }

    #region Camera

    public void OnChangedMoveSlider()
    {
        // Inverse of Start: slider 0.7 gives speed 1.2, which the label shows as 120%.
        UserManager.master.s.cameraMoveSpeed[playerId] = 0.5f + moveSensitivity.value;
        UpdateText();
    }

    public void OnChangedRotateSlider()
    {
        UserManager.master.s.cameraRotSpeed[playerId] = 0.5f + rotateSensitivity.value;
        UpdateText();
    }

    public void OnChangedZoomSlider()
    {
        // Zoom uses a threefold range: slider 0.5 gives 0.5 + 1.5 = 2.0.
        UserManager.master.s.cameraZoomSpeed[playerId] = 0.5f + zoomSensitivity.value * 3f;
        UpdateText();
    }
    #endregion

    public void OnToggleQWERTY()
    {
        // Hands over to the key binding screen and deactivates this panel's object.
        UIKeybindingManager.inst.Toggle(true);
        gameObject.SetActive(false);
        UpdateText();
    }

    public void OnToggleBlood()
    {
        UserManager.master.s.showblood = !UserManager.master.s.showblood;
        UpdateText();
    }

    public void OnToggleEnemyHUD()
    {
        UserManager.master.s.showEnemyHUD = !UserManager.master.s.showEnemyHUD;
        UpdateText();
    }

    public void OnToggleCameraSnap()
    {
        UserManager.master.s.snap45 = !UserManager.master.s.snap45;
        UpdateText();
    }

    public void OnToggleCameraRotLock()
    {
        UserManager.master.s.camRotationLock = !UserManager.master.s.camRotationLock;
        UpdateText();
    }

    public void OnToggleCameraShake()
    {
        UserManager.master.s.camShake = !UserManager.master.s.camShake;
        UpdateText();
    }

    public void OnToggleFramerateCap()
    {
        UserManager.master.s.capFramerate = !UserManager.master.s.capFramerate;
        UpdateText();
        // 100 caps the frame rate; -1 restores the platform default.
        Application.targetFrameRate = UserManager.master.s.capFramerate ? 100 : -1;
    }
}
