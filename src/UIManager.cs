/*
 * Drives the editor and in-game NGUI layer through a singleton: it spawns per-entity display
 * widgets, writes the editor's mode and action status line, and keeps the time-of-day controls in
 * step with DayNightManager and the current adventure. Each Deploy method instantiates its prefab
 * as a child of enemyDisplayAnchor and returns the display component after attaching its subject.
 * UpdateTimeOfDayDisplay pushes the current hour and cycle speed into the sliders and clears
 * uiReady, and the DelayUI coroutine sets it again one second later; until then OnSetTimeOfDay
 * ignores slider input. The slider callbacks write back into the adventure and DayNightManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public static UIManager inst;

    public UITogglePanel editorStatusPanel;
    public UIContainer saveAdventurePanel;
    public UIContainer publishAdventurePanel;

    [InspectorNote("Time Of Day")]
    public bool noteTmeofday;
    public UISlider timeOfDaySlider;
    public UILabel timeOfDayLabel;
    public UISlider timeMoveSlider;
    public UILabel timeMoveLabel;

    [InspectorNote("UI Hookups")]
    public bool noteHooks;
    public Transform enemyDisplayAnchor;
    public GameObject enemyDisplayPrefab;
    public GameObject enemySpawnerDisplayPrefab;
    public GameObject playerDisplayPrefab;
    public GameObject dialoguePrefab;
    public GameObject campaignManager;
    public GameObject moderatorTools;
    public UISettingsDisplay desktopSettings;
    public UISettingsDisplay playstationSettings;
    /// <summary>
    /// False while the time sliders are being refreshed and for one second after; it gates
    /// OnSetTimeOfDay.
    /// </summary>
    bool uiReady;    
    /// <summary>
    /// Objects hidden by DisableUIOnInputChange; null slots are skipped.
    /// </summary>
    public GameObject[] disableOnInputChange;

    public UISprite menuFullBack;

    public Transform menuSidePanel;
    
    public UISprite menuSideBack;

    public Transform menuMain;

    void Awake()
    {
        inst = this;

        SetupResolution();

        // Desktop settings start active and the PlayStation panel starts hidden, each only if it
        // is assigned.
        if (desktopSettings != null)
        {
            desktopSettings.gameObject.SetActive(true);
        }

        if (playstationSettings != null)
        {
            playstationSettings.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Start runs after the Awake of every object active in the scene, which gives the managers
    /// read by the time display a chance to register first.
    /// </summary>
    void Start()
    {
        UpdateTimeOfDayDisplay();
    }

    public void DisableUIOnInputChange()
    {
        for (int i = 0; i < disableOnInputChange.Length; ++i)
        {
            if (disableOnInputChange[i] != null)
            {
                disableOnInputChange[i].SetActive(false);
            }
        }
    }

    void SetupResolution()
    {
        if (menuMain == null)
        {
            return;
        }
    }

    public void OpenSettings()
    {
        UISettingsDisplay.inst.ToggleACK_True();
    }

    /// <summary>
    /// Re-enables the time-of-day callback one second after a refresh.
    /// </summary>
    IEnumerator DelayUI()
    {
        yield return new WaitForSeconds(1);

        uiReady = true;
    }

    /// <summary>
    /// Composes the status line from the edit sub-mode and the edit mode; in Test mode the panel is
    /// hidden instead. A mode or sub-mode without a case leaves its part empty.
    /// </summary>
    public void SetEditorStatus(string additional = "")
    {

        if (LevelManager.inst.currentEditMode == EditModes.Test)
        {
            editorStatusPanel.gameObject.SetActive(false);
            return;
        }

        string mode = string.Empty;
        string action = string.Empty;
        
        // The bracketed hex codes are NGUI colour tags: grey for the heading word and white for
        // its value.
        switch (LevelManager.inst.currentEditSubMode)
        {
            case EditSubModes.AnalyticsPlaythrough:
                action = " [aaaaaa]ACTION [ffffff]VIEW PLAYTHROUGH DATA";
                break;
            case EditSubModes.Decals:
                action = " [aaaaaa]ACTION [ffffff]EDIT DECALS";
                break;
            case EditSubModes.Effects:
                action = " [aaaaaa]ACTION [ffffff]EDIT EFFECTS";
                break;
            case EditSubModes.Enemies:
                action = " [aaaaaa]ACTION [ffffff]EDIT ENEMIES";
                break;
            case EditSubModes.EnemyInspector:
                action = " [aaaaaa]ACTION [ffffff]EDIT ENEMY SPECIFICS";
                break;
            case EditSubModes.EnemyPathing:
                action = " [aaaaaa]ACTION [ffffff]EDIT ENEMY PATROL PATH";
                break;
            case EditSubModes.MarkerEnd:
                action = " [aaaaaa]ACTION [ffffff]EDIT ADVENTURE COMPLETION POINT";
                break;
            case EditSubModes.MarkerEnemy:
                action = " [aaaaaa]ACTION [ffffff]EDIT ENEMY LOCATIONS";
                break;
            case EditSubModes.MarkerNPC:
                action = " [aaaaaa]ACTION [ffffff]EDIT NPC";
                break;
            case EditSubModes.PropLoot:
                action = " [aaaaaa]ACTION [ffffff]EDIT LOOT LOCATIONS";
                break;
            case EditSubModes.MarkerPlayer:
                action = " [aaaaaa]ACTION [ffffff]SET PLAYER SPAWN POS";
                break;
            case EditSubModes.Paint:
                action = " [aaaaaa]ACTION [ffffff]PAINT TILE TEXTURES";
                break;
            case EditSubModes.PropBridge:
                action = " [aaaaaa]ACTION [ffffff]EDIT BRIDGES";
                break;
            case EditSubModes.PropDestructible:
                action = " [aaaaaa]ACTION [ffffff]EDIT DESTRUCTIBLE ITEMS";
                break;
            case EditSubModes.PropInteractive:
                action = " [aaaaaa]ACTION [ffffff]EDIT INTERACTIVE ITEMS";
                break;
            case EditSubModes.PropStatic:
                action = " [aaaaaa]ACTION [ffffff]EDIT STATIC ITEMS";
                break;
            case EditSubModes.Sculpt:
                action = " [aaaaaa]ACTION [ffffff]SCULPT LEVEL TILES";
                break;
            case EditSubModes.SculptLava:
                action = " [aaaaaa]ACTION [ffffff]SCULPT LAVA TILES";
                break;
            case EditSubModes.SculptWater:
                action = " [aaaaaa]ACTION [ffffff]SCULPT WATER TILES";
                break;
            case EditSubModes.Traps:
                action = " [aaaaaa]ACTION [ffffff]EDIT TRAP LOCATIONS";
                break;
            default:
                break;
        }

        switch (LevelManager.inst.currentEditMode)
        {
            case EditModes.Analytics:
                mode = "[aaaaaa]MODE [ffffff]ANALYTICS";
                break;
            case EditModes.Design:
                mode = "[aaaaaa]MODE [ffffff]DESIGN";
                break;
            case EditModes.Enemies:
                mode = "[aaaaaa]MODE [ffffff]ENEMIES";
                break;
            case EditModes.LoadLevel:
                mode = "[aaaaaa]MODE [ffffff]LOAD ADVENTURE";
                break;
            case EditModes.SaveLevel:
                mode = "[aaaaaa]MODE [ffffff]SAVE ADVENTURE";
                break;
            case EditModes.LoadSave:
                mode = "[aaaaaa]MODE [ffffff]FILE & SAVE";
                break;
            case EditModes.PublishLevel:
                mode = "[aaaaaa]MODE [ffffff]PUBLISH THIS ADVENTURE";
                break;
            case EditModes.Markers:
                mode = "[aaaaaa]MODE [ffffff]ENTITY";
                break;
            case EditModes.Props:
                mode = "[aaaaaa]MODE [ffffff]PROPS";
                break;
            case EditModes.TimeOfDay:
                mode = "[aaaaaa]MODE [ffffff]TIME OF DAY";
                // Time of day has no sub-action, so any action chosen above is dropped.
                action = string.Empty;
                break;
        }

        // Example: Design mode, Sculpt sub-mode and no additional text give "[aaaaaa]MODE
        // [ffffff]DESIGN  [aaaaaa]ACTION [ffffff]SCULPT LEVEL TILES ", with a double space because
        // action starts with one and a trailing space from the empty third part.
        UIEditorStats.inst.editModeLabel.text = string.Format("{0} {1} {2}", mode, action, additional);
        editorStatusPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Instantiates the enemy widget under enemyDisplayAnchor and links it to the enemy; the prefab
    /// must carry a UIEnemyDisplay on itself or a child for the assignment to succeed.
    /// </summary>
    public UIEnemyDisplay DeployEnemyDisplay(EnemyController enemy)
    {
        GameObject prefab = NGUITools.AddChild(enemyDisplayAnchor.gameObject, enemyDisplayPrefab);
        UIEnemyDisplay display = prefab.GetComponentInChildren<UIEnemyDisplay>();

        display.attachedEnemy = enemy;

        return display;
    }

    /// <summary>
    /// Same as DeployEnemyDisplay, but it spawns the spawner prefab.
    /// </summary>
    public UIEnemyDisplay DeployEnemySpawnerDisplay(EnemyController enemy)
    {
        GameObject prefab = NGUITools.AddChild(enemyDisplayAnchor.gameObject, enemySpawnerDisplayPrefab);
        UIEnemyDisplay display = prefab.GetComponentInChildren<UIEnemyDisplay>();

        display.attachedEnemy = enemy;

        return display;
    }

    /// <summary>
    /// Player widgets share the enemy anchor; if the prefab has no UIPlayerDisplay, null is
    /// returned and the spawned object remains.
    /// </summary>
    public UIPlayerDisplay DeployPlayerDisplay(CharController character)
    {
        GameObject prefab = NGUITools.AddChild(enemyDisplayAnchor.gameObject, playerDisplayPrefab);
        UIPlayerDisplay display = prefab.GetComponentInChildren<UIPlayerDisplay>();

        if (display != null)
        {
            display.attachedCharacter = character;
        }

        return display;
    }

    /// <summary>
    /// Attaches both the character and the NPC marker before calling UpdateDisplay(0), so the first
    /// update sees both.
    /// </summary>
    public UIDialogueDisplay DeployDialogueDisplay(CharController character, NPCMarker npc)
    {
        GameObject prefab = NGUITools.AddChild(enemyDisplayAnchor.gameObject, dialoguePrefab);
        UIDialogueDisplay display = prefab.GetComponentInChildren<UIDialogueDisplay>();

        display.attachedCharacter = character;
        display.attachedMarker = npc;
        display.UpdateDisplay(0);

        return display;
    }

    public UIEditorNameDisplay editorNameDisplayPrefab;

    /// <summary>
    /// Looks up UIEditorNameDisplay on the spawned root only, not on its children, and sets the
    /// follow target when it is found.
    /// </summary>
    public UIEditorNameDisplay DeployEditorNameDisplay(Transform followTarget)
    {
        GameObject prefab = NGUITools.AddChild(enemyDisplayAnchor.gameObject, editorNameDisplayPrefab._gameObject);

        UIEditorNameDisplay display = prefab.GetComponent<UIEditorNameDisplay>();

        if (display != null)
        {
            display.followTarget = followTarget;
        }

        return display;
    }

    /// <summary>
    /// Does nothing when DayNightManager is absent. Clears uiReady before moving the sliders and
    /// then starts DelayUI, so OnSetTimeOfDay stays inert for a second afterwards.
    /// </summary>
    public void UpdateTimeOfDayDisplay()
    {
        if (DayNightManager.inst != null)
        {
            uiReady = false;

            if (timeOfDaySlider != null)
            {
                // The hour is divided by 24 for the slider, and the label shows it cast to an int.
                timeOfDaySlider.sliderValue = DayNightManager.inst.currentHour / 24;

                timeOfDayLabel.text = ((int)DayNightManager.inst.currentHour).ToString();
            }

            if (timeMoveSlider != null)
            {
                // The cycle value is clamped to 0..1 before it is shown on the slider.
                timeMoveSlider.value = Mathf.Clamp(AdventureManager.inst.currentAdventure.timeCyclesFloatCached, 0f, 1f);

                if (AdventureManager.inst.currentAdventure.timeCyclesFloatCached == 0)
                {
                    timeMoveLabel.text = "FIXED TIME";
                }
                else
                {
                    // A value of 0 means fixed time; otherwise the label reads 100 × (1 - value +
                    // 0.1) seconds per hour, so 0.5 gives 60.0sec and 1 gives 10.0sec.
                    float cycleFloat = (1f - AdventureManager.inst.currentAdventure.timeCyclesFloatCached + 0.1f);

                    timeMoveLabel.text = string.Format("1 HR / {0:0.0}sec", cycleFloat * 100f);
                }
            }

            StartCoroutine(DelayUI());
        }
    }

    /// <summary>
    /// Stores the slider value as the adventure's cycle setting and refreshes the label with the
    /// same formula as UpdateTimeOfDayDisplay; this path is not gated by uiReady.
    /// </summary>
    public void OnSetTimeMoveSider()
    {
        AdventureManager.inst.currentAdventure.timeCyclesFloatCached = timeMoveSlider.value;

        if (AdventureManager.inst.currentAdventure.timeCyclesFloatCached == 0)
        {
            timeMoveLabel.text = "FIXED TIME";
        }
        else
        {
            float cycleFloat = (1f - AdventureManager.inst.currentAdventure.timeCyclesFloatCached + 0.1f);

            timeMoveLabel.text = string.Format("1 HR / {0:0.0}sec", cycleFloat * 100f);
        }
    }

    /// <summary>
    /// Saves the slider as a rounded hour (0.5 gives 12) before applying it; the save happens even
    /// when uiReady is false and the apply step is skipped.
    /// </summary>
    public void OnSetTimeOfDayFromSlider()
    {
        AdventureManager.inst.currentAdventure.timeOfDayCached = Mathf.Round(timeOfDaySlider.value * 24);
        OnSetTimeOfDay(timeOfDaySlider.value);
    }

    public void OnSetTimeOfDay()
    {
        OnSetTimeOfDay(timeOfDaySlider.value);
    }

    /// <summary>
    /// time is a 0..1 fraction: 0.25 calls DayNightManager.Begin with 6, and the label then shows
    /// targetHour cast to an int.
    /// </summary>
    public void OnSetTimeOfDay(float time)
    {
        if (!uiReady)
        {
            return;
        }

        DayNightManager.inst.Begin(time * 24);

        timeOfDayLabel.text = ((int)DayNightManager.inst.targetHour).ToString();
    }
}
