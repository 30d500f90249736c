/*
 * A stationary enemy that acts as a spawner. Setup copies the parent spawner's two chosen enemy
 * types and its allowed difficulties. Each frame, the owning client spawns one random type at a
 * random spawn point and allowed difficulty, aimed at the current target, once the spawn timer has
 * passed and its live spawns are under the cap. It ignores physics forces. Its death shakes the
 * local players' cameras and fires the parent's onKilled events, optionally after a one-second
 * delay that can place an effect object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EC_StaticSpawner : EnemyController
{
    public List<EnemyController> enemies = new List<EnemyController>();

    public List<int> difficulties = new List<int>();

    public int debugCharacterCount = 1;

    private float nextSpawn;

    public Transform[] spawnPositions;

    public int additionSpawnCap
    {
        get
        {
            // Adds three slots for each character beyond the first, clamped to 0 through 10. One
            // character gives 0, two give 3, four give 9, and five or more give 10.
            return Mathf.Clamp(3 * (LevelManager.inst._characters.Count - 1), 0, 10);
        }
    }

    public bool delayDeath;

    public GameObject delayObject;

    private bool delaying;

    private bool delayed;

    public override EC_StaticSpawner StaticSummoner
    {
        get
        {
            return this;
        }
    }

    public override void SetupEnemy()
    {
        // Behaviour data is replaced with a fresh instance at difficulty 0 before the base setup
        // runs. The spawner's display is created hidden and inactive.
        behaviourData = new EnemyBehaviourData();
        behaviourData.difficulty = 0;
        enemyDisplay = UIManager.inst.DeployEnemySpawnerDisplay(this);
        if (!isSummoned && parentMarker != null)
        {
            enemyDisplay.UpdateGameName(parentMarker.enemyGameName);
        }
        enemyDisplay.ToggleDisplay(false);
        enemyDisplay.gameObject.SetActive(false);
        base.SetupEnemy();
        // If both chosen indices point at the same non-null entry, it is added twice, which
        // doubles its odds in the random pick.
        if (parentSpawner.availableEnemies[parentSpawner.chosenEnemy1] != null)
        {
            enemies.Add(parentSpawner.availableEnemies[parentSpawner.chosenEnemy1]);
        }
        if (parentSpawner.availableEnemies[parentSpawner.chosenEnemy2] != null)
        {
            enemies.Add(parentSpawner.availableEnemies[parentSpawner.chosenEnemy2]);
        }
        difficulties = new List<int>();
        // Easy, normal and hard are stored as -1, 0 and 1. These are the difficulty values later
        // passed to SpawnEnemy.
        if (parentSpawner.allowEasy)
        {
            difficulties.Add(-1);
        }
        if (parentSpawner.allowNormal)
        {
            difficulties.Add(0);
        }
        if (parentSpawner.allowHard)
        {
            difficulties.Add(1);
        }
    }

    protected override void LateUpdate()
    {
        if (parentSpawner == null)
        {
            return;
        }
        if (!_pview.isMine)
        {
            return;
        }
        // nextSpawn moves forward only when every condition holds. With spawnFrequency 4 and
        // spawnCap 2 with two characters (2 + 3), the spawner tries at most every four seconds and
        // stops while five of its spawns are alive.
        if (targetController != null && Time.time > nextSpawn && spawnedEnemies.Count < parentSpawner.spawnCap + additionSpawnCap)
        {
            nextSpawn = Time.time + parentSpawner.spawnFrequency;
            UpdateLineOfSight(true);
            // The target is checked again after the line-of-sight refresh, so a spawn happens only
            // if a target is still set.
            if (targetController != null)
            {
                // The same random index supplies both position and rotation, so each spawn uses
                // one spawn point's full pose.
                int index = Random.Range(0, spawnPositions.Length);
                int difficulty = difficulties[Random.Range(0, difficulties.Count)];
                EnemyController ec = SpawnEnemy(enemies[Random.Range(0, enemies.Count)], spawnPositions[index].position, spawnPositions[index].eulerAngles, true, difficulty, targetController);
            }
        }
    }

    public override void ApplyPhysicsForce(Vector3 direction, float magnitude, ForceMode forceMode)
    {
    }

    public override void KillUnit()
    {
        // The camera shake is skipped on the call that finishes a delayed death, because the first
        // call has already set delaying and shaken the cameras.
        if(!delaying)
        {
            for (int i = 0; i < GM.theCharacters.Count; i++)
            {
                if (GM.theCharacters[i].controller != null && GM.theCharacters[i].controller._pview.isMine)
                {
                    CameraManager.inst.ShakeCamera(GM.theCharacters[i].cameraID, 0, 0.3f, 1);
                }
            }
        }
        // Without delayDeath the kill is immediate. With it, the first call starts DelayDeath,
        // further calls return while it waits, and the call made from DelayDeath, with delayed
        // set, runs the base kill.
        if (!delayDeath || delayed)
        {
            if (parentSpawner != null && _pview.isMine && !delayed)
            {
                EventReceiver.FireEvents(parentSpawner.onKilled, parentSpawner.gameObject, parentSpawner._prop.tile._ID, false);
            }
            base.KillUnit();
        }
        else
        {
            if (delaying)
            {
                return;
            }
            StartCoroutine(DelayDeath());
        }
    }

    private System.Collections.IEnumerator DelayDeath()
    {
        delaying = true;
        if (delayObject != null)
        {
            GameObject delayGO = Instantiate(delayObject, _transform.position, _transform.rotation) as GameObject;
        }
        // The one-second wait runs after the optional delay object has been created at the
        // spawner's pose.
        yield return new WaitForSeconds(1f);
        if (parentSpawner != null && _pview.isMine)
        {
            // This fires onKilled before the follow-up KillUnit, which then does not fire it
            // again.
            EventReceiver.FireEvents(parentSpawner.onKilled, parentSpawner.gameObject, parentSpawner._prop.tile._ID, false);
        }
        delayed = true;
        KillUnit();
    }
}
