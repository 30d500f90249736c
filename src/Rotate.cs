using UnityEngine;

public class Rotate : MonoBehaviour
{
    public bool activate;
    public float variable = 10.0f;

    // Update is called once per frame
    void Update ()
    {
        if (activate)
        {
            // Turns variable degrees per frame about local X, so speed follows frame rate.
            transform.Rotate(Vector3.right * variable);
        }
    }
}
