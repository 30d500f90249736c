/*
 * Extends the settings panel with PC options: resolution, fullscreen, quality, anti-aliasing,
 * vsync, and mouse and cursor behaviour. Resolution and fullscreen are staged in targetResIndex
 * and setfullScreen and only reach the screen through OnApplyGraphicsSettings, while the other
 * options write straight to the shared settings. Toggle seeds the staged resolution from GM's
 * current one before the base class opens the panel, and UpdateText adds these labels after the
 * base ones. Resetting data and quitting go through alert boxes and set quittingGame so the panel
 * closes without changing the controller's menu flag.
 */
using UnityEngine;

public class UISettingsDisplay_Desktop : UISettingsDisplay
{
    // Mouse settings (PC only)
    public UILabel showKBBindingLabel;
    public UILabel mouseInputType;
    public UILabel mouseLockOn;
    public UILabel customCursorLabel;
    public UILabel lockCursorLabel;
    public GameObject[] mouseInputGuides;

    // PC Graphical Settings
    public UILabel resLabel;
    public UILabel fullscreenLabel;
    public UILabel qualityLabel;
    public UILabel qualityDescription;
    public UILabel useAALabel;
    public UILabel useVsyncLabel;
    public UILabel invertScrollLabel;
    /// <summary>
    /// Staged resolution index, used with supportedResolutionsStrings for the label and
    /// supportedResolutions for applying, so both lists must match in length and order.
    /// </summary>
    int targetResIndex;
    /// <summary>
    /// Pending fullscreen choice, seeded from Screen.fullScreen in Awake.
    /// </summary>
    private bool setfullScreen;
    public UIContainer resetUIContainer;
    public GameObject quitButton;

    protected override void Awake()
    {
        base.Awake();
        setfullScreen = Screen.fullScreen;
    }

    public override void Toggle(bool state, bool setMenuState = true)
    {
        if(state)
            targetResIndex = GM.inst.supportedResolutionsStrings.IndexOf(GM.inst.resolution);
        base.Toggle(state, setMenuState);
    }

    protected override void UpdateText()
    {
        base.UpdateText();

        // With no resolutions an error is logged and the resolution label is left unchanged.
        if (GM.inst.supportedResolutionsStrings.Count == 0) Debug.LogError("No resolutions to populate! This shouldn't happen!");
        else
        {
            targetResIndex = Mathf.Clamp(targetResIndex, 0, GM.inst.supportedResolutionsStrings.Count);
            resLabel.text = GM.inst.supportedResolutionsStrings[targetResIndex];
        }

        fullscreenLabel.text = string.Format("[999999]FULLSCREEN [ffffff]{0}", (setfullScreen ? "ON" : "OFF"));

        // Shows the enum name upper-cased, e.g. Medium becomes MEDIUM.
        qualityLabel.text = UserManager.master.s.quality.ToString().ToUpper();
        if (qualityDescription != null)
        {
            if (UserManager.master.s.quality == GameQuality.Low)
                qualityDescription.text = "[999999]SHADOWS [ffffff]OFF\n[999999]TEXTURES [ffffff]HALF RESOLUTION\n[999999]PIXEL LIGHT COUNT [ffffff]LOW";
            else if (UserManager.master.s.quality == GameQuality.Medium)
                qualityDescription.text = "[999999]SHADOWS [ffffff]MEDIUM RESOLUTION\n[999999]TEXTURES [ffffff]FULL RESOLUTION\n[999999]PIXEL LIGHT COUNT [ffffff]MEDIUM";
            else if (UserManager.master.s.quality == GameQuality.High)
                qualityDescription.text = "[999999]SHADOWS [ffffff]HIGH RESOLUTION\n[999999]TEXTURES [ffffff]FULL RESOLUTION\n[999999]PIXEL LIGHT COUNT [ffffff]HIGH";
        }

        if (showKBBindingLabel != null)
            showKBBindingLabel.text = string.Format("[999999]KB BINDING ICONS [FFFFFF]{0}", UserManager.master.s.showKBbindingIcons ? "SHOW" : "HIDE");

        if (mouseInputType != null)
        {
            if (UserManager.master.s.mouseInputType == MouseInputType.Default)
                mouseInputType.text = "[999999]MOUSE CONTROLS [ffffff]DEFAULT";
            else if (UserManager.master.s.mouseInputType == MouseInputType.Batman)
                mouseInputType.text = "[999999]MOUSE CONTROLS [ffffff]CAMERA";

            // Needs at least two guides: index 0 shows for Default controls, index 1 for Batman.
            mouseInputGuides[0].SetActive(UserManager.master.s.mouseInputType == MouseInputType.Default);
            mouseInputGuides[1].SetActive(UserManager.master.s.mouseInputType == MouseInputType.Batman);
        }

        if (mouseLockOn != null)
            mouseLockOn.text = string.Format("[999999]ATTACK ROTATION LOCK [ffffff]{0}", UserManager.master.s.mouseLockOn ? "ON" : "OFF");

        if (customCursorLabel != null)
            customCursorLabel.text = string.Format("[999999]CURSOR TYPE [FFFFFF]{0}", UserManager.master.s.customMouseCursor ? "CUSTOM" : "SYSTEM");

        if (lockCursorLabel != null)
            lockCursorLabel.text = string.Format("[999999]LOCK CURSOR [FFFFFF]{0}", UserManager.master.s.lockCursor ? "ON" : "OFF");

        if (useAALabel != null)
            useAALabel.text = string.Format("[999999]ANTI-ALIASING [ffffff]{0}", UserManager.master.s.useAA ? "ON" : "OFF");
        if (useVsyncLabel != null)
        {
            if (UserManager.master.s.vsyncCount == 0) useVsyncLabel.text = "[999999]VSYNC [ffffff]OFF";
            else if (UserManager.master.s.vsyncCount == 1) useVsyncLabel.text = "[999999]VSYNC [ffffff]EVERY VBLANK";
            else if (UserManager.master.s.vsyncCount == 2) useVsyncLabel.text = "[999999]VSYNC [ffffff]EVERY 2ND VBLANK";
        }
        if (invertScrollLabel != null)
            invertScrollLabel.text = string.Format("[999999]INVERT SCROLL [ffffff]{0}", UserManager.master.s.invertScroll ? "YES" : "NO");

        // Quit is hidden in ACK mode.
        if (quitButton != null) quitButton.SetActive(!ackSettings);
    }

    public void OnToggleShowKBBindingIcons()
    {
        UserManager.master.s.showKBbindingIcons = !UserManager.master.s.showKBbindingIcons;
        // Every registered UIShowHideBindings refreshes so icons follow the new setting.
        foreach (UIShowHideBindings item in UIShowHideBindings.staticList)
            item.ShowHide();
        UpdateText();
    }

    public void OnToggleMouseInputChange()
    {
        if (UserManager.master.s.mouseInputType == MouseInputType.Default)
            UserManager.master.s.mouseInputType = MouseInputType.Batman;
        else
            UserManager.master.s.mouseInputType = MouseInputType.Default;
        UpdateText();
    }

    public void OnToggleMouseAutoLock()
    {
        UserManager.master.s.mouseLockOn = !UserManager.master.s.mouseLockOn;
        UpdateText();
    }

    public void OnToggleCursorType()
    {
        UserManager.master.s.customMouseCursor = !UserManager.master.s.customMouseCursor;
        // A null texture brings back the system cursor; the hotspot sits at the texture's top-left
        // corner.
        Cursor.SetCursor(UserManager.master.s.customMouseCursor ? GM.inst._cursor : null, Vector2.zero, CursorMode.Auto);
        UpdateText();
    }

    public void OnToggleLockCursor()
    {
        UserManager.master.s.lockCursor = !UserManager.master.s.lockCursor;
        UpdateText();
    }

    public void OnCycleResLeft()
    {
        targetResIndex--;
        // Wraps around: stepping left from 0 lands on the last resolution.
        if (targetResIndex < 0) targetResIndex = GM.inst.supportedResolutions.Count - 1;
        UpdateText();
    }
    public void OnCycleResRight()
    {
        targetResIndex++;
        if (targetResIndex >= GM.inst.supportedResolutions.Count) targetResIndex = 0;
        UpdateText();
    }

    public void OnApplyGraphicsSettings()
    {
        // The second argument is true only when the staged fullscreen differs from the current
        // one, e.g. windowed with setfullScreen true.
        GM.inst.SwitchResolution(new Vector2(GM.inst.supportedResolutions[targetResIndex].width, GM.inst.supportedResolutions[targetResIndex].height), setfullScreen != Screen.fullScreen);
    }

    public void OnApplyFullscreen()
    {
        // Only stages the change; the screen changes when OnApplyGraphicsSettings runs.
        setfullScreen = !setfullScreen;
        UpdateText();
    }

    public void OnCycleQualityLeft()
    {
        int value = (int)UserManager.master.s.quality;
        value--;
        // Quality cycles through 0, 1 and 2 with wraparound, casting the same index to GameQuality
        // and passing it to Unity and CameraManager.
        if (value < 0) value = 2;
        UserManager.master.s.quality = (GameQuality)value;
        QualitySettings.SetQualityLevel(value);
        CameraManager.inst.SetQuality(value);
        // Unity quality levels carry their own vSync count, so the stored vsync is reapplied after
        // SetQualityLevel.
        QualitySettings.vSyncCount = UserManager.master.s.vsyncCount;
        UpdateText();
    }

    public void OnCycleQualityRight()
    {
        int value = (int)UserManager.master.s.quality;
        value++;
        if (value > 2) value = 0;
        UserManager.master.s.quality = (GameQuality)value;
        QualitySettings.SetQualityLevel(value);
        CameraManager.inst.SetQuality(value);
        QualitySettings.vSyncCount = UserManager.master.s.vsyncCount;
        UpdateText();
    }

    public void OnToggleAA()
    {
        UserManager.master.s.useAA = !UserManager.master.s.useAA;
        UpdateText();

        CameraManager.inst.SwitchAA();
    }

    public void OnToggleVsync()
    {
        // Cycles 0, 1, 2 and back to 0, matching the three vsync label cases.
        UserManager.master.s.vsyncCount = UserManager.master.s.vsyncCount + 1;
        if (UserManager.master.s.vsyncCount > 2) UserManager.master.s.vsyncCount = 0;
        UpdateText();
        QualitySettings.vSyncCount = UserManager.master.s.vsyncCount;
    }

    public void OnToggleInvertScroll()
    {
        UserManager.master.s.invertScroll = !UserManager.master.s.invertScroll;
        UpdateText();
    }

    public void OnClickedResetGameDataButton()
    {
        // Makes OnLostContainerFocus close the panel without changing inMenu while the alert is
        // up.
        quittingGame = true;
        UIAlertBox.inst.Populate("PLEASE BE CAREFUL USING THIS!\nRESET DATA CANNOT BE RECOVERED!", null, "I UNDERSTAND", OnConfirmedOpenResetGameData, "STOP AND READ!", false, 0);
    }

    public void OnConfirmedOpenResetGameData(bool confirm)
    {
        // Gives gamepad focus to the reset container when one is assigned.
        if(resetUIContainer != null)
            GamepadManager.inst.SetUIContainer(resetUIContainer, false);
    }

    public void OnSwitchedInput()
    {
		// Activates GM's controller switcher object.
		GM.inst.controllerSwitcher.SetActive(true);
    }

    public void Button_QuitGame()
    {
        quittingGame = true;
		// Both the cancel and quit choices arrive at OnQuitCallback.
		UIAlertBox.inst.Populate("ARE YOU SURE YOU WANT TO QUIT THE GAME?", "CANCEL", "QUIT", OnQuitCallback, "LEAVE FIGHT THE DRAGON?", true, 0);
    }
   
}
