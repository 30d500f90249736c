/*
 * Holds the full content of one level: its id, an internal version and one list per kind of placed
 * element, from tiles and props to markers, logic pieces, effects and audio. The id and
 * internalVersion match the fields of the same names on Adventure, which holds this object in its
 * data field. Each list is created with its instance, so a new level starts with every list
 * present and empty.
 */
using System.Collections.Generic;

/// <summary>
/// The level itself, saved as {id}.bytes (compressed JSON). Every list starts empty, because the
/// loaders walk them without null checks.
/// </summary>
public class AdventureData
{
	public string id = string.Empty;
	public int internalVersion;

	public List<TileData> tiledata = new List<TileData>();
	public List<PropData> propdata = new List<PropData>();
	public List<MarkerData> markerData = new List<MarkerData>();
	public List<EnemyMarkerData> enemyMarkerData = new List<EnemyMarkerData>();
	public List<NPCMarkerData> npcMarkerData = new List<NPCMarkerData>();
	public List<LogicGateData> logicGateData = new List<LogicGateData>();
	public List<LevelTriggerData> levelTriggerData = new List<LevelTriggerData>();
	public List<EnemySpawnerData> spawnerData = new List<EnemySpawnerData>();
	public List<LogicBlockData> logicBlocks = new List<LogicBlockData>();
	public List<LogicSwitchData> logicSwitches = new List<LogicSwitchData>();
	public List<NotificationData> notifications = new List<NotificationData>();
	public List<GoToNodeData> goToNodes = new List<GoToNodeData>();
	public List<LogicRandomData> logicRandoms = new List<LogicRandomData>();
	public List<LogicVFXData> logicVFXs = new List<LogicVFXData>();
	public List<LogicCameraShakeData> cameraShakes = new List<LogicCameraShakeData>();
	public List<LogicAudioClipData> audioClips = new List<LogicAudioClipData>();
}
