using UnityEngine;

/// <summary>
/// An arrow, bolt, bolt of magic or thrown blade. A player's projectile damages the enemies (or
/// the dragon) it hits, an enemy's projectile damages players; either way it is spent on the
/// first solid hit. It expires after lifetime seconds.
/// </summary>
public class Projectile : MonoBehaviour
{
	public float damage;
	public float lifetime = 5f;
	public CharController characterOwner;
	public EnemyController enemyOwner;
	public Rigidbody _rigidbody;
	public Transform _transform;
	public GameObject hitEffect;
	private bool spent;

	void Awake()
	{
		_transform = transform;
		if (_rigidbody == null)
			_rigidbody = GetComponent<Rigidbody>();
	}

	void Start()
	{
		Destroy(gameObject, lifetime);
	}

	public Projectile_Shuriken GetShuriken()
	{
		return GetComponent<Projectile_Shuriken>();
	}

	void OnCollisionEnter(Collision c)
	{
		Hit(c.collider);
	}

	void OnTriggerEnter(Collider other)
	{
		if (!other.isTrigger)
			Hit(other);
	}

	/// <summary>
	/// Damage is dealt on the owning client only: the shooter's for enemies and the dragon, the
	/// struck player's for players. Owners and other projectiles are passed through.
	/// </summary>
	void Hit(Collider other)
	{
		if (spent || other == null)
			return;
		Transform root = other.transform.root;
		if (other.GetComponent<Projectile>() != null || root.GetComponent<Projectile>() != null)
			return;
		CharController player = root.GetComponent<CharController>();
		EnemyController enemy = root.GetComponent<EnemyController>();
		if ((player != null && player == characterOwner) || (enemy != null && enemy == enemyOwner))
			return;
		if (player != null)
		{
			if (characterOwner != null)
				return;
			if (player._pview.isMine && !player.isDead)
				player.DamageCharacter(damage, enemyOwner);
		}
		else if (enemy != null)
		{
			if (enemyOwner != null)
				return;
			if (characterOwner != null && characterOwner._pview.isMine)
				enemy.DamageUnit(damage, characterOwner);
		}
		else if (root.GetComponent<DragonController>() != null)
		{
			if (characterOwner != null && characterOwner._pview.isMine)
				root.GetComponent<DragonController>().DamageUnit(damage, characterOwner);
		}
		else if (other.isTrigger)
		{
			return;
		}
		spent = true;
		if (hitEffect != null)
		{
			GameObject fx = Instantiate(hitEffect, _transform.position, _transform.rotation) as GameObject;
			if (LevelManager.inst != null)
				LevelManager.inst.AddPlayOnlyGameObject(fx);
		}
		Destroy(gameObject);
	}
}
