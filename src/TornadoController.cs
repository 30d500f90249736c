using UnityEngine;

/// <summary>
/// The ice wizard's tornado, created over the network with its caster's index. It drifts forward
/// for duration seconds and, on the caster's client, hits every enemy within radius each
/// damageInterval.
/// </summary>
public class TornadoController : Photon.MonoBehaviour
{
	public float duration = 5f;
	public float speed = 2f;
	public float radius = 2f;
	public float damageInterval = 0.5f;
	public float damageMultiplier = 0.5f;
	private CharController owner;
	private float endTime;
	private float nextDamage;

	void Start()
	{
		endTime = Time.time + duration;
	}

	void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		object[] data = photonView.instantiationData;
		if (data != null && data.Length > 0 && (int)data[0] > -1 && (int)data[0] < LevelManager.inst._characters.Count)
			owner = LevelManager.inst._characters[(int)data[0]];
	}

	void Update()
	{
		transform.position += transform.forward * speed * Time.deltaTime;
		if (owner != null && owner._pview.isMine && Time.time >= nextDamage)
		{
			nextDamage = Time.time + damageInterval;
			for (int i = 0; i < EnemyManager.inst.enemyList.Count; i++)
			{
				EnemyController e = EnemyManager.inst.enemyList[i];
				if (e != null && Vector3.Distance(e._transform.position, transform.position) < radius)
					owner.TriggerDamage(e, damageMultiplier, 1f, true, true);
			}
		}
		if (Time.time >= endTime && photonView != null && photonView.isMine)
			PhotonNetwork.Destroy(gameObject);
	}
}
