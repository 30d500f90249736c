/*
 * Flat, short-named record of a LevelTrigger used to save and load levels. One constructor copies
 * a live trigger into fields, and GetLevelTriggerFromData writes them back onto an existing
 * trigger. The effect and time-change flags are stored as 0/1 ints, and the event references are
 * prepared before saving and notified after loading.
 */
using System;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

public class LevelTriggerData
{
    public string n;
    public float sX;
    public float sY;
    public float sZ;
    public int tID;
    public int t;
    public string inm;
    public bool fO;
    public string inf;
    public int cFX;
    public int eT;
    public float eI;
    public bool onceFX;
    public int cTOD;
    public float tod;
    public bool onceTOD;
    public bool movesF;
    public int music;
    public bool onceMusic;
    public int b;
    public List<EventReference> enter;
    public List<EventReference> exit;

    /// <summary>
    /// Defaults match a fresh trigger: no effect or time change, time moving forward and music -3
    /// (no change). eI and eT keep their zero defaults.
    /// </summary>
    public LevelTriggerData()
    {
        n = string.Empty;
        sX = 0f;
        sY = 0f;
        sZ = 0f;
        tID = 0;
        t = 0;
        fO = false;
        inf = string.Empty;
        inm = string.Empty;
        cTOD = 0;
        cFX = 0;
        onceFX = false;
        onceTOD = false;
        movesF = true;
        music = -3;
        onceMusic = false;
        enter = new List<EventReference>();
        exit = new List<EventReference>();
    }

    public LevelTriggerData(LevelTrigger trigger)
    {
        n = trigger.customName;
        // Scale is taken from the root transform, not from the trigger's own transform.
        sX = trigger._root.localScale.x;
        sY = trigger._root.localScale.y;
        sZ = trigger._root.localScale.z;
        tID = trigger._tile._ID;
        t = (int)trigger._type;
        fO = trigger.firesOnce;
        inf = trigger.info;
        inm = trigger.internalName;
        cFX = trigger.changesFX ? 1 : 0;
        eI = trigger.effectIntensity;
        eT = (int)trigger.envEffectType;
        cTOD = trigger.changesTOD ? 1 : 0;
        tod = trigger.timeOfDay;
        onceFX = trigger.effectFiresOnce;
        onceTOD = trigger.timeOfDayFiresOnce;
        movesF = trigger.timeMovesForward;
        music = trigger.musicTrack;
        onceMusic = trigger.musicFiresOnce;
        for (int i = 0; i < trigger.onTriggerEnter.Count; i++)
        {
            trigger.onTriggerEnter[i].PrepareForSave();
        }
        for (int i = 0; i < trigger.onTriggerExit.Count; i++)
        {
            trigger.onTriggerExit[i].PrepareForSave();
        }
        // The lists are stored by reference, not copied, so the record and the trigger share the
        // same EventReference objects.
        enter = trigger.onTriggerEnter;
        exit = trigger.onTriggerExit;
        // For a blocker, b is set to 1 and fO holds the blocker's startsBlocked in place of
        // firesOnce.
        if (trigger.IsBlocker)
        {
            b = 1;
            fO = trigger.Blocker.startsBlocked;
        }
    }

    [JsonIgnore]
    public Vector3 Scale
    {
        get { return new Vector3(sX, sY, sZ); }
    }

    public void GetLevelTriggerFromData(ref LevelTrigger trigger)
    {
        // A negative tID skips the lookup and keeps the trigger's current tile. An id not found
        // among MeshBuilder's tiles leaves _tile null, since List.Find returns the default.
        if (tID > -1)
        {
            trigger._tile = MeshBuilder.inst._tiles.Find((Tile x) => x._ID == tID);
        }
        trigger.customName = n;
        trigger._root.localScale = Scale;
        trigger._type = (TriggerType)t;
        trigger.firesOnce = fO;
        trigger.info = inf;
        trigger.internalName = inm;
        trigger.envEffectType = (EnvEffectType)eT;
        // Only the value 1 means true; 0 or any other value turns the feature off.
        trigger.changesFX = (cFX == 1 ? true : false);
        trigger.effectIntensity = eI;
        trigger.changesTOD = (cTOD == 1);
        trigger.timeOfDay = tod;
        trigger.effectFiresOnce = onceFX;
        trigger.timeOfDayFiresOnce = onceTOD;
        trigger.timeMovesForward = movesF;
        trigger.musicTrack = music;
        trigger.musicFiresOnce = onceMusic;
        trigger.onTriggerEnter = enter;
        trigger.onTriggerExit = exit;
        for (int i = 0; i < trigger.onTriggerEnter.Count; i++)
        {
            trigger.onTriggerEnter[i].OnLoaded();
        }
        for (int i = 0; i < trigger.onTriggerExit.Count; i++)
        {
            trigger.onTriggerExit[i].OnLoaded();
        }
        // For a blocker, fO sets both firesOnce above and startsBlocked here; b itself is not
        // read.
        if (trigger.IsBlocker)
        {
            trigger.Blocker.startsBlocked = fO;
        }
    }

    /// <summary>
    /// Builds a new list of fresh EventReference objects, copying only action, id and exInt from
    /// each source entry.
    /// </summary>
    private void CopyReferenceList(List<EventReference> source, out List<EventReference> target)
    {
        target = new List<EventReference>(source.Count);
        for (int i = 0; i < source.Count; i++)
        {
            target.Add(new EventReference());
            target[i].action = source[i].action;
            target[i].id = source[i].id;
            target[i].exInt = source[i].exInt;
        }
    }
}
