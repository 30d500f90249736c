using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Editor-placed tile node that an NPC or an enemy marker can be sent to by a logic event. The
/// node is seen in craft mode only.
/// </summary>
public class GoToNode : MonoBehaviour
{
	public static List<GoToNode> goToNodes = new List<GoToNode>();

	public Tile _tile;
	public Transform _transform;
	public GameObject root;
	public GoToNodeType nodeType = GoToNodeType.NPC;
	public NPCMarker targetNPC;
	public EnemyMarker targetEnemy;

	void Awake()
	{
		_transform = transform;
	}

	public static GoToNode AddGoToNode(Tile t)
	{
		if (t == null || LevelManager.inst == null)
		{
			Debug.LogError("ERROR PLACING GOTO NODE");
			return null;
		}
		GoToNode node = Instantiate(LevelManager.inst._goToNode, t._centerTop, Quaternion.identity) as GoToNode;
		if (node != null)
		{
			node._tile = t;
			t._goToNode = node;
			goToNodes.Add(node);
		}
		return node;
	}

	/// <summary>Unlinks the tile and the list before the node is destroyed.</summary>
	public static void RemoveGoToNode(GoToNode node)
	{
		if (node != null)
		{
			if (node._tile != null)
				node._tile._goToNode = null;
			goToNodes.Remove(node);
			Destroy(node.gameObject);
		}
	}

	public static void NotifyGoToNodesCraftModeStart()
	{
		for (int i = 0; i < goToNodes.Count; i++)
		{
			if (goToNodes[i] != null && goToNodes[i].root != null)
				goToNodes[i].root.SetActive(true);
		}
	}

	public static void NotifyGoToNodesGameModeStart()
	{
		for (int i = 0; i < goToNodes.Count; i++)
		{
			if (goToNodes[i] != null && goToNodes[i].root != null)
				goToNodes[i].root.SetActive(false);
		}
	}

	/// <summary>A node has one target at a time; assigning one also sets the node's type.</summary>
	public void AssignTarget(NPCMarker npc)
	{
		targetNPC = npc;
		targetEnemy = null;
		nodeType = GoToNodeType.NPC;
	}

	public void AssignTarget(EnemyMarker enemy)
	{
		targetEnemy = enemy;
		targetNPC = null;
		nodeType = GoToNodeType.Enemy;
	}

	public void ClearTarget()
	{
		targetNPC = null;
		targetEnemy = null;
	}

	/// <summary>"NONE" without a target, else its type and tile, e.g. "NPC 42".</summary>
	public string GetTargetString()
	{
		if (targetNPC != null)
			return string.Format("NPC {0}", targetNPC.tile != null ? targetNPC.tile._ID : -1);
		if (targetEnemy != null)
			return string.Format("{0} {1}", string.IsNullOrEmpty(targetEnemy.enemyName) ? "ENEMY" : targetEnemy.enemyName.ToUpper(), targetEnemy.tile != null ? targetEnemy.tile._ID : -1);
		return "NONE";
	}
}
