/*
 * Base trigger receiver, reporting runtime ID -1 and ignoring every event unless a subclass
 * overrides it.
 */
using UnityEngine;

public class TriggerReciever : MonoBehaviour
{
    public virtual int runtimeId { get { return -1; } }
    public LevelTrigger connectedTrigger;
    public string[] availableEvents;

    public virtual void ProcessTrigger(LevelTrigger source, string eventId) { }
}
