/*
 * Extra explosion piece that may destroy itself after killTime, plays one random clip with a last
 * argument between 1 and 1.3, and fades its light by 6 per second, clamped to 0 to 5.
 */
using UnityEngine;

public class ExplodeSecondary : MonoBehaviour
{
    public float killTime;
    public Light theLight;
    public AudioClip[] _clip;
    private void Awake()
    {
        if (killTime > 0)
        {
            Destroy(gameObject, killTime);
        }
        if (_clip != null && _clip.Length > 0)
        {
            SoundManager.inst.PlayProximityClipAtPos(_clip[UnityEngine.Random.Range(0, _clip.Length)], transform.position, 1f, 1f - UnityEngine.Random.Range(-0.3f, 0));
        }
    }

    private void Update()
    {
        if (theLight != null)
        {
            theLight.intensity = Mathf.Clamp(theLight.intensity - Time.deltaTime * 6, 0, 5);
        }
    }
}
