/*
 * Save record of a LogicAudioClip's name, tile id, volume, clip and range; its defaults are no
 * tile (-1) and no range (-1).
 */
using UnityEngine;

public class LogicAudioClipData
{
    public string n;
    public int tID;
    public float volume;
    public LogicAudioSFX clip;
    public float range;

    public LogicAudioClipData()
    {
        n = string.Empty;
        tID = -1;
        volume = 1f;
        clip = LogicAudioSFX.Horns;
        range = -1f;
    }

    public LogicAudioClipData(LogicAudioClip audioClip)
    {
        n = audioClip.customName;
        tID = audioClip._tile._ID;
        volume = audioClip.volume;
        clip = audioClip.clip;
        range = audioClip.currentRange;
    }

    /// <summary>
    /// Copies name, volume, clip and range back onto the clip; tID is not applied here.
    /// </summary>
    public void GetAudioClipFromData(ref LogicAudioClip ac)
    {
        ac.customName = n;
        ac.volume = volume;
        ac.clip = clip;
        ac.currentRange = range;
    }
}
