/*
 * Keeps objective results for each adventure in a static list and judges them when an adventure
 * ends. LoadObjectivesForAdventure selects or creates the record for an id and must run before
 * NotifyAdventureComplete. That method reads the record and sets each listed objective that is
 * still false from current game state: the enemy list, the main character's sprint time and
 * deaths, and each level character's deaths. Objectives absent from a record's dictionary are
 * never evaluated.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ObjectiveManager
{
    /// <summary>
    /// One record per adventure id, matched by exact string; LoadObjectivesForAdventure appends to
    /// this list and never removes from it.
    /// </summary>
    public static List<AdventureObjectiveData> data = new List<AdventureObjectiveData>();

    /// <summary>
    /// Record chosen by the most recent LoadObjectivesForAdventure call; null until that call.
    /// </summary>
    private static AdventureObjectiveData loadedData = null;

    public static void LoadObjectivesForAdventure(string id)
    {
        AdventureObjectiveData adventureData = data.Find((AdventureObjectiveData p) => { return p.id == id; });
        if (adventureData == null)
        {
            // A new record starts with an empty objectives dictionary, so NotifyAdventureComplete
            // judges nothing for it until entries are added.
            adventureData = new AdventureObjectiveData(id);
            data.Add(adventureData);

            uTools.Log("No AdventureObjectiveData found, making a new one", Color.cyan);
        }

        loadedData = adventureData;
    }

    public static void NotifyAdventureComplete()
    {
        if(loadedData == null)
        {
            uTools.LogError("Finished a level and had no objective adventure data!");
            return;
        }

        #region kill all enemies
        if(loadedData.objectives.ContainsKey((int)ObjectiveType.KillAllEnemies))
        {
            // Only false entries are re-judged, so a completed objective stays true through later
            // completions of the same adventure.
            if(loadedData.objectives[(int)ObjectiveType.KillAllEnemies] == false)
            {
                loadedData.objectives[(int)ObjectiveType.KillAllEnemies] = (EnemyManager.inst.enemyList.Count == 0);
                uTools.Log("KillAllEnemies complete: " + loadedData.objectives[(int)ObjectiveType.KillAllEnemies]);
            }
        }
        #endregion kill all enemies

        #region no sprints
        if (loadedData.objectives.ContainsKey((int)ObjectiveType.NoSprint))
        {
            if (loadedData.objectives[(int)ObjectiveType.NoSprint] == false)
            {
                loadedData.objectives[(int)ObjectiveType.NoSprint] = (GM.theCharacter.tempPlayerStats.timeSprinting == 0);
                uTools.Log("NoSprint complete: " + loadedData.objectives[(int)ObjectiveType.NoSprint]);
            }
        }
        #endregion no sprints

        #region no deaths
        if (loadedData.objectives.ContainsKey((int)ObjectiveType.NoDeaths))
        {
            if (loadedData.objectives[(int)ObjectiveType.NoDeaths] == false)
            {
                loadedData.objectives[(int)ObjectiveType.NoDeaths] = (GM.theCharacter.tempPlayerStats.playerDeaths == 0);
                uTools.Log("NoDeaths complete: " + loadedData.objectives[(int)ObjectiveType.NoDeaths]);
            }
        }
        #endregion no deaths

        #region one player no deaths
        if (loadedData.objectives.ContainsKey((int)ObjectiveType.OnePlayerNoDeaths))
        {
            if (loadedData.objectives[(int)ObjectiveType.OnePlayerNoDeaths] == false)
            {
                // True when at least one character in LevelManager.inst._characters has zero
                // deaths; an empty character list leaves it false. Example: deaths 2, 0, 1 give
                // true.
                bool result = false;

                for(int i=0; i<LevelManager.inst._characters.Count; ++i)
                {
                    if(LevelManager.inst._characters[i].rpgCharacter.tempPlayerStats.playerDeaths == 0)
                    {
                        result = true;
                    }
                }

                loadedData.objectives[(int)ObjectiveType.OnePlayerNoDeaths] = result;
                uTools.Log("OnePlayerNoDeaths complete: " + loadedData.objectives[(int)ObjectiveType.OnePlayerNoDeaths]);
            }
        }
        #endregion one player no deaths
    }

    public static string GetObjectiveDescription(ObjectiveType type)
    {
        switch(type)
        {
            case ObjectiveType.KillAllEnemies: return "KILL ALL ENEMIES IN THE LEVEL";
            case ObjectiveType.NoDeaths: return "COMPLETE THE ADVENTURE WITHOUT BEING KILLED";
            case ObjectiveType.NoSprint: return "COMPLETE THE ADVENTURE WITHOUT SPRINTING";
            case ObjectiveType.OnePlayerNoDeaths: return "ONE PLAYER MUST NOT DIE";
        }
        // Returned for any type without a case above.
        return "NO DESCRIPTION";
    }
}

public class AdventureObjectiveData
{
    public string id;
    /// <summary>
    /// Maps an objective type, cast to int, to whether it has been completed.
    /// </summary>
    public Dictionary<int, bool> objectives;

    public AdventureObjectiveData()
    {
        id = String.Empty;
        objectives = new Dictionary<int, bool>();
    }
    public AdventureObjectiveData(string id)
    {
        this.id = id;
        objectives = new Dictionary<int, bool>();
    }

    /// <summary>
    /// Returns the number of entries and splits them by key: keys below 100 count as singleplayer,
    /// keys of 100 and above as multiplayer. Example: keys 0, 1 and 100 return 3, with singleplayer
    /// 2 and multiplayer 1.
    /// </summary>
    public int GetObjectiveCount(out int singleplayer, out int multiplayer)
    {
        singleplayer = 0;
        multiplayer = 0;

        int count = 0;
        foreach(KeyValuePair<int,bool> pair in objectives)
        {
            count++;
            if (pair.Key < 100)
            {
                ++singleplayer;
            }
            else
            {
                ++multiplayer;
            }
        }
        return count;
    }

    public int TotalObjectives
    {
        get { return objectives.Count; }
    }

    /// <summary>
    /// Counts the entries whose value is true; with an empty dictionary both this and
    /// TotalObjectives are 0.
    /// </summary>
    public int CompletedObjectives
    {
        get
        {
            int count = 0;
            foreach (KeyValuePair<int, bool> pair in objectives)
            {
                count += (pair.Value ? 1 : 0);
            }
            return count;
        }
    }

    public override string ToString()
    {
        return String.Format("Objectives for level {0} : {1}/{2}", id, CompletedObjectives, TotalObjectives);
    }
}
