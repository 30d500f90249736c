/*
 * Expanding wave that travels forward at speed, grows by scaleSpeed per second on each axis,
 * lowers its material's _BumpAmt and destroys itself after time seconds. Each enemy it touches
 * takes damage once; when a dragon exists, the dragon is hit on every touch instead. On destroy it
 * unparents its emitter and detach transform, so those outlive the wave.
 */
using UnityEngine;
using System.Collections.Generic;

public class HeatWaveEffect : MonoBehaviour
{
    public CharController owner;
    public Transform _transform;
    public Renderer _effectmaterial;
    public ParticleEmitter _emitter;
    public Transform _detachTransform;
    public float time = 2f;
    public float speed = 5f;
    public float scaleSpeed = 2f;
    public Vector3 startSize = new Vector3(0.2f, 0.2f, 0.2f);

    private float distortion = 128f;
    public List<Collider> hitColliders = new List<Collider>();

    private void Start()
    {
        _transform.localScale = startSize;
        Destroy(gameObject, time);
    }

    private void Update()
    {
        // _transform.forward is already in world space, hence Space.World; the wave moves speed
        // units per second.
        _transform.Translate(_transform.forward * Time.deltaTime * speed, Space.World);

        startSize.x += Time.deltaTime * scaleSpeed;
        startSize.y += Time.deltaTime * scaleSpeed;
        startSize.z += Time.deltaTime * scaleSpeed;
        _transform.localScale = startSize;

        _effectmaterial.material.SetFloat("_BumpAmt", distortion);
        // Starts at 128 and drops by 1 per second, so over the default 2 s lifetime it only
        // reaches 126.
        distortion = Mathf.Clamp(distortion - Time.deltaTime, 0, 128);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (DragonController.inst == null)
        {
            // hitColliders makes each collider count once, non-enemies included; the dragon branch
            // has no such check, so each new touch hits again.
            if (!hitColliders.Contains(other))
            {
                EnemyController ec = other.GetComponent<EnemyController>();
                if (ec != null)
                {
                    owner.TriggerDamage(ec, 4f, 4f, true, false);
                }
                hitColliders.Add(other);
            }
        }else if (other.gameObject.CompareTag("Dragon"))
        {
            owner.TriggerDragonDamage(1.8f);
        }
    }

    private void OnDestroy()
    {
        _emitter.transform.parent = null;
        _emitter.emit = false;
        if (_detachTransform != null)
        {
            _detachTransform.parent = null;
        }
    }
}
