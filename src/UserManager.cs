/*
 * Keeps a shared registry of User objects, gives the first two auto-assigned users the master and
 * slave roles, and holds JsonFx reader and writer settings that both register the same custom
 * converters. Awake publishes the instance through a static field and keeps its object across
 * scene loads, while the user list and both roles are static fields. Removing a user clears any
 * role it held and tells the game, menu or level managers. The save methods walk the list and call
 * each user's own save routines.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using Pathfinding.Serialization.JsonFx;

public class UserManager : MonoBehaviour {
	
	/// <summary>
	/// Built in Awake, so these are null until Awake has run.
	/// </summary>
	public JsonReaderSettings readerSettings;
	public JsonWriterSettings writerSettings;
	
	public static UserManager inst = null;
	void Awake() {
		// Each Awake overwrites this, so the most recent instance wins.
		inst = this;

		DontDestroyOnLoad(this);

		readerSettings = new JsonReaderSettings();
		readerSettings.AddTypeConverter(new Pathfinding.Serialization.IntKeyDictionaryConverter());
        readerSettings.AddTypeConverter(new Pathfinding.Serialization.ItemConverter());
        readerSettings.AddTypeConverter(new Pathfinding.Serialization.ItemListConverter());
        readerSettings.AddTypeConverter(new Pathfinding.Serialization.OUintConverter());
        readerSettings.AddTypeConverter(new Pathfinding.Serialization.OIntConverter());
        readerSettings.AddTypeConverter(new Pathfinding.Serialization.OIntConverterArray());

		writerSettings = new JsonWriterSettings();
		writerSettings.AddTypeConverter(new Pathfinding.Serialization.IntKeyDictionaryConverter());
        writerSettings.AddTypeConverter(new Pathfinding.Serialization.ItemListConverter());
        writerSettings.AddTypeConverter(new Pathfinding.Serialization.ItemConverter());
        writerSettings.AddTypeConverter(new Pathfinding.Serialization.OUintConverter());
        writerSettings.AddTypeConverter(new Pathfinding.Serialization.OIntConverter());
        writerSettings.AddTypeConverter(new Pathfinding.Serialization.OIntConverterArray());
	}
	
	public static List<User> users = new List<User>();
	public static User master = null;
	public static User slave = null;
	/// <summary>
	/// An existing identifier returns that user unchanged, with no role change and no second
	/// LoadSettings. Among new users, the first with no master becomes master, the next becomes
	/// slave, and a third gets neither.
	/// </summary>
	public User CreateUser(string id, bool setMasterSlave=true) {

		User exists = users.Find(p => p.identifier == id);

		if(exists == null) {
			User u = new User(id);
			users.Add(u);
			if(setMasterSlave){
				if(master == null) {
					u.SetAsMaster();
				}
				else if(slave == null) {
					u.SetAsSlave();
				}
			}
			u.LoadSettings();
			return u;
		}
		else {
			return exists;
		}
	}
	/// <summary>
	/// Never assigns master or slave; for an existing user it only replaces ps4User.
	/// </summary>
	public User CreateUser_PS4(string id, PS4User ps4u) {

		User exists = users.Find(p => p.identifier == id);

		if(exists == null) {

			
				User u = new User(id);
				users.Add(u);
			
				u.ps4User = ps4u;
				u.LoadSettings();
				return u;
		
		}
		else {

			exists.ps4User = ps4u;
			return exists;
		}
	}

	/// <summary>
	/// Losing the master triggers a game clear. Losing the slave drops the second player in the
	/// menu if a MenuManager exists, otherwise in the level, and backs out of an open class-select
	/// screen.
	/// </summary>
	public void RemoveUser(User u) {
		if(users.Contains(u)) {
			users.Remove(u);
		}
		if(master == u) {
			master = null;
			GM.inst.ClearGameAskForNewMaster();
		}
		if(slave == u) {
			slave = null;
			if(MenuManager.inst != null) {
				MenuManager.inst.DropOutSecondPlayer(true);
				if(CharacterClassSelect.inst != null && CharacterClassSelect.inst._root.activeInHierarchy) {
					CharacterClassSelect.inst.OnB();
				}
			}
			else if(LevelManager.inst != null) {
				LevelManager.inst.DropOutSecondPlayer();
			}
		}
		// Only clears the local parameter; callers keep their reference.
		u = null;
	}
	/// <summary>
	/// Same as RemoveUser but sends no slave drop-out notifications.
	/// </summary>
	public void RemoveUserQuick(User u) {
		if(users.Contains(u)) {
			users.Remove(u);
		}
		if(master == u) {
			master = null;
			GM.inst.ClearGameAskForNewMaster();
		}
		if(slave == u) {
			slave = null;
		}
		u = null;
	}
	
	/// <summary>
	/// A null user only logs an error and keeps the current master, whereas SetSlave accepts null.
	/// </summary>
	public void SetMaster(User u) {
		if(u != null)
			master = u;
		else
			UnityEngine.Debug.LogError("*** FAILED TO SET FASTER FROM PS4");
	}
	public void SetSlave(User u) 
	{ 
		slave = u; 
	}
	
	public void SaveAllCharacters() {

		for(int i=0; i<users.Count; i++) { 
			if(users[i] != null)
				users[i].Save_Characters(); 
		}
	}

	/// <summary>
	/// With includeCharacters false, only stash, settings, dragon and achievements are saved.
	/// </summary>
	public void SaveAllUserData(bool includeCharacters) {
		for(int i=0; i<users.Count; i++) { 
			if(users[i] != null) {
				if(includeCharacters) users[i].Save_Characters(); 
				users[i].Save_Stash();
				users[i].SaveSettings();
				users[i].Save_Dragon();
				users[i].Save_Achievements();
			}
		}
	}
}
