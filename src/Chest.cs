/*
 * Runs a chest prop. Opening it swings the lid, fades in a light and plays a sound. Once the lid
 * tween ends, it drops gold, items, potions or a key over time, then fires the chest's
 * onChestOpened events. OnEnterCraft and OnEnterGameplay switch the chest between editor and play
 * setup, and gameplay entry registers the chest in staticList under its tile ID. Event setup,
 * reset, clearing and lookup come from LevelManager's static events, which the chest joins while
 * enabled and hands on to EventReceiver.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public enum ChestType
{
	Gold = 0,
	Potions = 1,
	Key = 2
}

public class Chest : MonoBehaviour 
{ 
	/// <summary>
	/// Maps tile ID to chest for chests in gameplay. It is filled by OnEnterGameplay, emptied by
	/// OnEnterCraft and ClearStatics, and trimmed by OnDestroy.
	/// </summary>
	public static Dictionary<int, Chest> staticList = new Dictionary<int, Chest>();

	public ChestType chestType;
	/// <summary>
	/// Key number to drop and to show on keyIcon. 0 means none, and any higher value picks
	/// GM.inst.keyColors[dropsKey - 1], so key 1 uses the first color.
	/// </summary>
	public int dropsKey;

	public Renderer keyIcon;

	public Transform ItemSpawnPoint;

	/// <summary>
	/// Set by OnPickup and AlreadyOpen and cleared by OnEnterGameplay. While it is true OnPickup
	/// returns at once, so a chest pays out once per gameplay entry.
	/// </summary>
	public bool opened;

	public Transform lidRoot;

	public Light wowLight;

	public Collider boxCollider;

	public SphereCollider POI;

	public AudioSource sfx;

	/// <summary>
	/// Tile ID used as this chest's staticList key. It stays -1 until OnEnterCraft or
	/// OnEnterGameplay copies attachedProp.tile._ID.
	/// </summary>
	public int runtimeID = -1;

	public Prop attachedProp;

	public int numberOfItems = 1;
	public Rarity minimumRarity = Rarity.Common;

	public List<EventReference> onChestOpened = new List<EventReference>();

	private const bool IGNORE_COLLISION_BETWEEN_PROP_TILE = false;
	
	// Use this for initialization
	void Start ()
	{
		wowLight.enabled = false;
		// Shows the key color at start if the chest drops a key; OnEnterGameplay hides it again.
		ShowKey(true, false);
	}

	void OnEnable()
	{
		// Subscribed here and removed in OnDisable, so LevelManager only drives the event lists of
		// enabled chests.
		LevelManager.onInitialiseEvents += InitialiseEvents;
		LevelManager.onPostInitialiseEvents += PostInitialiseEvents;
		LevelManager.onResetEvents += ResetEvents;
		LevelManager.onCheckEvents += CheckEvents;
		LevelManager.getEventsWithTarget += GetEventsWithTarget;
	}
	
	void OnDisable()
	{
		LevelManager.onInitialiseEvents -= InitialiseEvents;
		LevelManager.onPostInitialiseEvents -= PostInitialiseEvents;
		LevelManager.onResetEvents -= ResetEvents;
		LevelManager.onCheckEvents -= CheckEvents;
		LevelManager.getEventsWithTarget -= GetEventsWithTarget;
	}
	
	void GetEventsWithTarget(EventReceiver er, ref List<EventReference> result, ref List<GameObject> sources)
	{
		EventReceiver.GetReferencesWithTarget(onChestOpened, this.gameObject, er, ref result, ref sources);
	}
	
	void InitialiseEvents()
	{
		EventReceiver.InitialiseEvents(onChestOpened, this.gameObject);
	}
	
	void PostInitialiseEvents()
	{
		EventReceiver.PostInitialiseEvents(onChestOpened, this.gameObject);
	}
	
	void ResetEvents()
	{
		EventReceiver.ResetEvents(onChestOpened);
	}
	
	void CheckEvents(int id)
	{
		// Passes onChestOpened by ref so EventReceiver can remove the entries matching id from it.
		EventReceiver.ClearEventsWithID(ref onChestOpened, id);
	}
	
	public void OnPickup()
	{
		if (opened)
			return;

		// The lid tween's onComplete starts DeployLoot, so loot only begins after the 0.5 second
		// lid swing.
		GoTweenConfig config = new GoTweenConfig();
		config.localRotation(new Vector3(-90, 0, 0));
		config.onComplete(DeployLoot);
		Go.to(lidRoot, 0.5f, config);

		if (UserManager.master.s.quality == GameQuality.High)
			wowLight.shadows = LightShadows.Hard;
			else
				wowLight.shadows = LightShadows.None;

		wowLight.enabled = true;
		Go.to(wowLight, 0.5f, new GoTweenConfig().floatProp("intensity", 2));
		
		if (GM.inst.state != GameState.Editor)
		{
			if (GM.CanSFX())
			{
				sfx.volume = UserManager.master.s.volumeSound;
				// Spreads pitch between 0.8 and 1.2 on each opening.
				sfx.pitch = 1 + Random.Range(-0.2f, 0.2f);

				if (CameraManager.inst.isSplitscreen)
				{
					// In splitscreen the clip plays at the first character's position instead of
					// through the chest's own source.
					AudioSource.PlayClipAtPoint(sfx.clip, LevelManager.inst._characters[0]._transform.position, UserManager.master.s.volumeSound);
				}
				else
				{	
					sfx.Play();
				}
			}
		}

		opened = true;
	}

	public void AlreadyOpen()
	{//dont drop loot, this chest is opened
		opened = true;
		
		GoTweenConfig config = new GoTweenConfig();
		config.localRotation(new Vector3(-90, 0, 0));
		// Short lid tween with no onComplete, so no loot is deployed.
		Go.to(lidRoot, 0.1f, config);
		
		if (POI != null)
		POI.enabled = false;
	}

	public virtual void DeployLoot(AbstractGoTween config)
	{
		// Random.Range with ints excludes the upper bound, so the chest makes 1 or 2 loot rolls.
		StartCoroutine(StaggerLoot(Random.Range(1, 3)));
	}

	public void ShowKey(bool state, bool fade = false)
	{
		if (keyIcon == null)
			return;

		if (state && dropsKey > 0)
		{
			keyIcon.material.SetColor("_Color", GM.inst.keyColors[dropsKey - 1]);
			keyIcon.enabled = true;
		}
		else
		{
			keyIcon.enabled = false;
		}
	}
	
	IEnumerator StaggerLoot(int amount)
	{
		if (LevelManager.inst != null)
		{
			// In the first tutorial stage a gold chest drops exactly one common sword. A potions
			// chest drops one potion and shows its hint once, offline only. Both set amount to 0,
			// so the regular loops below spawn nothing.
			if (LevelManager.inst.tutorialStage1)
			{
				if (chestType == ChestType.Gold)
				{
					Item w = Item.GetNewItem(ItemType.Sword, GM.theCharacter.level, 1, Rarity.Common, false, false, null);
					w.minimumLevel = GM.theCharacter.level + 1; //ensure character can't wear first sword dropped!
					ItemPickup ip = w.CreateWorldItemPickup(ItemSpawnPoint.position, false);
					Physics.IgnoreCollision(boxCollider, ip._collider);
					ip._rigidbody.AddForce((Vector3.up + transform.forward) * 0.33f, ForceMode.Impulse);
					amount = 0;
				}
				else if (chestType == ChestType.Potions && !LevelManager.inst.potionHintShown && !NM.inst.isOnline)
				{
					LevelManager.inst.potionHintShown = true;
					// Mouse players get a text hint built from their bound keys; other input modes
					// get the stock potion hint.
					if (GM.theCharacter.inputMode == InputMode.Mouse)
					{
						UIHintManager.inst.ShowHint(string.Format("[999999]YOU CAN USE POTIONS TO RESTORE YOUR HEALTH " +
						                                          "AND {0}. ONCE COLLECTED, USE [ffffff][{1}] [999999]AND " +
						                                          "[ffffff][{2}] [999999]RESPECTIVELY TO CONSUME POTIONS.",
						                                          Character.GetSpecialAttackConsumableString(GM.theCharacter.charClass),
						                                          GM.theCharacter.inputMode == InputMode.Controller ? "DPAD UP" : 
						                                          IC.inst.GetKeyCodeString(KBAction.DrinkHealth),  
						                                          GM.theCharacter.inputMode == InputMode.Controller ? "DPAD DOWN" : 
						                                          IC.inst.GetKeyCodeString(KBAction.DrinkMana)), 8);
					}
					else
					{
						UIHintManager.inst.ShowHint(HintType.Potions, 0);
					}

					GameObject g = EnemyManager.inst.DropPotion(ItemSpawnPoint.position, 0);
					if (g.GetComponent<Rigidbody>() != null)
					{
						Physics.IgnoreCollision(boxCollider, g.GetComponent<Collider>());
						g.GetComponent<Rigidbody>().AddForce((Vector3.up + transform.forward) * 0.33f, ForceMode.Impulse);
					}

					amount = 0;
				}
			}
		}

		if (chestType == ChestType.Gold)
		{
			for (int i = 0; i < amount; i++)
			{
				// Each roll picks a target again, so in local multiplayer different players can
				// receive items. When no item comes back, the roll drops coins instead.
				target = GetTarget();
				Item w = null;
				if (target != null)
				{
					w = Item.RequestItemForDrop(target.level, 5, minimumRarity, false, target);
				}

				if (w != null)
				{
					SpawnItem(w);
				}
				else
				{
					SpawnGold();
				}

				yield return new WaitForSeconds(0.25f);
			}

			yield return new WaitForSeconds(0.25f);
		}
		else if (chestType == ChestType.Potions)
		{
			for (int i = 0; i < amount; i++)
			{
				if (chestType == ChestType.Potions)
				{
					SpawnPotion();
				}
				
				yield return new WaitForSeconds(0.25f);
			}
		}
		else if (chestType == ChestType.Key)
		{
			DropKey();
		}

		// The light holds for 2 seconds and fades to 0 over 3 seconds, then TurnOffLight disables
		// it.
		Go.to(wowLight, 3, new GoTweenConfig().floatProp("intensity", 0).setDelay(2).onComplete(TurnOffLight) );

		if (POI != null)
		{
			POI.enabled = false;
			// Once looted, the point-of-interest trigger is disabled and the camera focus zoom is
			// reset.
			CameraManager.inst.SetFocusZoom(0,0);
		}
	
		// In an online game only the master client fires onChestOpened with this chest's tile ID.
		// Other clients stop here after their local loot and effects.
		if (NM.inst.isOnlineGame && !PhotonNetwork.isMasterClient)
			yield break;
		
		EventReceiver.FireEvents(onChestOpened, this.gameObject, attachedProp.tile._ID, false);
	}

	/// <summary>
	/// Loot recipient of the current roll, set by GetTarget inside the loot loops and also used by
	/// Chest_Treasure.
	/// </summary>
	protected Character target;

	//Get target for loot
	protected Character GetTarget()
	{
		// Online games and single-character sessions reward GM.theCharacter. Otherwise a random
		// local character is picked, for example index 0 or 1 of two, falling back to
		// GM.theCharacter if that slot or its rpgCharacter is null.
		if (NM.inst.isOnlineGame || LevelManager.inst._characters.Count == 1)
			return GM.theCharacter;

		int rtarget = Random.Range(0, LevelManager.inst._characters.Count);

		if (LevelManager.inst._characters[rtarget] != null)
		{
			if (LevelManager.inst._characters[rtarget].rpgCharacter != null)
			{
				return LevelManager.inst._characters[rtarget].rpgCharacter;
			}
		}

		return GM.theCharacter;
	}

	void TurnOffLight(AbstractGoTween tween)
	{
		wowLight.enabled = false;
	}

	//Drop Gold
	protected void SpawnGold()
	{
		// Like the other spawn helpers, this drops only in Game or Test state; in other states the
		// lid still opens but nothing spawns.
		if (GM.inst.state != GameState.Game && GM.inst.state != GameState.Test) return;
		
		Coins coins = EnemyManager.inst.DropCoins(ItemSpawnPoint.position, true);
		// Ignoring collision with the chest's box keeps the drop from being pushed by the chest,
		// and the impulse then tosses it up and forward.
		Physics.IgnoreCollision(coins.sphereCollider, boxCollider);
		coins._rigidbody.AddForce((Vector3.up + transform.forward) * 0.33f, ForceMode.Impulse);
	}

	protected void SpawnGold(int value)
	{
		if (GM.inst.state != GameState.Game && GM.inst.state != GameState.Test) return;
		
		Coins coins = EnemyManager.inst.DropCoins(ItemSpawnPoint.position, true);
		Physics.IgnoreCollision(coins.sphereCollider, boxCollider);
		coins._rigidbody.AddForce((Vector3.up + transform.forward) * 0.33f, ForceMode.Impulse);
		// The coins' value is set after DropCoins returns, replacing it with the given amount.
		coins.value = value;
	}
	
	//Drop item from chest
	protected void SpawnItem(Item w)
	{
		if (GM.inst.state != GameState.Game && GM.inst.state != GameState.Test) return;

		ItemPickup ip = w.CreateWorldItemPickup(ItemSpawnPoint.position, false);
		Physics.IgnoreCollision(boxCollider, ip._collider);
		ip._rigidbody.AddForce((Vector3.up + transform.forward) * 0.33f, ForceMode.Impulse);
	}

	//Drop Key
	void DropKey()
	{
		if (GM.inst.state != GameState.Game && GM.inst.state != GameState.Test) return;

		// dropsKey picks which key drops; a null result skips the toss.
		GameObject k = EnemyManager.inst.DropKey(ItemSpawnPoint.position, dropsKey);

		if (k != null)
		{
			if (k.GetComponent<Rigidbody>() != null)
			{
				Physics.IgnoreCollision(boxCollider, k.GetComponent<Collider>());
				k.GetComponent<Rigidbody>().AddForce((Vector3.up + transform.forward) * 0.33f, ForceMode.Impulse);
			}
		}
	}
	
	//Drop Potion
	void SpawnPotion()
	{
		if (GM.inst.state != GameState.Game && GM.inst.state != GameState.Test) return;

		GameObject p = EnemyManager.inst.DropPotion(ItemSpawnPoint.position, true, true);
		if (p.GetComponent<Rigidbody>() != null)
		{
			Physics.IgnoreCollision(boxCollider, p.GetComponent<Collider>());
			p.GetComponent<Rigidbody>().AddForce((Vector3.up + transform.forward) * 0.33f, ForceMode.Impulse);
		}
	}
	

	public virtual void OnEnterCraft()
	{
		if (wowLight != null)
		{
			wowLight.intensity = 0;
			wowLight.enabled = false;
		}

		// Stops any running lid tween first, so an earlier tween can't overwrite the open pose.
		Go.killAllTweensWithTarget(lidRoot);
		
		GoTweenConfig config = new GoTweenConfig();
		config.localRotation(new Vector3(-90, 0, 0));
		Go.to(lidRoot, 0.5f, config);
		
		if (POI != null)
		POI.enabled = false;

		// In the editor view the chest is shown open with its key color visible.
		ShowKey(true, false);

		if (Chest.staticList.Count > 0)
		{
			// Clears every chest's entry, not only this one, so the next gameplay entry can add
			// IDs again.
			Chest.staticList.Clear();
		}

		runtimeID = attachedProp.tile._ID;
	}

	public virtual void OnEnterGameplay()
	{
		Go.killAllTweensWithTarget(lidRoot);
		Go.to(lidRoot, 0.5f, new GoTweenConfig().localRotation(new Vector3(0, 0, 0)));
		
		if (POI != null)
		POI.enabled = true;
		
		opened = false;
		ShowKey(false, false);

		if (wowLight != null)
		{
			wowLight.intensity = 0;
			wowLight.enabled = false;
		}

		runtimeID = attachedProp.tile._ID;
		// Needs runtimeID to be absent: Dictionary.Add throws ArgumentException on a duplicate
		// key, which is why OnEnterCraft and ClearStatics empty the list first.
		Chest.staticList.Add(runtimeID, this);
	}

	/// <summary>
	/// Empties staticList, or creates it again if it was set to null.
	/// </summary>
	public static void ClearStatics()
	{
		if (staticList != null)
		{
			staticList.Clear();
		}
		else
		{
			staticList = new Dictionary<int, Chest>();
		}
	}

	void OnDestroy()
	{
		// Checked first because a chest destroyed without entering gameplay has no entry.
		if (Chest.staticList.ContainsKey(runtimeID))
		{
			Chest.staticList.Remove(runtimeID);
		}
	}
}
