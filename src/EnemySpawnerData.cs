using System.Collections.Generic;

/// <summary>
/// Save form of an EnemySpawner: its tile, the two chosen enemies, the cap and frequency, the
/// difficulties it spawns on and the events fired when its enemies die.
/// </summary>
public class EnemySpawnerData
{
	public int tID = -1;
	public int e1;
	public int e2;
	public int cap;
	public float f;
	public bool easy = true;
	public bool normal = true;
	public bool hard = true;
	public List<EventReference> killed = new List<EventReference>();

	public EnemySpawnerData()
	{
	}

	public EnemySpawnerData(EnemySpawner from)
	{
		// The event list is prepared then shared with the spawner, as the other logic data does.
		for (int i = 0; i < from.onKilled.Count; i++)
		{
			from.onKilled[i].PrepareForSave();
		}
		tID = from._prop.tile._ID;
		e1 = from.chosenEnemy1;
		e2 = from.chosenEnemy2;
		cap = from.spawnCap;
		f = from.spawnFrequency;
		easy = from.allowEasy;
		normal = from.allowNormal;
		hard = from.allowHard;
		killed = from.onKilled;
	}
}
