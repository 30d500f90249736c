/*
 * Networked proximity mine with a countdown. On the owning client, Start adds a countdown slider
 * to the UI and detonates at once if an enemy is already inside the trigger radius; afterwards an
 * entering enemy or the timer running out detonates it. Detonate acts only on the owner: it drops
 * the mine from the owner's list and tells other clients to play effect, sound and a
 * distance-scaled shake through Network_Detonate. It then applies damage through the owner and
 * destroys the networked object. Every client pulses the light.
 */
using UnityEngine;

public class FireMine : MonoBehaviour
{
    public PhotonView _pview;
    public float lifetime = 5f;
    public SphereCollider trigger;
    public LayerMask enemyMask = 1 << 11;
    public GameObject explosionEffect;
    public Light _light;
    public CharController owner;
    public GameObject sliderDisplayPrefab;
    public Transform uiRoot;

    private UISliderDisplay deployedDisplay;
    private float lifeLeft = 5f;
    private bool detonated;

    private void OnEnable()
    {
        if (LevelManager.inst != null)
        {
            LevelManager.onEnteredEditMode += OnEnteredTest;
        }
    }

    private void OnDisable()
    {
        if (LevelManager.inst != null)
        {
            LevelManager.onEnteredEditMode -= OnEnteredTest;
        }
    }

    private void OnEnteredTest()
    {
        // The slider lives under the UI anchor, not under the mine, so it has to be destroyed
        // separately.
        if (deployedDisplay != null)
        {
            Destroy(deployedDisplay.transform.parent.gameObject);
        }

        PhotonNetwork.Destroy(_pview);
    }

    private void Start()
    {
        lifeLeft = lifetime;
        if (_pview.isMine)
        {
            if (sliderDisplayPrefab != null)
            {
                GameObject newDisplay = NGUITools.AddChild(UIManager.inst.enemyDisplayAnchor.gameObject, sliderDisplayPrefab.gameObject);
                // The slider component sits on the first child of the spawned object; that object,
                // its parent, is what later gets destroyed.
                UISliderDisplay barClone = newDisplay.transform.GetChild(0).GetComponent<UISliderDisplay>();
                barClone.attachedObject = uiRoot;
                deployedDisplay = barClone;
            }

            Collider[] colliders = Physics.OverlapSphere(transform.position, trigger.radius, enemyMask);
            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i].gameObject.CompareTag("Enemy"))
                {
                    Detonate();
                    return;
                }
            }
        }
    }

    private void Update()
    {
        if (_light != null)
        {
            // Intensity swings between 1 and 2, taking one second each way.
            _light.intensity = 1 + Mathf.PingPong(Time.time, 1);
        }

        if (!_pview.isMine)
        {
            return;
        }

        if (deployedDisplay != null)
        {
            // Shows the fraction of life remaining, from 1 at spawn down to 0; for example, 2.5 s
            // left of 5 shows 0.5.
            deployedDisplay.UpdateSlider(lifeLeft/lifetime);
        }

        lifeLeft -= Time.deltaTime;
        if (lifeLeft < 0)
        {
            Detonate();
        }

    }

    private void OnTriggerEnter(Collider other)
    {
        if (!_pview.isMine)
        {
            return;
        }
        if (other.gameObject.CompareTag("Enemy"))
        {
            Detonate();
        }
    }

    public void Detonate()
    {
        // Several paths can call Detonate; the flag lets only the first one act. Non-owners set it
        // and then return.
        if (detonated)
        {
            return;
        }
        detonated = true;

        if (!_pview.isMine)
        {
            return;
        }

        if (owner.spawnedFireMines.Contains(this))
        {
            owner.spawnedFireMines.Remove(this);
        }

        if (NM.inst.isOnlineGame && !NM.inst.inTransition)
        {
            if (_pview.isMine)
            {
                _pview.RPC("Network_Detonate", PhotonTargets.Others);
            }
        }

        if (explosionEffect != null)
        {
            Instantiate(explosionEffect, transform.position, explosionEffect.transform.rotation);
        }

        if (deployedDisplay != null)
        {
            Destroy(deployedDisplay.transform.parent.gameObject);
        }

        // Damage is dealt only here on the owner; remote clients get only the effect, sound and
        // shake.
        owner.ProcessFireMineDamage(transform.position, true);

        PhotonNetwork.Destroy(_pview);
        SoundManager.inst.PlaySFXat(SFX.Pound, transform.position,1f);
        // Shake falls linearly with distance from the owner: 0 m gives a scale of 1, 2 m gives 0.6
        // (amplitude 0.12), and 5 m or more gives 0.
        float torumentScale = (5f - Mathf.Clamp(Vector3.Distance(transform.position, owner._transform.position), 0, 5f))/5f;
        CameraManager.inst.ShakeCamera(owner.rpgCharacter.cameraID, 0, 0.2f * torumentScale, 0.6f);
    }

    [RPC]
    public void Network_Detonate()
    {
        if (explosionEffect != null)
        {
            Instantiate(explosionEffect, transform.position, explosionEffect.transform.rotation);
        }
        SoundManager.inst.PlaySFXat(SFX.Pound, transform.position, 1f);

        if (GM.theCharacter != null && GM.theCharacter.controller != null && GM.theCharacter.controller._transform != null)
        {
            // Uses the same falloff, measured from the local player's character, with camera id 0.
            float torumentScale = (5f - Mathf.Clamp(Vector3.Distance(transform.position, GM.theCharacter.controller._transform.position), 0, 5f)) / 5f;
            CameraManager.inst.ShakeCamera(0, 0, 0.2f * torumentScale, 0.6f);
        }
    }
}
