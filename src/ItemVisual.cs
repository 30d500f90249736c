using UnityEngine;
using System.Collections.Generic;
using PigeonCoopToolkit.Effects.Trails;

/// <summary>
/// The look of an item: the prefab Item.CreateWorldItemVisual places for a pickup, a weapon in a
/// hand or an armour piece. It carries the data that builds the pickup (bounds, mass, trigger
/// radius), the pieces for players, enemies and pickups, and weapon specifics (projectiles, fire
/// point, tome and wand effects).
/// </summary>
public class ItemVisual : MonoBehaviour
{
	[System.Serializable]
	public class TomeVisual
	{
		public Light tomeLight;
		public GameObject tomeEffect;
		/// <summary>When set, the tome's damage lands delayDuration seconds after its effect.</summary>
		public bool delayEffect;
		public float delayDuration;
	}

	[System.Serializable]
	public class WandVisual
	{
		public GameObject castProjectile;
		public AudioClip[] attackClips = new AudioClip[0];

		/// <summary>One of the wand's cast sounds at random; null when it has none.</summary>
		public AudioClip GetAttackClip()
		{
			return attackClips.Length > 0 ? attackClips[Random.Range(0, attackClips.Length)] : null;
		}
	}

	public ItemType itemType;
	public EquipmentSlot itemSlot;
	public ArmourSet set;
	public List<Rarity> validRarities = new List<Rarity>();
	public Item attachedItem;

	[Header("Naming")]
	public bool replaceType;
	public string typeReplacement = string.Empty;
	public string itemOverrideSprite = string.Empty;

	[Header("Pickup")]
	public Vector3 colliderBoundsSize = Vector3.one;
	public Vector3 colliderBoundsCenter = Vector3.zero;
	public float rigidbodyMass = 1f;
	public float pickupTriggerRadius = 1f;
	public Light glowLight;

	[Header("Pieces")]
	public GameObject playerNull;
	public GameObject enemyNull;
	public GameObject pickupNull;
	/// <summary>Second half of a dual weapon, moved to the left hand.</summary>
	public GameObject oppositeObject;
	public GameObject hipsObject;
	public GameObject midObject;
	/// <summary>Skinned armour, one per class and gender: Fighter male, Fighter female, FireLord male...</summary>
	public SkinnedMeshRenderer[] skinnedMeshes = new SkinnedMeshRenderer[0];
	public Material replacementMaterial;

	[Header("In hand")]
	public bool overridePosition;
	public Vector3 positionOverride;
	public bool overrideRotation;
	public Vector3 rotationOverride;
	public Collider[] overrideColliders = new Collider[0];
	public TrailRenderer_Base[] trails = new TrailRenderer_Base[0];
	public Transform firePoint;
	public Projectile standardProjectile;
	public Projectile heavyProjectile;
	/// <summary>The arrow or bolt shown loaded; hidden for reloadTime after a shot.</summary>
	public GameObject loadedProjectile;
	public float reloadTime = 0.5f;
	private float reloadedAt = -1f;
	public ParticleSystem secondaryEffect;
	public TomeVisual Tome = new TomeVisual();
	public WandVisual Wand = new WandVisual();

	public SkinnedMeshRenderer GetSkinnedMesh(Classes charClass, Gender gender)
	{
		int i = ((int)charClass - 1) * 2 + (int)gender;
		return i >= 0 && i < skinnedMeshes.Length ? skinnedMeshes[i] : null;
	}

	public Vector3 GetFirePoint()
	{
		return firePoint != null ? firePoint.position : transform.position;
	}

	public void OnWeaponFired()
	{
		if (loadedProjectile == null)
			return;
		loadedProjectile.SetActive(false);
		reloadedAt = Time.time + reloadTime;
	}

	void Update()
	{
		if (reloadedAt >= 0f && Time.time >= reloadedAt)
		{
			reloadedAt = -1f;
			if (loadedProjectile != null)
				loadedProjectile.SetActive(true);
		}
	}

	public void OnWeaponSecondaryAttack()
	{
		if (secondaryEffect != null)
			secondaryEffect.Play();
	}

	/// <summary>The weapon's hit boxes: its own colliders, else the box added when it was equipped.</summary>
	public void ToggleColliders(bool state)
	{
		if (overrideColliders.Length > 0)
		{
			for (int i = 0; i < overrideColliders.Length; i++)
			{
				if (overrideColliders[i] != null)
					overrideColliders[i].enabled = state;
			}
		}
		else
		{
			Collider c = GetComponent<Collider>();
			if (c != null)
				c.enabled = state;
		}
	}

	public void ToggleTrails(bool state)
	{
		for (int i = 0; i < trails.Length; i++)
		{
			if (trails[i] != null)
				trails[i].Emit = state;
		}
	}

	/// <summary>A pickup glows in its rarity colour; another player's drop in the muted colour.</summary>
	public void ToggleGlow(bool state, int rarity, bool network)
	{
		if (glowLight == null)
			return;
		glowLight.enabled = state;
		glowLight.color = network ? ItemProgressManager.inst.GetDisabledRarityColor(rarity) : ItemProgressManager.inst.GetRarityColor(rarity);
	}

	/// <summary>Drops this data component once the pickup or enemy weapon is built from it.</summary>
	public void RemoveItemVisual()
	{
		Destroy(this);
	}
}
