/*
 * Spinning shard that casts two beams. Start tweens a scale root up from almost nothing. Each
 * Update turns the shard, draws both line renderers beamLength ahead of their transforms and moves
 * the particles to the beam tips. Every rayTickFrequency seconds, a ray along the back beam
 * damages the dragon or enemies through owner. After lifetime, the owner tells the others to run
 * KillShard and runs it itself; each client spawns the death effect, and the owner destroys the
 * networked object.
 */
using UnityEngine;

public class FocusShard : MonoBehaviour
{
    public PhotonView _pview;
    public CharController owner;
    public Transform _transform;
    public LineRenderer forwardLine;
    public Transform forwardTransform;
    public ParticleSystem forwardParticles;
    public LineRenderer backLine;
    public Transform backTransform;
    public ParticleSystem backParticles;
    public LayerMask enemyMask;
    public float rotateSpeed = 50f;
    public float beamLength = 4f;
    public float damageMultiplier = 0.6f;
    public float rayTickFrequency = 0.25f;
    public float lifetime = 6f;
    public GameObject deathEffect;
    public Transform deathEffectSpawnPoint;
    public Transform scaleRoot;

    private float nextRayTick;
    private float lifeLeft;
    private EnemyController ec;

    private void Start()
    {
        lifeLeft = lifetime;
        scaleRoot.localPosition = Vector3.zero;
        scaleRoot.localScale = Vector3.one * 0.01f;
        Go.to(scaleRoot, 0.4f, new GoTweenConfig().localPosition(new Vector3(0f, 0.768f, 0f), false).scale(Vector3.one * 0.42f, false));
    }

    private void Update()
    {
        _transform.Rotate(Vector3.up, Time.deltaTime * rotateSpeed);

        //Forward Midpoint
        forwardLine.SetPosition(0, forwardTransform.position);
        forwardLine.SetPosition(1, forwardTransform.position + forwardTransform.forward * beamLength);
        forwardParticles.transform.position = forwardTransform.position + forwardTransform.forward * beamLength;

        //Back Midpoint
        backLine.SetPosition(0, backTransform.position);
        backLine.SetPosition(1, backTransform.position + backTransform.forward * beamLength);
        backParticles.transform.position = backTransform.position + backTransform.forward * beamLength;

        // Unlike the lifetime check below, this has no isMine test: damage runs on any client
        // whose owner field is set.
        if (Time.time > nextRayTick && owner != null)
        {
            // The next tick is scheduled from now, so a long frame delays it instead of catching
            // up.
            nextRayTick = Time.time + rayTickFrequency;

            // The ray starts at the back beam's tip and runs back along -backTransform.forward for
            // twice beamLength; with beamLength 4 it spans 8 units through backTransform.
            RaycastHit[] hits = Physics.RaycastAll(backTransform.position + (backTransform.forward * beamLength), -backTransform.forward, beamLength * 2, enemyMask);
            for (int i = 0; i < hits.Length; i++)
            {
                // Colliders tagged Ragdoll on the mask are skipped.
                if (!hits[i].collider.CompareTag("Ragdoll"))
                {
                    // While a dragon exists, only hits on its collider count, and other enemies
                    // struck by the ray take no damage.
                    if (DragonController.inst != null)
                    {
                        if (hits[i].collider == DragonController.inst._collider)
                        {
                            owner.TriggerDragonDamage(1f);
                        }
                    }else
                    {
                        ec = hits[i].collider.GetComponent<EnemyController>();
                        if (ec != null)
                        {
                            owner.TriggerDamage(ec, damageMultiplier, 1f, false, false);
                        }
                    }

                }
            }
        }

        lifeLeft -= Time.deltaTime;
        if (lifeLeft < 0)
        {
            if (_pview.isMine)
            {
                if (NM.inst.isOnlineGame && !NM.inst.inTransition)
                {
                    // Other clients are told first, and the local call then destroys the networked
                    // object.
                    _pview.RPC("KillShard", PhotonTargets.Others);
                }
                KillShard();
            }
        }

    }

    [RPC]
    public void KillShard()
    {
        if (deathEffect != null)
        {
            GameObject spawninEffect = Instantiate(deathEffect, deathEffectSpawnPoint.position, deathEffect.transform.rotation) as GameObject;
            if (spawninEffect != null)
            {
                LevelManager.inst.AddPlayOnlyGameObject(spawninEffect);
            }
        }
        // On remote copies KillShard only plays the effect; the owner's network destroy removes
        // them.
        if (_pview.isMine)
        {
            PhotonNetwork.Destroy(gameObject);
        }
    }
}
