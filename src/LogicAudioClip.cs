/*
 * Editor-placed sound emitter tied to a tile, played through SoundManager either as a plain clip
 * or at its position within a range. Static helpers create, remove and track instances in
 * logicAudios and switch all of them between editor and gameplay modes. In the editor, each
 * instance shows a name label and a camera-facing card, plus a circle drawn at its range while
 * selected. A currentRange of -1 means no radius: no circle is drawn and the clip plays without a
 * position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class LogicAudioClip : MonoBehaviour
{
    public string customName = string.Empty;
    public Tile _tile;
    public float currentRange = -1f;
    public Transform _transform;
    public GameObject visualRoot;
    public Color radiusColour = Color.red;
    public EventReceiver_LogicAudioClip receiver;
    public Transform card;
    private float nextUpdate;
    private UIEditorNameDisplay editorNameDisplay;
    public float volume = 1f;
    public LogicAudioSFX clip;
    public VectorLine shakeRadius;
    public List<float> availableRanges;
    private Vector3 temp = Vector3.zero;
    public static LogicAudioClip currentLogicAudio;
    /// <summary>
    /// Registry of placed clips: AddLogicAudio fills it, while RemoveLogicAudio and
    /// DestroyAllLogicAudios empty it.
    /// </summary>
    public static List<LogicAudioClip> logicAudios;

    /// <summary>
    /// Logs an error and returns null when there is no tile or level manager. Otherwise it spawns
    /// the prefab at the tile's top centre and links tile and clip both ways.
    /// </summary>
    public static LogicAudioClip AddLogicAudio(Tile t)
    {
        if (t == null || LevelManager.inst == null)
        {
            Debug.LogError("ERROR PLACING LOGIC AUDIO");
            return null;
        }
        var logicAudioClip = Instantiate(LevelManager.inst._logicAudioClip, t._centerTop, Quaternion.identity) as LogicAudioClip;
        if (logicAudioClip != null)
        {
            logicAudioClip._tile = t;
            t._logicAudioClip = logicAudioClip;
            logicAudios.Add(logicAudioClip);
        }
        return logicAudioClip;
    }

    /// <summary>
    /// Unlinks the tile, drops the clip from the registry and destroys its object; null input does
    /// nothing.
    /// </summary>
    public static void RemoveLogicAudio(LogicAudioClip la)
    {
        if (la != null)
        {
            if (la._tile != null)
            {
                la._tile._logicAudioClip = null;
            }
            if (logicAudios.Contains(la))
            {
                logicAudios.Remove(la);
            }
            Destroy(la.gameObject);
        }
    }

    public static void NotifyBlocksCraftModeStart()
    {
        // Entries that compare equal to null, as destroyed Unity objects do, are skipped.
        for (int i = 0; i < logicAudios.Count; i++)
        {
            if (logicAudios[i] != null)
            {
                logicAudios[i].OnEnterCraft();
            }
        }
    }

    public static void NotifyBlocksGameModeStart()
    {
        for (int i = 0; i < logicAudios.Count; i++)
        {
            if (logicAudios[i] != null)
            {
                logicAudios[i].OnEnterGameplay();
            }
        }
    }

    public static void DestroyAllLogicAudios()
    {
        for (int i = 0; i < logicAudios.Count; i++)
        {
            if (logicAudios[i] != null)
            {
                Destroy(logicAudios[i].gameObject);
            }
        }
        // The list is cleared after the destroy loop, so it holds no destroyed clips afterwards.
        logicAudios.Clear();
    }

    private void Start()
    {
        if (GM.inst.state != GameState.Editor)
        {
            return;
        }
        ShowNameDisplay();
    }

    /// <summary>
    /// In the editor, the card is turned toward the first camera and then every angle except yaw is
    /// reset, because temp stays zero on x and z. The card therefore turns only around the vertical
    /// axis.
    /// </summary>
    private void Update()
    {
        if (GM.inst.state != GameState.Editor)
        {
            return;
        }
        if (card != null)
        {
            card.LookAt(CameraManager.inst.actualCamera[0].position);
            temp.y = card.localEulerAngles.y;
            card.localEulerAngles = temp;
        }
    }

    public void OnEnterCraft()
    {
        if (visualRoot != null)
        {
            visualRoot.SetActive(true);
        }
        ShowNameDisplay();
    }

    public void OnEnterGameplay()
    {
        if (visualRoot != null)
        {
            visualRoot.SetActive(false);
        }
        HideNameDisplay();
    }

    /// <summary>
    /// The label is created once; its text is the custom name, or the clip's enum name in upper
    /// case when no name is set.
    /// </summary>
    private void ShowNameDisplay()
    {
        if (editorNameDisplay == null)
        {
            editorNameDisplay = UIManager.inst.DeployEditorNameDisplay(_transform);
            if (!string.IsNullOrEmpty(customName))
            {
                editorNameDisplay.nameLabel.text = customName;
            }
            else
            {
                editorNameDisplay.nameLabel.text = clip.ToString().ToUpper();
            }
        }
        if (editorNameDisplay != null)
        {
            editorNameDisplay.Toggle(true);
        }
    }

    public void UpdateNameDisplay()
    {
        if (editorNameDisplay != null)
        {
            if (!string.IsNullOrEmpty(customName))
            {
                editorNameDisplay.nameLabel.text = customName;
            }
            else
            {
                editorNameDisplay.nameLabel.text = clip.ToString().ToUpper();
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
    /// Selecting redraws the range circle. Deselecting stops drawing and discards the line, so the
    /// next selection rebuilds it.
    /// </summary>
    public void SetSelected(bool state)
    {
        if (state)
        {
            RefreshRangeLine();
            return;
        }
        if (shakeRadius != null)
        {
            shakeRadius.StopDrawing3DAuto();
        }
        shakeRadius = null;
    }

    /// <summary>
    /// Unlike the name setter on LevelTrigger, this one creates the label when it is missing.
    /// </summary>
    public void SetCustomName(string n)
    {
        customName = n;
        if (editorNameDisplay != null)
        {
            editorNameDisplay.nameLabel.text = customName;
            editorNameDisplay.Toggle(true);
        }
        else
        {
            ShowNameDisplay();
        }
    }

    private void OnDestroy()
    {
        if (editorNameDisplay != null)
        {
            Destroy(editorNameDisplay._gameObject);
        }
    }

    /// <summary>
    /// Any previous circle stops drawing first, so a range change never leaves two circles.
    /// Example: a range of 10 gives a 25-segment circle of radius 10 around the object, stored in
    /// 26 points so the continuous line closes.
    /// </summary>
    public void RefreshRangeLine()
    {
        if (shakeRadius != null)
        {
            shakeRadius.StopDrawing3DAuto();
        }
        if (currentRange == -1f)
        {
            return;
        }
        Vector3[] points = new Vector3[26];
        shakeRadius = new VectorLine("Radius", points, radiusColour, null, 2f, LineType.Continuous);
        shakeRadius.MakeCircle(base.transform.position, Vector3.up, currentRange, 25, 0);
        shakeRadius.Draw3DAuto();
    }

    public void PlayClip()
    {
        // A negative range plays the clip without a position, scaled by the user's sound volume.
        // Otherwise SoundManager plays it at this position with the range and the raw volume. In
        // both cases, the clip's enum value indexes logicClips.
        if (currentRange < 0f)
        {
            SoundManager.inst.PlayClipSimple(SoundManager.inst.logicClips[(int)clip], volume * UserManager.master.s.volumeSound);
        }
        else
        {
            SoundManager.inst.PlayLogicClipAtPos(SoundManager.inst.logicClips[(int)clip], _transform.position, currentRange, volume);
        }
        Debug.Log(string.Format("Play sfx {0} at volume {1} with range of {2}", clip, volume, currentRange));
    }

    static LogicAudioClip()
    {
        currentLogicAudio = null;
        logicAudios = new List<LogicAudioClip>();
    }
}
