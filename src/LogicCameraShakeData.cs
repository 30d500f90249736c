/*
 * Holds a camera shake's saved fields and copies them to and from a LogicCameraShake; magnitude is
 * kept as the enum's integer, and radius -1 means no radius.
 */
using UnityEngine;

public class LogicCameraShakeData
{
    public int tID;
    public string n;
    
    public float radius;
    public int mag;
    public LogicCameraShakeData()
    {
        n = string.Empty;
        tID = -1;
        radius = -1f;
        mag = 1;
    }
    
    public LogicCameraShakeData(LogicCameraShake cameraShake)
    {
        n = cameraShake.customName;
        tID = cameraShake._tile._ID;
        radius = cameraShake.currentRadius;
        mag = (int)cameraShake.currentMagnitude;
    }
    
    public void GetCameraShakeFromData(ref LogicCameraShake cs)
    {
        cs.customName = n;
        cs.currentRadius = radius;
        cs.currentMagnitude = (CameraShakeMagnitude)mag;
    }
}
