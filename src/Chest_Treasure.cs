/*
 * A treasure chest variant that replaces the 1 to 2 random loot rolls with a payout sized by
 * LevelManager's total loot points, spawning items first and then gold chunks. A static flag lets
 * only one treasure chest pay out per gameplay session: gameplay entry clears it and editor entry
 * sets it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


public class Chest_Treasure : Chest
{
	public static bool chestOpenedThisAdventure = false;
	public static Chest_Treasure inst = null;

	public void OnPlaced()
	{
		inst = this;
	}

	public override void DeployLoot(AbstractGoTween config)
	{
		if (chestOpenedThisAdventure)
		{
			Debug.LogWarning("Treasure chest has already been opened once in this session. Suppressing treasure!");
			return;
		}

		chestOpenedThisAdventure = true;

		float lootPoints = LevelManager.inst.pTotalLootPoints;

		// With loot points L, items are L/10 truncated and clamped to 1..4, and gold is the
		// leftover tenths times 100, clamped to 1..1000 unless it is zero. L=35 gives 3 items and
		// 50 gold; L=5 gives 1 item and -50 raised to 1 gold; L=0 gives 1 item and no gold.
		int numItems = Mathf.Clamp((int)(lootPoints / 10), 1, 4);

		float goldvalue = (lootPoints / 10) - numItems;

		if (lootPoints == 0)
			goldvalue = 0;

		goldvalue *= 100;

		Debug.Log(string.Format("OPENED TREASURE CHEST. LOOT POINTS EARNED: {0}. DROPPING {1} ITEMS AND {2} GOLD", lootPoints, numItems, goldvalue));

		//drop value down: normalise
		if (goldvalue != 0)
		goldvalue = Mathf.Clamp(goldvalue, 1, 1000);

		//scale to int and attempt drop items
		List<Item> toSpawn = new List<Item>();
		for (int i = 0; i < numItems; i++)
		{
			target = GetTarget();
			Item w = null;
			// Any loot points raise the rarity to Extraordinary, otherwise Rare. Null requests are
			// skipped, so fewer than numItems can spawn.
			if (lootPoints > 0)
			{
				w = Item.RequestItemForDrop(target.level, 5, Rarity.Extraordinary, false, target, true);
			}
			else
			{
				 w = Item.RequestItemForDrop(target.level, 5, Rarity.Rare, false, target, true);
			}

			if (w != null)
			{
				toSpawn.Add(w);
			}
		}

		Debug.Log("Dropping items from treasure chest: " + toSpawn.Count);
		StartCoroutine(StaggerLoot(toSpawn, (int)goldvalue));
	}
	
	IEnumerator StaggerLoot(List<Item> toSpawn, int goldvalue)
	{
		for (int i = 0; i < toSpawn.Count; i++)
		{
			SpawnItem(toSpawn[i]);
			yield return new WaitForSeconds(0.25f);
		}

		//need to spawn more gold chucnks if the gold value is over 5
		if (goldvalue > 0)
		{
			if (goldvalue > 5)
			{
				// Gold above 5 is split into chunks of 5 by integer division, so 50 gives ten
				// chunks and 12 gives two.
				for (int i = 0; i < goldvalue / 5; i++)
				{
					SpawnGold(5);
					yield return new WaitForSeconds(0.15f);
				}
			}
			else
			{
				SpawnGold(goldvalue);
			}
		}

		// As in the base chest, only the master client or an offline game fires onChestOpened.
		if (NM.inst.isOnlineGame && !PhotonNetwork.isMasterClient)
			yield break;

		EventReceiver.FireEvents(onChestOpened, this.gameObject, attachedProp.tile._ID, false);
	}

	public override void OnEnterGameplay()
	{
		base.OnEnterGameplay();

		chestOpenedThisAdventure = false;
	}

	public override void OnEnterCraft()
	{
		base.OnEnterCraft();

		//if not reset, and player goes to edit settings, can cause treasure to not drop even though it is suppressed
		chestOpenedThisAdventure = true;
	}
}
