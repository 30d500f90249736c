using UnityEngine;

/// <summary>
/// Anything a player can use with the interact button: item pickups, chests, switches, keys,
/// potions, NPCs, ladders, the level exit and the hub's menu objects. A character entering its
/// trigger lists it as nearby; CharController.ProcessInteractiveObject acts on objectType.
/// </summary>
public class InteractiveObject : MonoBehaviour
{
	public enum InteractiveObjectType
	{
		Other,
		ItemPickup,
		Chest,
		Switch,
		CarryObject,
		NPC,
		HealthPotion,
		ManaPotion,
		LevelExit,
		DragonExit,
		Teleporter,
		Ladder,
		Key_Red,
		Key_Blue,
		Key_Green,
		Key_Silver,
		Key_Gold,
		MenuAdventure,
		MenuOnline,
		MenuEditor,
		MenuDungeon,
		MenuDragon,
		MenuCustomise,
		MenuSwitchCharacter,
		MenuGraveyard,
		NoticeBoard,
		InventoryBag,
		LootShrinePillar,
		LoadoutBook
	}

	public InteractiveObjectType objectType = InteractiveObjectType.Other;
	/// <summary>The prompt shown for it, e.g. "PICK UP" or "OPEN".</summary>
	public string adjective = string.Empty;
	public Collider _collider;
	/// <summary>When set, its bounds decide whether a character is still near enough.</summary>
	public Collider awakeTrigger;
	public Rigidbody _rigidbody;
	public Transform uiTarget;
	/// <summary>In splitscreen, hub menu objects only open while no other player is in a menu.</summary>
	public bool checkNoPlayerInMenu;
	public string spriteName = string.Empty;
	public Color SpriteColor = Color.white;

	public ItemPickup linkedPickup;
	public Chest linkedChest;
	public Switch linkedSwitch;
	public CarryObject linkedCarryObject;
	public NPCMarker linkedNPC;
	public Potion linkedPotion;
	public Teleporter linkedTeleporter;
	public Ladder linkedLadder;

	public string DisplaySprite
	{
		get { return linkedPickup != null && linkedPickup.heldItem != null ? linkedPickup.heldItem.itemSpriteName64 : spriteName; }
	}

	/// <summary>Without a set collider, its first trigger is the one that lists it.</summary>
	void Awake()
	{
		if (_collider != null)
			return;
		foreach (Collider c in GetComponentsInChildren<Collider>())
		{
			if (c.isTrigger)
			{
				_collider = c;
				break;
			}
		}
	}

	/// <summary>Craft mode makes a used chest or key on a prop usable again for the next test.</summary>
	void OnEnterCraft()
	{
		if (_collider != null)
			_collider.enabled = true;
		if (awakeTrigger != null)
			awakeTrigger.enabled = true;
	}

	void OnTriggerEnter(Collider other)
	{
		CharController c = other.GetComponent<CharController>();
		if (c != null)
			c.RegisterNearbyItemPickup(this);
	}

	void OnTriggerExit(Collider other)
	{
		CharController c = other.GetComponent<CharController>();
		if (c != null)
			c.DeregisterNearbyItemPickup(this);
	}

	/// <summary>
	/// Called when character c uses the object. Every other character forgets it; things that are
	/// used up (items, potions, keys, chests) stop being offered at all.
	/// </summary>
	public void OnPickup(CharController c)
	{
		if (LevelManager.inst != null)
		{
			for (int i = 0; i < LevelManager.inst._characters.Count; i++)
			{
				CharController other = LevelManager.inst._characters[i];
				if (other != null && other != c && other.nearbyInteractiveObjects.Contains(this))
					other.DeregisterNearbyItemPickup(this);
			}
		}
		if (objectType == InteractiveObjectType.ItemPickup || objectType == InteractiveObjectType.Chest || objectType == InteractiveObjectType.HealthPotion || objectType == InteractiveObjectType.ManaPotion || (objectType >= InteractiveObjectType.Key_Red && objectType <= InteractiveObjectType.Key_Gold))
		{
			if (_collider != null)
				_collider.enabled = false;
			if (awakeTrigger != null)
				awakeTrigger.enabled = false;
		}
	}
}
