/*
 * An enemy that keeps its distance and summons copies of enemyPrefab near the players, and hits
 * with a timed close attack when its target comes within melee range. When its target is valid and
 * nothing blocks it, LateUpdate replaces the base behaviour. Beyond melee range, it searches each
 * character's surroundings for a free tile, runs SummonEnemy on the owner, and mirrors the visuals
 * to other clients through the Network_SummonEnemy RPC. In melee range, it faces the target and
 * attacks after a dwell time. In any other case the base update runs.
 */
using System.Collections;
using UnityEngine;

public class EC_Summoner : EnemyController
{
    [InspectorNote("Summoner", "Summons a specific enemy at certain intervals")]
    public bool noteSummoner;

    public EnemyController enemyPrefab;

    private float lastSummon;

    public float minSummonFrequency = 5f;

    public GameObject localSummoningEffect;

    public GameObject targetSummoningEffect;

    protected int anim_summon = Animator.StringToHash("Base Layer.Summon");

    protected int anim_closeAttack = Animator.StringToHash("Base Layer.Attack");

    public float attackRange = 0.5f;

    public float timeBeforeMeleeAttack = 1f;

    private float timeinMeleeRange;

    private bool repositioning;

    protected override void LateUpdate()
    {
        if (GM.isQuitting)
        {
            return;
        }
        if (LevelManager.inst == null)
        {
            return;
        }
        if (LevelManager.inst.gameOver)
        {
            if (_animator.enabled)
            {
                _animator.enabled = false;
            }
            return;
        }
        ProcessDots();
        ProcessEffects(false);
        ProcessMutators();
        CheckHeightDeath();
        UpdateLineOfSight(false);
        // The custom logic needs the owning client, a non-idle state, a target that is not
        // stealthed, and no climb, input block, freeze, shock, stun or forced walk. Failing any of
        // these falls through to base.LateUpdate.
        if (targetController != null && CurrentAIState != EnemyStates.Idle && _pview.isMine && !highClimbing && !blockInput && !frozen && !electrocuted && !stunned && !targetController.isStealthed && CurrentAIState != EnemyStates.ForceWalkTo)
        {
            moved = false;
            ProcessTraps();
            if (targetController != null && !highClimbing && !blockInput)
            {
                rangeFromTarget = Vector3.Distance(_transform.position, targetController._transform.position);
                targetDistanceFromPathEnd = Vector3.Distance(currentTarget, targetController._transform.position);
            }
            if (rangeFromTarget > meleeAttackRange)
            {
                // A summon pass needs more than minSummonFrequency seconds since lastSummon and
                // fewer live spawns than actualMaxSpawnedEnemies.
                if (!(Time.time > lastSummon + minSummonFrequency) || spawnedEnemies.Count >= actualMaxSpawnedEnemies)
                {
                    return;
                }
                bool playLook = false;
                for (int j = 0; j < LevelManager.inst._characters.Count; j++)
                {
                    Collider[] tiles = Physics.OverlapSphere(LevelManager.inst._characters[j]._transform.position, 3f, tileMask);
                    // The scan starts at a random tile and wraps, and the index is advanced before
                    // use. With 4 tiles and a start of 3, the order tried is 0, 1, 2, 3.
                    int startIndex = Random.Range(0, tiles.Length);
                    if (tiles.Length <= 0)
                    {
                        continue;
                    }
                    bool spawned = false;
                    for (int i = 0; i < tiles.Length; i++)
                    {
                        if (spawned)
                        {
                            break;
                        }
                        startIndex++;
                        if (startIndex >= tiles.Length)
                        {
                            startIndex = 0;
                        }
                        Tile t = tiles[startIndex].GetComponent<Tile>();
                        // A tile qualifies only if it has no prop, lies more than half a unit from
                        // the summoner, and has exactly the same top height as the character's
                        // current tile. It also needs a clear line on tileMask to the character's
                        // collider centre and both summoning effects to be assigned.
                        if (t != null && !t._blockedByProp && Vector3.Distance(_transform.position, t._centerTop) > 0.5f && LevelManager.inst._characters[j].currentTile != null && LevelManager.inst._characters[j].currentTile._centerTop.y == t._centerTop.y)
                        {
                            if (!Physics.Linecast(t._centerTop, LevelManager.inst._characters[j]._collider.bounds.center, tileMask) && targetSummoningEffect != null && localSummoningEffect != null)
                            {
                                Vector3 pos = t._centerTop;
                                // The look point takes the summoner's own height, so turning
                                // toward it stays level.
                                pos.y = _transform.position.y;
                                // Only the first summon in a pass turns the summoner and plays the
                                // summon animation. Each character gets at most one tile, so two
                                // characters can produce two summons in the same pass.
                                StartCoroutine(SummonEnemy(pos, t, !playLook));
                                playLook = true;
                                spawned = true;
                            }
                        }
                    }
                }
                // A pass that finds no tile sets lastSummon back by a quarter period, so the retry
                // comes sooner. With minSummonFrequency 5, the next attempt comes after 3.75
                // seconds instead of 5.
                if (playLook)
                {
                    lastSummon = Time.time;
                }
                else
                {
                    lastSummon = Time.time - minSummonFrequency * 0.25f;
                }
            }
            else
            {
                // Melee dwell time builds up across frames and is reset only when an attack
                // starts, not when the target leaves range. With timeBeforeMeleeAttack 1, the
                // summoner strikes about once per second while the target stays close.
                timeinMeleeRange += Time.deltaTime;
                Vector3 pos2 = targetController._transform.position;
                pos2.y = _transform.position.y;
                _transform.LookAt(pos2);
                if (timeinMeleeRange > timeBeforeMeleeAttack)
                {
                    timeinMeleeRange = 0;
                    StartAttack();
                }
            }
        }
        else
        {
            base.LateUpdate();
        }
    }

    [RPC]
    private IEnumerator Network_SummonEnemy(int tile, bool primary)
    {
        if (MeshBuilder.inst._tiles.Count <= tile)
        {
            yield break;
        }
        Vector3 spawnPos = MeshBuilder.inst._tiles[tile]._centerTop;
        Vector3 look = spawnPos;
        // The look target keeps the tile's own height, while the effect position is lowered or
        // raised to the summoner's height.
        spawnPos.y = _transform.position.y;
        if (primary)
        {
            _transform.LookAt(look);
            _animator.CrossFade(anim_summon, 0.2f);
        }
        yield return new WaitForSeconds(0.5f);
        GameObject go = null;
        if (GM.inst.state == GameState.Game || GM.inst.state == GameState.Test)
        {
            go = Instantiate(localSummoningEffect, _transform.position + new Vector3(0f, 0.1f, 0f), localSummoningEffect.transform.rotation) as GameObject;
            if (go != null)
            {
                LevelManager.inst.AddPlayOnlyGameObject(go);
            }
        }
        yield return new WaitForSeconds(0.35f);
        if (GM.inst.state == GameState.Game || GM.inst.state == GameState.Test)
        {
            go = Instantiate(targetSummoningEffect, spawnPos + new Vector3(0f, 0.1f, 0f), targetSummoningEffect.transform.rotation) as GameObject;
            if (go != null)
            {
                LevelManager.inst.AddPlayOnlyGameObject(go);
            }
        }
    }

    private IEnumerator SummonEnemy(Vector3 look, Tile t, bool primary)
    {
        Vector3 spawnPos = t._centerTop;
        if (primary)
        {
            _transform.LookAt(look);
            _animator.CrossFade(anim_summon, 0.2f);
        }
        if (NM.inst.isOnlineGame && !NM.inst.inTransition)
        {
            _pview.RPC("Network_SummonEnemy", PhotonTargets.Others, t._ID, primary);
        }
        yield return new WaitForSeconds(0.5f);
        GameObject go = Instantiate(localSummoningEffect, _transform.position + new Vector3(0f, 0.1f, 0f), localSummoningEffect.transform.rotation) as GameObject;
        if (go != null)
        {
            LevelManager.inst.AddPlayOnlyGameObject(go);
        }
        yield return new WaitForSeconds(0.75f);
        go = Instantiate(targetSummoningEffect, spawnPos + new Vector3(0f, 0.1f, 0f), targetSummoningEffect.transform.rotation) as GameObject;
        if (go != null)
        {
            LevelManager.inst.AddPlayOnlyGameObject(go);
        }
        yield return new WaitForSeconds(1f);
        SpawnEnemy(enemyPrefab, spawnPos, new Vector3(0f, Random.Range(0f, 360f), 0f), false, difficulty, null);
        // Half the time the summoner then repositions. It temporarily faces the target on the
        // horizontal plane, requests a flee path using a point one unit to its left or right, and
        // restores its rotation, so the facing affects only that point.
        if (Random.Range(0, 100) < 50)
        {
            SwitchAIState(EnemyStates.ForceWalkTo);
            Quaternion old = _transform.rotation;
            _transform.LookAt(new Vector3(targetController._transform.position.x, _transform.position.y, targetController._transform.position.z));
            GetFleePath((Random.Range(0f, 100f) < 50f) ? (_transform.position + _transform.right) : (_transform.position - _transform.right), 5f, 2f);
            _transform.rotation = old;
        }
    }

    public override void StartAttack()
    {
        nextAttackTime = Time.time + actualAttackSpeed;
        if (GM.CanSFX() && _audioAttack != null && _audioAttack.clip != null)
        {
            // Volume follows distance to the first player, or to the nearer of two in split
            // screen, divided by 3 and clamped. At 0.3 units the value is 0.1, at 1.5 it is 0.5,
            // and at 3 or more it is 1.
            float dist = Vector3.Distance(_transform.position, GM.theCharacter.controller._transform.position);
            if (CameraManager.inst.isSplitscreen)
            {
                dist = Mathf.Min(dist, Vector3.Distance(_transform.position, GM.theCharacters[1].controller._transform.position));
            }
            _audioAttack.PlayProximity(Mathf.Clamp(dist / 3f, 0.1f, 1f), UserManager.master.s.volumeSound);
        }
        _animator.CrossFade(anim_closeAttack, 0.2f);
        // Other clients receive the same crossfade through an RPC, but only from the owner of an
        // online game that is not in transition.
        if (_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
        {
            _pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anim_closeAttack, 0.2f, 0, 0f);
        }
    }

    public override void DeployAttack(int type)
    {
        // The hit and knockback apply only on the client that owns the target. The knockback
        // pushes the target straight away from the summoner with strength 5.
        if (targetController != null && targetController._pview.isMine)
        {
            base.DeployAttack(type);
            if (targetController != null)
            {
                targetController.KnockbackCharacter((targetController._transform.position - _transform.position).normalized, 5f);
            }
        }
    }
}
