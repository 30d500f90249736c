/*
 * Runs a laser beam trap that switches on and off at a per-trap randomised interval and damages
 * the characters standing in its beam. Entering gameplay measures the beam by raycasting from the
 * origin point, sizes the trigger collider and line renderer to that length, and randomly picks a
 * starting state. Update then counts down the toggle timer and applies damage. OnTriggerEnter and
 * OnTriggerExit maintain the list of characters that Update damages.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrapLaser : TrapBase
{
    public LayerMask laserSizeMask = 1 << 9;
    public LayerMask characterMask = 1 << 14;

    public float maxLaserDistance = 4;
    public float laserFrequency = 3f;
    public float randomOffsetFrequency = 1f;

    private Vector3 endPoint = Vector3.zero;

    public bool laserActive;
    private List<CharController> charactersInRange = new List<CharController>();
    private float lastDamage;

    private float laserTickRate;
    private float nextTick;
    private float laserLength;

    public BoxCollider laserCollider;
    public Transform laserOriginPoint;

    public LineRenderer laserRenderer;

    public void OnEnterCraft()
    {
        ToggleLaser(false);
    }

    public void OnEnterGameplay()
    {
        endPoint = Vector3.zero;
        laserLength = maxLaserDistance;
        RaycastHit hit;
        // The beam runs backwards along -forward; a hit on laserSizeMask within maxLaserDistance
        // cuts it short, otherwise it runs the full distance.
        if (Physics.Raycast(laserOriginPoint.position, -transform.forward, out hit, maxLaserDistance, laserSizeMask))
        {
            endPoint = hit.point;
            laserLength = hit.distance;
        }
        else
        {
            endPoint = laserOriginPoint.position + -transform.forward * maxLaserDistance;
        }

        Debug.Log("Distance for laser: " + laserLength);

        // The period is fixed once per gameplay entry, e.g. frequency 3 with offset 1 gives a
        // value anywhere from 2 to 4 seconds, reused for every later toggle.
        laserTickRate = laserFrequency + Random.Range(-randomOffsetFrequency, randomOffsetFrequency);
        nextTick = laserTickRate;

        // Centring at half the length on local y makes the box span 0..length, e.g. length 4 gives
        // centre y 2 and size y 4.
        laserCollider.center = new Vector3(0, laserLength * 0.5f);
        laserCollider.size = new Vector3(laserCollider.size.x, laserLength, laserCollider.size.z);

        laserRenderer.SetPosition(0, laserOriginPoint.position);
        laserRenderer.SetPosition(1, endPoint);

        // The integer Range excludes 100, so 49 of the 100 values (51..99) start the laser on.
        ToggleLaser((Random.Range(0, 100) > 50));
    }

    public override void SpringTrap()
    {
    }

    public void Update()
    {
        // Update is skipped only when a LevelManager exists and is not in Test mode; with no
        // LevelManager the trap still runs.
        if (LevelManager.inst != null && LevelManager.inst.currentEditMode != EditModes.Test)
            return;
        
        nextTick -= Time.deltaTime;

        if (nextTick < 0)
        {
            ToggleLaser(!laserActive);
            // The timer resets to the full period, discarding any overshoot below zero.
            nextTick = laserTickRate;
        }

        // Damage fires at most once per damageFrequency while on; damageAmount scales starting
        // health, e.g. 100 health times 0.1 deals 10.
        if (laserActive && Time.time > lastDamage + damageFrequency)
        {
            lastDamage = Time.time;
            int i = 0;
            for(i = 0; i < charactersInRange.Count; i++)
            {
                charactersInRange[i].DamageCharacter((float)charactersInRange[i].startHealth * damageAmount);
            }
        }
    }

    protected override void OnTriggerEnter(Collider trigger)
    {
        Debug.Log("Enter!");
        if (trigger.gameObject.CompareTag("Player"))
        {
            CharController cc = trigger.GetComponent<CharController>();
            // The Contains check keeps each controller listed once even if it enters again before
            // exiting.
            if (cc != null && !charactersInRange.Contains(cc))
                charactersInRange.Add(cc);
        }
    }

    protected override void OnTriggerExit(Collider trigger)
    {
        Debug.Log("Exit!");
        if (trigger.gameObject.CompareTag("Player"))
        {
            CharController cc = trigger.GetComponent<CharController>();
            if (cc != null && charactersInRange.Contains(cc))
                charactersInRange.Remove(cc);
        }
    }

    public void ToggleLaser(bool state)
    {
        // laserActive still changes when no renderer is assigned, so damage works without visuals.
        if(laserRenderer != null)
            laserRenderer.enabled = state;
        laserActive = state;
    }

    void PopulatePlayerList()
    {
        charactersInRange.Clear();

        RaycastHit[] hit = Physics.RaycastAll(laserOriginPoint.position, -transform.forward, laserLength, characterMask);
        for (int i = 0; i < hit.Length; i++)
        {
            CharController cc = hit[i].collider.GetComponent<CharController>();
            if (cc != null)
            {
                charactersInRange.Add(cc);
            }
        }
    }
}
