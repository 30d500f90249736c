/*
 * Connects event references to an EnemyMarker: SPAWN shows an optional effect and spawns after a
 * half-second wait, while ATTACK PLAYER and the SWITCH TO actions change the spawned enemy's
 * behaviour. Initialising a SPAWN reference sets the marker's suspendSpawn flag, which DelaySpawn
 * clears just before calling Spawn and ResetEvent clears along with hasFired. In an online game
 * the Spawn, ATTACK PLAYER and SWITCH TO handlers return early on every client but the Photon
 * master.
 */
using UnityEngine;
using System.Collections;

public class EventReceiver_Enemy : EventReceiver 
{
	public EnemyMarker _enemy;
	public GameObject spawnEffect;
	
	/// <summary>
	/// Makes Spawn act once per reset; only ResetEvent clears it.
	/// </summary>
	bool hasFired = false;

   #region Properties
   public override int id {  get 
     { 
         if (_enemy != null && _enemy.tile != null)
            cachedIndex = _enemy.tile._ID;
            
         return cachedIndex;
        }
   }

   public override string publicName {
      get
      {
         if (_enemy != null)
            {
               if (!string.IsNullOrEmpty(_enemy.enemyGameName))
                  return _enemy.enemyGameName;
               else
                  return _enemy.enemyName;
            }
            else
               return string.Empty;
        }
   }

   public override Tile _tile
   {
      get
        { 
           if (_enemy != null)
              return _enemy.tile;
           else
              return base._tile;
        }
   }
   #endregion

   public override void SetupEvents()
   {
      base.SetupEvents();

      availableActions.Add("SPAWN", Spawn);
      availableActions.Add("ATTACK PLAYER", AttackPlayer);
		availableActions.Add("SWITCH TO: ATTACK", SwitchToAttack);
		availableActions.Add("SWITCH TO: DEFEND", SwitchToDefend);
   }

   public override void InitialiseEvent(EventReference er, GameObject source)
   {
      base.InitialiseEvent(er, source);

      if (er.action == "SPAWN")
      {
         _enemy.suspendSpawn = true;
      }
   }

   public override void ResetEvent()
   {
      base.ResetEvent();

		hasFired = false;
      _enemy.suspendSpawn = false;
   }

   #region Events
   public void Spawn()
   {
		if (hasFired)
			return;

		// Non-master clients return before hasFired is set, so they stay unfired.
		if (NM.inst.isOnlineGame)
			if (!PhotonNetwork.isMasterClient)
				return;
		
		// Set before the coroutine starts, so a second SPAWN during the half-second wait is
		// ignored.
		hasFired = true;
		StartCoroutine(DelaySpawn());
   }

	IEnumerator DelaySpawn()
	{
		if (spawnEffect != null)
		{
			GameObject go = (GameObject)GameObject.Instantiate(spawnEffect, _enemy._transform.position, _enemy._transform.rotation);
			
			LevelManager.inst.AddPlayOnlyGameObject(go);
		}
		
		yield return new WaitForSeconds(0.5f);
		
		// The state is checked after the wait, so if the game left Test or Game meanwhile the
		// enemy is not spawned and suspendSpawn stays true.
		if (GM.inst.state == GameState.Test || GM.inst.state == GameState.Game)
		{
			_enemy.suspendSpawn = false;
		   _enemy.Spawn();
		}
		
		// The AMBUSH award is granted only in Test state, guarded by Awarded.
		if (GM.inst.state == GameState.Test)
		{
			if (!UserManager.master.Awarded("AMBUSH"))
				UserManager.master.Award("AMBUSH", -1f);
		}
	}

   public void AttackPlayer()
   {
		if (_enemy == null || GM.theCharacter == null)
			return;

		if (NM.inst.isOnlineGame)
			if (!PhotonNetwork.isMasterClient)
				return;

      if (_enemy.spawnedEnemy != null)
      {
         CharController c = GM.theCharacter.controller;
			
			if (c == null){
				return;
			}
			
			// If victim enemy is not attacking we want to make it attack
			if (_enemy.spawnedEnemy.behaviourData.behaviourType == BehaviourType.Defend)
			{
				_enemy.spawnedEnemy.behaviourData.behaviourType = BehaviourType.Attack;
			}

			_enemy.spawnedEnemy.OnTriggerEnter(c._collider); // Enemy alerted to player presence
			// Raises aggression toward the player's controller by 100, or starts it at 100; an
			// existing 30 becomes 130.
			if (_enemy.spawnedEnemy.aggression.ContainsKey(c))
			{
				_enemy.spawnedEnemy.aggression[c] += 100;
			}
			else
			{
				_enemy.spawnedEnemy.aggression.Add(c, 100);
			}

			_enemy.spawnedEnemy.UpdateTarget();

			// Only after the target is updated is the AI state forced to CombatPathfinding.
			_enemy.spawnedEnemy.SwitchAIState(EnemyStates.CombatPathfinding);
      }
   }
	
	public void SwitchToAttack()
	{
		if (_enemy == null || GM.theCharacter == null)
			return;

		if (NM.inst.isOnlineGame)
			if (!PhotonNetwork.isMasterClient)
				return;
		
		if (_enemy.spawnedEnemy != null)
		{
			_enemy.spawnedEnemy.behaviourData.behaviourType = BehaviourType.Attack;
		}
	}

	public void SwitchToDefend()
	{
		if (_enemy == null || GM.theCharacter == null)
			return;

		if (NM.inst.isOnlineGame)
			if (!PhotonNetwork.isMasterClient)
				return;
		
		if (_enemy.spawnedEnemy != null)
		{
			_enemy.spawnedEnemy.behaviourData.behaviourType = BehaviourType.Defend;
		}
	}
   #endregion 

   void Reset()
   {
      receiverType = ReceiverType.Enemy;
      _enemy = GetComponent<EnemyMarker>();
   }
}
