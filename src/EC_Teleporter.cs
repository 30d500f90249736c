/*
 * An enemy that fights from where it stands and periodically relocates to a tile near its target.
 * On the owning client, once teleportFrequency has passed and nothing blocks it, LateUpdate
 * samples tiles within five units of the target and picks a destination. While teleporting, it
 * glides there with its collider off and skips the base update. The pathfinding and steering
 * states jump straight to Attacking, where it faces the target and attacks on cooldown: a melee
 * swing when very close, otherwise a random ranged animation. DeployAttack then deals melee damage
 * or fires a projectile.
 */
using System.Collections;
using UnityEngine;

public class EC_Teleporter : EnemyController
{
    [InspectorNote("Teleporter", "Periodically teleports to a new tile at certain intervals")]
    public bool noteTeleporter;

    private float lastTeleport;

    public float teleportFrequency = 5f;

    private bool teleporting;

    private Tile targetTeleport;

    public float teleportMoveSpeed = 0.25f;

    private int anim_meleeAttack = Animator.StringToHash("Base Layer.Attack");

    public float projectileMoveSpeed = 5f;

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
        if (teleporting)
        {
            // The collider is disabled for the whole glide and re-enabled only on arrival, so the
            // unit cannot be hit or blocked on the way.
            _collider.enabled = false;
            _rigidbody.velocity = Vector3.zero;
            _transform.LookAt(targetTeleport._centerTop);
            // MoveTowards moves teleportMoveSpeed per frame, not per second. At 0.25, a ten-unit
            // hop takes about 38 frames before the half-unit arrival check passes.
            Vector3 pos = Vector3.MoveTowards(_transform.position, targetTeleport._centerTop, teleportMoveSpeed);
            _transform.position = pos;
            if (Vector3.Distance(_transform.position, targetTeleport._centerTop) < 0.5f)
            {
                teleporting = false;
                _collider.enabled = true;
                _rigidbody.velocity = Vector3.zero;
            }
        }
        else
        {
            if (_pview.isMine && targetController != null && CurrentAIState != EnemyStates.Idle && !highClimbing && !blockInput && !frozen && !electrocuted && !stunned && Time.time > lastTeleport + teleportFrequency && !attacking)
            {
                // The random extra of up to one second spreads teleports out. With frequency 5,
                // the next check comes 5 to 6 seconds later, even when this scan finds no tile.
                lastTeleport = Time.time + UnityEngine.Random.Range(0f, 1f);
                Collider[] bounds = Physics.OverlapSphere(targetController._transform.position, 5f, tileMask);
                // The scan starts at a random offset and wraps, so any tile in range can be the
                // first one tried.
                int startIndex = UnityEngine.Random.Range(0, bounds.Length);
                for (int i = 0; i < bounds.Length; i++)
                {
                    startIndex++;
                    if (startIndex > bounds.Length - 1)
                    {
                        startIndex = 0;
                    }
                    Tile t = bounds[startIndex].GetComponent<Tile>();
                    // A destination must have no prop, lie more than four units from the
                    // teleporter and more than three from the target, and have a clear line on
                    // tileMask to the target's collider centre.
                    if (t != null && !t._blockedByProp && Vector3.Distance(_transform.position, t._centerTop) > 4f && Vector3.Distance(targetController._transform.position, t._centerTop) > 3f && !Physics.Linecast(t._centerTop, targetController._collider.bounds.center, tileMask))
                    {
                        teleporting = true;
                        targetTeleport = t;
                        // Each match overwrites the destination. The scan stops early on a tile
                        // level with the target's tile, or on a 9-in-100 roll; otherwise the last
                        // match found wins.
                        if (targetController.currentTile != null && targetController.currentTile._centerTop.y == t._centerTop.y || UnityEngine.Random.Range(0, 100) > 90)
                        {
                            break;
                        }
                    }
                }
            }
            // The base update still runs on this frame even when a destination was just chosen.
            // The glide begins on the next frame.
            base.LateUpdate();
        }
    }

    public override void StartAttack()
    {
        nextAttackTime = Time.time + actualAttackSpeed;
        // Close means under 15% of rangedAttackRange. With a range of 10, a target nearer than 1.5
        // units gets the melee animation, and that branch plays no attack sound.
        if (rangeFromTarget < rangedAttackRange * 0.15f)
        {
            _animator.CrossFade(anim_meleeAttack, 0.2f);
            if (_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
            {
                _pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anim_meleeAttack, 0.2f, 0, 0f);
            }
        }
        else
        {
            int randAnim = UnityEngine.Random.Range(0, anims_RangedAttacks.Length);
            _animator.CrossFade(anims_RangedAttacks[randAnim], 0.2f);
            if (_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
            {
                _pview.RPC("Network_CrossfadeAnimation", PhotonTargets.Others, anims_RangedAttacks[randAnim], 0.2f, 0, 0f);
            }
            PlayAttackSound(1);
        }
    }

    protected override void State_Attacking()
    {
        if (_pview.isMine)
        {
            if (targetController != null)
            {
                // The unit only turns flat toward the target and starts attacks once the cooldown
                // has passed and it is not defending. Nothing in this state moves it.
                _transform.LookAt(new Vector3(targetController._transform.position.x, _transform.position.y, targetController._transform.position.z));
            }
            if (Time.time > nextAttackTime && !defending)
            {
                StartAttack();
            }
        }
    }

    protected override void State_CombatPathfinding()
    {
        if (_pview.isMine)
        {
            SwitchAIState(EnemyStates.Attacking);
        }
    }

    protected override void State_CombatSteering()
    {
        if (_pview.isMine)
        {
            SwitchAIState(EnemyStates.Attacking);
        }
    }

    protected override void HighClimb(Tile t)
    {
        StartCoroutine(ProcessHighClimb(t));
    }

    private IEnumerator ProcessHighClimb(Tile t)
    {
        blockInput = true;
        _rigidbody.useGravity = false;
        _collider.enabled = false;
        highClimbing = true;
        Vector3 startPos = t._centerTop;
        startPos.y = _transform.position.y;
        _transform.LookAt(startPos, Vector3.up);
        Vector3 startEuler = _transform.eulerAngles;
        Vector3 newEuler = startEuler;
        // Facing snaps to the nearest axis direction: a yaw of 100 becomes 90, and 350 becomes 0.
        // A yaw exactly on a boundary, such as 45, matches no branch and is kept.
        if (startEuler.y > 315f || startEuler.y < 45f)
        {
            newEuler.y = 0f;
        }
        else if (startEuler.y > 45f && startEuler.y < 135f)
        {
            newEuler.y = 90f;
        }
        else if (startEuler.y > 135f && startEuler.y < 225f)
        {
            newEuler.y = 180f;
        }
        else if (startEuler.y > 225f && startEuler.y < 315f)
        {
            newEuler.y = 270f;
        }
        _transform.localEulerAngles = newEuler;
        float timer = 0f;
        // The glide lasts one second at one unit per second, so the unit moves at most one unit
        // toward the tile top. Gravity and the collider are restored wherever it stops.
        while (timer < 1f)
        {
            timer += Time.deltaTime;
            _transform.position = Vector3.MoveTowards(_transform.position, t._centerTop, Time.deltaTime);
            yield return null;
        }
        highClimbing = false;
        _rigidbody.useGravity = true;
        _collider.enabled = true;
        blockInput = false;
    }

    public override void DeployAttack(int type)
    {
        if (type == 0)
        {
            // Type 0 is melee. It hits only within meleeAttackRange, or lungeAttackRange when
            // useLungeRange is set, and damage is dealt only on the client that owns the target.
            if (rangeFromTarget < ((!useLungeRange) ? meleeAttackRange : lungeAttackRange))
            {
                if (targetController != null && targetController._pview.isMine)
                {
                    targetController.DamageCharacter(GetDamageAmount(), this, 0, true, true, true);
                }
                else
                {
                    Debug.LogWarning("No target");
                }
            }
        }
        else if (type == 1)
        {
            // Type 1 refreshes line of sight and, if a target remains, fires a gravity-free
            // projectile at the target's collider centre at projectileMoveSpeed, destroyed after
            // three seconds. Any other type does nothing.
            UpdateLineOfSight(true);
            if (targetController != null)
            {
                Projectile p = Instantiate(rangedProjectile, rangedFirePoint.position, _transform.rotation) as Projectile;
                p.damage = GetDamageAmount();
                p.enemyOwner = this;
                p.transform.LookAt(targetController._collider.bounds.center);
                p._rigidbody.velocity = p.transform.forward * projectileMoveSpeed;
                p._rigidbody.useGravity = false;
                Destroy(p.gameObject, 3f);
            }
        }
    }
}
