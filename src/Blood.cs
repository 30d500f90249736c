/*
 * Pooled blood splash: Play moves it to a position, starts all its particle systems and schedules
 * RequeueBlood after reQueueTime seconds. RequeueBlood stops them, parks the object at height 200
 * and returns it to PoolManager under the id given to Play.
 */
using UnityEngine;

public class Blood : MonoBehaviour
{
    public ParticleSystem[] particleBits;
    public Transform _transform;
    public float reQueueTime = 3;

    private int cachedID = -1;

    public void Play(int id, Vector3 pos)
    {
        _transform.position = pos;
        cachedID = id;
        for (int i = 0; i < particleBits.Length; i++)
        {
            particleBits[i].Play();
        }
        Invoke("RequeueBlood", reQueueTime);
    }

    private void RequeueBlood()
    {
        for (int i = 0; i < particleBits.Length; i++)
        {
            particleBits[i].Stop();
        }
        _transform.position = new Vector3(0, 200f, 0);
        PoolManager.inst.PutBlood(cachedID, this);
    }

    public void SetParent(Transform p)
    {
        _transform.parent = p;
    }

    public void Kill()
    {
        Destroy(gameObject);
    }

}
