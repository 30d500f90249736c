/*
 * Networked mine spawned for an ice enemy. OnPhotonInstantiate finds that enemy by the marker id
 * in the first instantiation-data slot and stores it as owner. Start randomizes the bolt's yaw and
 * scale, tweens moveTransform to its local origin and plays a random spawn clip. After lifetime
 * seconds the owning client tells the others to Explode and explodes locally. Each client plays
 * the sound and effect and requests radial damage if it resolved an owner, and the owner then
 * destroys the object.
 */
using UnityEngine;

public class FrostElementalMine : MonoBehaviour
{
    public PhotonView _pview;
    public Transform _transform;
    public Transform moveTransform;
    public Transform bolt;
    public EC_Iceman owner;
    public GameObject deathEffect;
    public float lifetime = 5f;
    public float splashRadius = 2f;
    public float damageMultiplier = 4f;
    public AudioClip[] spawnEffect;
    public AudioClip explodeClip;
    private float lifeLeft = 5f;

    public void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        if (_pview.instantiationData != null)
        {
            EnemyController foundEnemy = EnemyManager.inst.enemyList.Find(delegate (EnemyController p)
            {
                // The cast requires the first instantiation datum to be a boxed int.
                return p.markerId == (int)_pview.instantiationData[0];
            });

            if (foundEnemy != null)
            {
                // The found enemy is cast to EC_Iceman, so an enemy of another type with the same
                // marker id throws an InvalidCastException.
                owner = (EC_Iceman)foundEnemy;
            }else
            {
                Debug.LogWarning("Frost Lord mine couldn't find an owner with id: " + (int)_pview.instantiationData[0]);
            }
        }
    }

    private void Start()
    {
        lifeLeft = lifetime;
        bolt.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(0f, 180f), 0);
        float scale = UnityEngine.Random.Range(1.5f, 2f);
        bolt.localScale = new Vector3(scale, scale, scale);

        GoKitTweenExtensions.localPositionTo(moveTransform, 0.3f, Vector3.zero, false);

        // spawnEffect must not be empty; the integer Random.Range(0, n) picks an index from 0 to
        // n-1.
        SoundManager.inst.PlayProximityClipAtPos(spawnEffect[UnityEngine.Random.Range(0, spawnEffect.Length)], _transform.position, 1f, 1f);
    }

    private void Update()
    {
        if (!_pview.isMine)
        {
            return;
        }
        lifeLeft -= Time.deltaTime;
        if (lifeLeft < 0)
        {
            // The RPC goes out before the local Explode, which destroys the networked object.
            if (_pview.isMine && NM.inst.isOnlineGame && !NM.inst.inTransition)
            {
                _pview.RPC("Explode", PhotonTargets.Others);
            }
            Explode();
        }
    }

    [RPC]
    public void Explode()
    {
        SoundManager.inst.PlayProximityClipAtPos(explodeClip, _transform.position, 1f, 1f);
        if (deathEffect != null)
        {
            GameObject spawninEffect = Instantiate(deathEffect, _transform.position, deathEffect.transform.rotation) as GameObject;
            if (LevelManager.inst != null)
            {
                LevelManager.inst.AddPlayOnlyGameObject(spawninEffect);
            }
        }

        if (owner != null)
        {
            // Radial damage is requested on every client that resolved owner, not only on the one
            // that owns the view.
            owner.DeployRadialDamage(_transform.position, splashRadius, damageMultiplier, 0.5f);
        }

        if (_pview.isMine)
        {
            PhotonNetwork.Destroy(gameObject);
        }
    }
}
