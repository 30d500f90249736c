using UnityEngine;

public class TailControl : MonoBehaviour
{
    public Transform[] controls;
    Transform _transform;
    public Vector3 startAngle;

// Use this for initialization
void Awake () 
{
    _transform = transform;
    // The pose at wake-up is the base that every frame's offset is added to, so rotations set
    // later in the editor are not kept.
    startAngle = _transform.localEulerAngles;
}
// Update is called once per frame
void Update () 
{
    Vector3 endangle = Vector3.zero;
    foreach(Transform t in controls)
    {
        // Euler components come back in 0 to 360, so summing two parts at 350 and 20 gives 370
        // rather than 10.
        endangle = endangle + t.localEulerAngles; 
    }
    _transform.localEulerAngles = startAngle + endangle;
} 
}
