/*
 * Acts as a trigger receiver that reports its marker's tile ID as its runtime ID, accepts the
 * Spawn event without further action, and logs an error for any other event.
 */
using UnityEngine;

public class TriggerReceiver_EnemyMarker : TriggerReciever
{
    public override int runtimeId
    {
        // Requires marker and its tile to be assigned before it is read.
        get { return marker.tile._ID; }
    }

    public EnemyMarker marker;

    public override void ProcessTrigger(LevelTrigger source, string eventId)
    {
        switch (eventId)
        {
            case "Spawn":
                break;
            default:
                Debug.LogError("Could not process event " + eventId);
                break;
        }
    }
}
