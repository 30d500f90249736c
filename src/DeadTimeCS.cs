/*
 * Destroys its object after deadTime seconds and dims the optional light during the last second.
 */
using UnityEngine;
using System.Collections;

public class DeadTimeCS : MonoBehaviour
{
    public float deadTime = 3f;
    public Light _light;
    private float intensityStep;

    private IEnumerator Start()
    {
        if (_light != null)
        {
            // The step is the light's intensity times the first frame's deltaTime, so each frame
            // removes a fixed amount; for example, intensity 2 at 0.02 s gives 0.04 per frame.
            intensityStep = _light.intensity * Time.deltaTime;
        }
        while (deadTime > 0)
        {
            deadTime -= Time.deltaTime;
            if (intensityStep > 0 && deadTime <= 1)
            {
                _light.intensity -= intensityStep;
            }
            yield return null;
        }
        Destroy(gameObject);
        yield return null;
    }
}
