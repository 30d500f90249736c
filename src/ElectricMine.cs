/*
 * Networked mine that pulses electricity on a timer. On the owning client, Start gathers enemies
 * already inside the trigger radius, or notes a dragon there, and pulses at once; OnTriggerEnter
 * adds enemies that arrive later. Every client emits pulse particles every detonateFrequency
 * seconds, but only the owner deals damage: it hits the dragon if one was found, or else each
 * listed enemy, with damage plus a lightning effect. The owner destroys the mine over the network
 * after lifetime seconds or when edit mode is entered.
 */
using UnityEngine;
using System.Collections.Generic;

public class ElectricMine : MonoBehaviour
{
    public PhotonView _pview;
    public float lifetime = 10f;
    public CharController owner;
    public SphereCollider trigger;
    public LayerMask enemyMask = 1 << 11;
    public ParticleSystem electricPulse;
    public float detonateFrequency = 0.5f;
    public float damageMultiplier = 0.8f;
    public float knockbackMultiplier = 0.2f;
    public List<EnemyController> nearbyEnemies = new List<EnemyController>();
    private float lifeLeft = 5f;
    private float detonateTick;
    private bool inRangeOfDragon;

    private void OnEnable()
    {
        if (LevelManager.inst != null)
        {
            // Subscribes only when a LevelManager exists; OnDisable checks the same condition, so
            // subscribe and unsubscribe stay paired.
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
        PhotonNetwork.Destroy(_pview);
    }

    private void Start()
    {
        lifeLeft = lifetime;
        if (_pview.isMine)
        {
            // Probes the radius directly so enemies already inside count for the first pulse.
            // Dragon detection happens only here, not in OnTriggerEnter.
            Collider[] colliders = Physics.OverlapSphere(transform.position, trigger.radius, enemyMask);
            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i].gameObject.CompareTag("Enemy"))
                {
                    EnemyController ec = colliders[i].GetComponent<EnemyController>();
                    if (ec != null && !nearbyEnemies.Contains(ec))
                    {
                        nearbyEnemies.Add(ec);
                    }
                }else if (colliders[i].gameObject.CompareTag("Dragon"))
                {
                    inRangeOfDragon = true;
                }
            }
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
            EnemyController ec = other.GetComponent<EnemyController>();
            if (ec != null && !nearbyEnemies.Contains(ec))
            {
                nearbyEnemies.Add(ec);
            }
        }
    }

    private void Update()
    {
        // detonateTick starts at 0 and pulses only below zero, so the first timed pulse comes on
        // the second frame; on the owner this follows the pulse from Start.
        if (detonateTick < 0f)
        {
            Detonate();
            detonateTick = detonateFrequency;
        }else
        {
            detonateTick -= Time.deltaTime;
        }

        if (!_pview.isMine)
        {
            return;
        }

        lifeLeft -= Time.deltaTime;
        if (lifeLeft < 0)
        {
            PhotonNetwork.Destroy(_pview);
        }
    }

    private void Detonate()
    {
        electricPulse.Emit(25);

        if (!_pview.isMine)
        {
            return;
        }

        // A dragon in range replaces enemy damage entirely, and the enemy list is skipped.
        if (inRangeOfDragon)
        {
            owner.TriggerDragonDamage(1f);
        }else
        {
            for (int i = 0; i < nearbyEnemies.Count; i++)
            {
                // Nothing is ever removed from the list, so destroyed enemies stay in it; Unity's
                // null check skips them.
                if (nearbyEnemies[i] != null)
                {
                    owner.TriggerDamage(nearbyEnemies[i], damageMultiplier, knockbackMultiplier, true, true);
                    nearbyEnemies[i].AddEffect(new Effect(2f, EffectType.Lightning, owner.GetDamageAmount() * 0.5f));
                }
            }
        }
    }
}
