/*
 * Marks a volume in a level that reacts when a player-tagged character walks in or out. It
 * switches between an editor mode, where its visual, axis and name label show, and a gameplay
 * mode, where they hide and the trigger joins the static levelTriggers list. While enabled, the
 * trigger relays LevelManager's initialise, post-initialise, reset, check and target-query
 * broadcasts to both its enter and exit EventReference lists through EventReceiver. On entry, a
 * Generic trigger can change camera effects, time of day and music before firing its enter events,
 * while a Tutorial trigger shows hints chosen by info. Exit and character death fire the exit
 * events for a locally owned character.
 */
using System;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;
using Vectrosity;

public class LevelTrigger : MonoBehaviour
{
    public Transform _transform;
    public Transform _root;
    public Tile _tile;
    public string customName = string.Empty;
    public string internalName = string.Empty;
    public string info = string.Empty;
    public TriggerType _type;
    public Renderer triggerVisual;
    public Renderer triggerAxis;
    public Collider _collider;
    public Material[] triggerMaterials;
    /// <summary>
    /// These record whether the enter or exit path has run for a local character. With firesOnce
    /// set, they block every later entry or exit until OnEnterGameplay or OnEnterCraft clears them.
    /// </summary>
    protected bool firedEnter;
    protected bool firedExit;
    /// <summary>
    /// Per-feature latches checked against effectFiresOnce, timeOfDayFiresOnce and musicFiresOnce,
    /// so each feature can be one-shot on its own, apart from firesOnce.
    /// </summary>
    private bool firedFX;
    private bool firedTOD;
    private bool firedMUSIC;
    public bool firesOnce;
    public bool changesFX;
    public EnvEffectType envEffectType;
    public float effectIntensity = 0.5f;
    public bool effectFiresOnce;
    public bool changesTOD;
    /// <summary>
    /// A value of -1 makes entry restore the adventure's cached time of day instead of setting this
    /// value.
    /// </summary>
    public float timeOfDay;
    public bool timeMovesForward = true;
    public bool timeOfDayFiresOnce;
    /// <summary>
    /// Music selector read on entry: -3 (the default) leaves music alone, -2 switches to the
    /// adventure's own theme, -1 picks a random theme, and any other value is passed to SwitchTheme
    /// as the theme.
    /// </summary>
    public int musicTrack = -3;
    public bool musicFiresOnce;
    public List<EventReference> onTriggerEnter = new List<EventReference>();
    public List<EventReference> onTriggerExit = new List<EventReference>();
    public static LevelTrigger currentTrigger;
    /// <summary>
    /// Holds the triggers that are in gameplay mode: OnEnterGameplay adds each trigger at most once
    /// and OnEnterCraft removes it.
    /// </summary>
    public static List<LevelTrigger> levelTriggers = new List<LevelTrigger>();
    private UIEditorNameDisplay editorNameDisplay;
    /// <summary>
    /// Characters currently inside the volume. Entry adds only characters not already listed, so a
    /// second enter callback for the same character fires nothing.
    /// </summary>
    protected List<CharController> intrigger = new List<CharController>();
    private static Dictionary<string, int> tn;

    /// <summary>
    /// Both default to no blocker. Whenever IsBlocker is true, LevelTriggerData reads
    /// Blocker.startsBlocked, so an override returning true needs a non-null Blocker.
    /// </summary>
    public virtual bool IsBlocker
    {
        get { return false; }
    }

    public virtual LevelBlocker Blocker
    {
        get { return null; }
    }

    private void OnEnable()
    {
        // Each subscription here is paired with a removal in OnDisable, so a disabled trigger gets
        // no LevelManager broadcasts. The removal matches because delegates to the same instance
        // method compare equal.
        LevelManager.onInitialiseEvents += new LevelManager.InitialiseEvents(InitialiseEvents);
        LevelManager.onPostInitialiseEvents += new LevelManager.PostInitialiseEvents(PostInitialiseEvents);
        LevelManager.onResetEvents += new LevelManager.ResetEvents(ResetEvents);
        LevelManager.onCheckEvents += new LevelManager.CheckEvents(CheckEvents);
        LevelManager.getEventsWithTarget += new LevelManager.GetEventsWithTarget(GetEventsWithTarget);
    }

    /// <summary>
    /// Collects the references from both lists that target the given receiver, appending them to
    /// result and sources.
    /// </summary>
    private void GetEventsWithTarget(EventReceiver er, ref List<EventReference> result, ref List<GameObject> sources)
    {
        EventReceiver.GetReferencesWithTarget(onTriggerEnter, base.gameObject, er, ref result, ref sources);
        EventReceiver.GetReferencesWithTarget(onTriggerExit, base.gameObject, er, ref result, ref sources);
    }

    private void OnDisable()
    {
        LevelManager.onInitialiseEvents -= new LevelManager.InitialiseEvents(InitialiseEvents);
        LevelManager.onPostInitialiseEvents -= new LevelManager.PostInitialiseEvents(PostInitialiseEvents);
        LevelManager.onResetEvents -= new LevelManager.ResetEvents(ResetEvents);
        LevelManager.onCheckEvents -= new LevelManager.CheckEvents(CheckEvents);
        LevelManager.getEventsWithTarget -= new LevelManager.GetEventsWithTarget(GetEventsWithTarget);
    }

    private void InitialiseEvents()
    {
        EventReceiver.InitialiseEvents(onTriggerEnter, base.gameObject);
        EventReceiver.InitialiseEvents(onTriggerExit, base.gameObject);
    }

    private void PostInitialiseEvents()
    {
        EventReceiver.PostInitialiseEvents(onTriggerEnter, base.gameObject);
        EventReceiver.PostInitialiseEvents(onTriggerExit, base.gameObject);
    }

    private void ResetEvents()
    {
        EventReceiver.ResetEvents(onTriggerEnter);
        EventReceiver.ResetEvents(onTriggerExit);
    }

    /// <summary>
    /// Drops references carrying the given id from both lists; the lists are passed by ref so
    /// EventReceiver may replace them.
    /// </summary>
    private void CheckEvents(int id)
    {
        EventReceiver.ClearEventsWithID(ref onTriggerEnter, id);
        EventReceiver.ClearEventsWithID(ref onTriggerExit, id);
    }

    /// <summary>
    /// Hides the editor visuals, clears every fired latch so one-shot behaviour starts fresh each
    /// session, and registers the trigger.
    /// </summary>
    public virtual void OnEnterGameplay()
    {
        triggerVisual.enabled = false;
        triggerAxis.enabled = false;
        firedEnter = false;
        firedExit = false;
        firedTOD = false;
        firedFX = false;
        firedMUSIC = false;
        if (UITriggerInspector.inst != null)
        {
            var inspector = UITriggerInspector.inst;
            inspector.SetPanelSize();
        }
        HideNameDisplay();
        if (!levelTriggers.Contains(this))
        {
            levelTriggers.Add(this);
        }
    }

    /// <summary>
    /// Mirror of OnEnterGameplay for the editor: it shows the visuals and label, clears the same
    /// latches and unregisters the trigger.
    /// </summary>
    public virtual void OnEnterCraft()
    {
        triggerVisual.enabled = true;
        triggerAxis.enabled = true;
        firedEnter = false;
        firedExit = false;
        firedTOD = false;
        firedFX = false;
        firedMUSIC = false;
        if (UITriggerInspector.inst != null)
        {
            var inspector = UITriggerInspector.inst;
            inspector.SetPanelSize();
        }
        ShowNameDisplay();
        if (levelTriggers.Contains(this))
        {
            levelTriggers.Remove(this);
        }
    }

    /// <summary>
    /// The name label appears at startup only in the editor state.
    /// </summary>
    private void Start()
    {
        if (GM.inst.state != GameState.Editor)
        {
            return;
        }
        ShowNameDisplay();
    }

    /// <summary>
    /// Ignores non-player colliders and records the character. It goes on only for a newly added
    /// character whose view is locally owned, so a remote player entering fires no effects or
    /// events here.
    /// </summary>
    public virtual void OnTriggerEnter(Collider other)
    {
        if (firedEnter && firesOnce)
        {
            return;
        }
        if (!other.CompareTag("Player"))
        {
            return;
        }
        var character = other.GetComponent<CharController>();
        bool added = false;
        if (!intrigger.Contains(character))
        {
            intrigger.Add(character);
            added = true;
        }
        // Nothing past this point runs for a collider without a CharController, a remote
        // character, or a repeat entry.
        if (character == null || !character._pview.isMine || !added)
        {
            return;
        }
        // Set before the type switch, so a Tutorial trigger that returns early still counts as
        // fired for firesOnce.
        firedEnter = true;
        switch (_type)
        {
            case TriggerType.Generic:
            {
                if (changesFX && character != null && (!effectFiresOnce || !firedFX))
                {
                    // Effect type and intensity are cached per camera id before SetEvnEffects, so
                    // each camera keeps its own effect.
                    AdventureManager.inst.currentAdventure.cachedEffectType[character.rpgCharacter.cameraID] = (int)envEffectType;
                    AdventureManager.inst.currentAdventure.cachedEffectIntensity[character.rpgCharacter.cameraID] = effectIntensity;
                    CameraManager.inst.SetEvnEffects(true, character.rpgCharacter.cameraID);
                    firedFX = true;
                }
                // Time of day is never changed while splitscreen is active.
                if (changesTOD && !CameraManager.inst.isSplitscreen && character != null && (!timeOfDayFiresOnce || !firedTOD))
                {
                    if (timeOfDay != -1f)
                    {
                        DayNightManager.inst.Change(timeOfDay, false, timeMovesForward, false);
                    }
                    else
                    {
                        DayNightManager.inst.Change(AdventureManager.inst.currentAdventure.timeOfDayCached, true, true, true);
                    }
                    firedTOD = true;
                }
                // Example: with musicTrack 4 and musicFiresOnce true, the first entry switches to
                // theme 4, then firedMUSIC blocks it until the next mode change.
                if (character != null && musicTrack > -3 && (!musicFiresOnce || !firedMUSIC))
                {
                    switch (musicTrack)
                    {
                        case (-2):
                            MusicManager.inst.SwitchTheme(AdventureManager.inst.currentAdventure.musicid, true);
                            break;
                        case (-1):
                            MusicManager.inst.PickRandomTheme();
                            break;
                        default:
                            MusicManager.inst.SwitchTheme(musicTrack, true);
                            break;
                    }
                    firedMUSIC = true;
                }
                // Enter events fire after the effect, time and music changes and are passed this
                // trigger's tile id, so _tile must be set.
                EventReceiver.FireEvents(onTriggerEnter, base.gameObject, _tile._ID, false);
                break;
            }

            case TriggerType.Tutorial:
            {
                // Tutorial hints appear only once tutorialStage2 is set; info selects the hint,
                // and unmatched values are logged.
                if (!LevelManager.inst.tutorialStage2)
                {
                    return;
                }
                var s = info;
                if (s == "TuteStage01")
                {
                    UIHintManager.inst.ShowHint("[999999]PRESSURE PLATES REQUIRE SOMETHING TO BE PLACED ON TOP OF THEM. TRY PLACING THE BARREL BEHIND THE BREAKABLE CRATES ONTO THE PRESSURE PLATE.", 0f);
                }
                else if (s == "TuteStage02")
                {
                    UIHintManager.inst.ShowHint("[999999]TO JUMP A SHORT DISTANCE JUST WALK TOWARDS AN EDGE. FOR A LONGER JUMP SPRINT TOWARDS AN EDGE. TRY JUMPING TO THE STONE STRUCTURE!", 0f);
                }
                else if (s == "TuteStage03")
                {
                    UIHintManager.inst.CloseHint();
                }
                else if (s == "TuteStage04")
                {
                    // Mouse input gets a text hint built from the current Dodge and Block key
                    // bindings; other input modes get the built-in dodging hint.
                    if (GM.theCharacter.inputMode == InputMode.Mouse)
                    {
                        UIHintManager.inst.ShowHint(string.Format("[999999]TO DODGE, PRESS [ffffff][{0}] [999999]WHILE MOVING IN A DIRECTION. TO BLOCK, HOLD [ffffff][{1}][999999]", GM.theCharacter.inputMode == InputMode.Controller ? "Y" : IC.inst.GetKeyCodeString(KBAction.Dodge), GM.theCharacter.inputMode == InputMode.Controller ? "LT" : IC.inst.GetKeyCodeString(KBAction.Block)), 0f);
                    }
                    else
                    {
                        UIHintManager.inst.ShowHint(HintType.Dodging, 0f);
                    }
                }
                else if (s == "TuteStage05")
                {
                    UIHintManager.inst.CloseHint();
                }
                else if (s == "TuteStage06")
                {
                    UIHintManager.inst.ShowHint("[999999]SOME DOORS NEED KEYS TO OPEN. THE COLOUR OF THE KEY WILL ALWAYS BE DISPLAYED ABOVE THE DOOR!", 0f);
                }
                else
                {
                    Debug.Log("Could not process tute stage: " + info);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Removes the character from intrigger and, for a locally owned character, fires the exit
    /// events. Unlike entry, it fires whether or not the character was recorded inside.
    /// </summary>
    public virtual void OnTriggerExit(Collider other)
    {
        if (firedExit && firesOnce)
        {
            return;
        }
        if (!other.CompareTag("Player"))
        {
            return;
        }
        var character = other.GetComponent<CharController>();
        bool removed = false;
        if (intrigger.Contains(character))
        {
            intrigger.Remove(character);
            removed = true;
        }
        if (!character._pview.isMine)
        {
            return;
        }
        firedExit = true;
        switch (_type)
        {
            case TriggerType.Generic:
            {
                EventReceiver.FireEvents(onTriggerExit, base.gameObject, _tile._ID, false);
                break;
            }
        }
    }

    /// <summary>
    /// A character killed inside the volume is treated as leaving: exit events fire for a local
    /// character, but firedExit is untouched and firesOnce is not checked.
    /// </summary>
    public void OnCharacterKilled(CharController c)
    {
        if (intrigger.Contains(c))
        {
            intrigger.Remove(c);
            if (c._pview.isMine)
            {
                switch (_type)
                {
                    case TriggerType.Generic:
                    {
                        EventReceiver.FireEvents(onTriggerExit, base.gameObject, _tile._ID, false);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// triggerMaterials index 1 is used for true and index 0 for false, so the array needs at least
    /// two entries.
    /// </summary>
    public void SetMaterial(bool state)
    {
        triggerVisual.material = triggerMaterials[state ? 1 : 0];
    }

    /// <summary>
    /// Creates the label on first use with the custom name, then shows it only when customName is
    /// non-empty.
    /// </summary>
    private void ShowNameDisplay()
    {
        if (editorNameDisplay == null)
        {
            editorNameDisplay = UIManager.inst.DeployEditorNameDisplay(_transform);
            var display = editorNameDisplay;
            display.nameLabel.text = customName;
        }
        if (editorNameDisplay != null)
        {
            if (string.IsNullOrEmpty(customName))
            {
                editorNameDisplay.Toggle(false);
            }
            else
            {
                editorNameDisplay.Toggle(true);
            }
        }
    }

    private void HideNameDisplay()
    {
        if (editorNameDisplay != null)
        {
            editorNameDisplay.Toggle(false);
        }
    }

    /// <summary>
    /// Updates the label text and forces it visible, even for an empty name. No label is created if
    /// none exists yet.
    /// </summary>
    public void SetCustomName(string n)
    {
        customName = n;
        if (editorNameDisplay != null)
        {
            var display = editorNameDisplay;
            display.nameLabel.text = customName;
            editorNameDisplay.Toggle(true);
        }
    }

    public void OnTurnedOnViaEvent()
    {
    }

    /// <summary>
    /// Forgets who is inside, so characters still in the volume count as newly added when they next
    /// enter.
    /// </summary>
    public void OnTurnedOffViaEvent()
    {
        intrigger.Clear();
    }

    /// <summary>
    /// The label lives on its own object, so it is destroyed along with the trigger.
    /// </summary>
    private void OnDestroy()
    {
        if (editorNameDisplay != null)
        {
            Destroy(editorNameDisplay._gameObject);
        }
    }
}
