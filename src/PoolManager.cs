/*
 * Recycles blood effect objects and number popups so they are not instantiated on every use. Awake
 * sets the static inst and caches the transform. StackTheQueues then prefills five blood objects
 * for each entry in bloodTypes, GetBlood and PutBlood take and return them by type index, and
 * KillTheQueues calls Kill on every pooled blood and empties the pool. Number popups share one
 * queue with no size limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour
{
	public static PoolManager inst;

	public Dictionary<int, Queue<Blood>> bloodQueue = new Dictionary<int, Queue<Blood>>();
	
	public Blood[] bloodTypes;
	
	public Queue<Multiplier> numberPopups = new Queue<Multiplier>();
	public Multiplier numberPrefab;
	private Transform _transform;

	private void Awake()
	{
		inst = this;
		_transform = transform;
	}

	public void StackTheQueues()
	{
		for(int i=0; i<bloodTypes.Length; i++)
		{
			for(int j=0; j<5; ++j)
			{
				LoadBlood(i);
			}
		}
	}

	public void KillTheQueues()
	{
		foreach (KeyValuePair<int, Queue<Blood>> entry in bloodQueue)
		{
			if(bloodQueue.ContainsKey(entry.Key))
			{
				foreach (Blood blood in entry.Value)
				{
					if(blood != null)
					{
						blood.Kill();
					}
				}
			}
		}
		bloodQueue.Clear();
	}

	private void LoadBlood(int id)
	{
		if(!bloodQueue.ContainsKey(id))
		{
			bloodQueue.Add(id, new Queue<Blood>());
		}
		
		Blood blood = (Blood)Instantiate(bloodTypes[id], new Vector3(0.0f, 200.0f, 0.0f), Quaternion.identity);
		blood.SetParent(_transform);
		bloodQueue[id].Enqueue(blood);
	}
	
	public void PutBlood(int id, Blood blood)
	{
		if(!bloodQueue.ContainsKey(id))
		{
			bloodQueue.Add(id, new Queue<Blood>());
		}

		// Each blood queue keeps at most five objects; a blood returned beyond that is not kept by
		// the pool.
		if(bloodQueue[id].Count < 5)
		{
			bloodQueue[id].Enqueue(blood);
		}
	}
	
	public Blood GetBlood(int id)
	{
		if(!bloodQueue.ContainsKey(id))
		{
			bloodQueue.Add(id, new Queue<Blood>());
		}

		if (bloodQueue[id].Count == 0)
		{
			// The clamp only picks the prefab, and the queue stays keyed by the raw id. Example:
			// with three bloodTypes, id 7 creates a bloodTypes[2] clone under key 7.
			int adjustedId = Mathf.Clamp(id, 0, bloodTypes.Length - 1);
			Blood blood = (Blood)Instantiate(bloodTypes[adjustedId], new Vector3(0.0f,200.0f,0.0f), Quaternion.identity);
			blood.SetParent(_transform);
			bloodQueue[id].Enqueue(blood);
		}
		return bloodQueue[id].Dequeue();
	}

	public void PutNumber(Multiplier popup)
	{
		numberPopups.Enqueue(popup);
	}
	
	public Multiplier GetNumber()
	{
		if(numberPopups.Count > 0)
		{
			return numberPopups.Dequeue();
		}
		else
		{
			// Created off screen at y = -100 when the queue is empty; null is returned only if the
			// result is not a Multiplier.
			Multiplier popup = Instantiate(numberPrefab, new Vector3(0.0f,-100.0f,0.0f), Quaternion.identity) as Multiplier;
			if(popup != null)
			{
				return popup;
			}
		}
		return null;
	}
}
