/*
 * Spawned effect that removes itself after lifeTime seconds or on any level load, plays its sound
 * at the user's sound volume, turns off its collider halfway and fades its light over the final
 * second.
 */
using System;
using System.Collections;
using UnityEngine;

public class EffectDestroyer : MonoBehaviour
{
    public Collider collider;
    public AudioSource audioFX;
    public Light _light;
    public float lifeTime = 5f;
    private float intensityStep;

    public EffectDestroyer()
    {
    }


    /// <summary>
    /// Only in play mode, so the effect never survives into a newly loaded level.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        if (UnityEngine.Application.isPlaying)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }

    private void Start()
    {
        if (UnityEngine.Application.isPlaying)
        {
            UnityEngine.Object.Destroy(base.gameObject, this.lifeTime);
        }
        if ((this.audioFX != null) && (this.audioFX.clip != null))
        {
            this.audioFX.volume = UserManager.master.s.volumeSound;
            this.audioFX.Play();
        }
        if (this.collider != null)
        {
            base.StartCoroutine(this.DisableCollider());
        }
        if (this._light != null)
        {
            base.StartCoroutine(this.ProcessLight());
        }
    }

    private IEnumerator ProcessLight()
    {
        float remaining = this.lifeTime;
        if (this._light != null)
        {
            // The step uses only the first frame's deltaTime, so intensity 2 at 0.02s gives 0.04
            // per frame, and 50 frames in the last second remove all 2.
            this.intensityStep = this._light.intensity * Time.deltaTime;
        }
        while (remaining > 0f)
        {
            remaining -= Time.deltaTime;
            if ((this.intensityStep > 0f) && (remaining <= 1f))
            {
                this._light.intensity -= this.intensityStep;
            }
            yield return null;
        }
        // Destroys independently of the timed Destroy scheduled in Start.
        UnityEngine.Object.Destroy(base.gameObject);
        yield return null;
    }

    private IEnumerator DisableCollider()
    {
        // With the default lifeTime of 5, this is 2.5 seconds.
        yield return new WaitForSeconds(this.lifeTime * 0.5f);
        this.collider.enabled = false;
    }

    private void OnDestroy()
    {
    }
}
