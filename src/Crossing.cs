/*
 * A rotating crossing that swaps which pair of its four nearest pathfinding nodes is walkable each
 * time its logic gate changes, after the first signal. Each turn tweens the root 90 degrees and
 * updates the nodes when the tween completes. Editor and gameplay entry reset it to direction 0.
 */
using UnityEngine;


public class Crossing : MonoBehaviour 
{
	public Transform root;
	public Transform[] nodeRoots;
	public int direction;

	FeatherPath.Node[] nodes = new FeatherPath.Node[4];

	public void OnEnterCraft()
	{
		SetRotate();
	}

	public void OnEnterGame()
	{
		SetRotate();
	}

	void ResetRotate()
	{
		// Nodes are looked up once, nearest to each nodeRoot, and reused afterwards.
		if (nodes[0] == null)
		{
			for (int i = 0; i < nodes.Length; i++)
			{
				nodes[i] = FeatherPath.inst.GetNearest(nodeRoots[i].position);
			}
		}

		Go.killAllTweensWithTarget(root);
		direction = 0;
		root.localEulerAngles = Vector3.zero;
		SetNodes(null);
	}

	public void SetRotate(bool turn = false)
	{
		if (turn)
		{
			// Toggles are ignored while a turn tween runs; SetNodes clears rotating when the tween
			// ends.
			if (!rotating)
			{
				rotating = true;

				if (direction == 0)
				{
					direction = 1;
				}
				else
				{
					direction = 0;
				}
	
				// Relative flag set, so each turn adds a further 90 degrees, while direction only
				// alternates between 0 and 1.
				GoTweenConfig config = new GoTweenConfig().localRotation(new Vector3(0, 90, 0), true).setEaseType(GoEaseType.QuadInOut);
				config.onComplete(SetNodes);
				Go.to(root, 0.5f, config);
			}

		}
		else //set to default from editor
		{
			ResetRotate();
		}

	}

	bool isReady;
	bool rotating;

	public void SetNodes(AbstractGoTween tween)
	{

		// Direction 0 makes nodes 0 and 2 walkable and blocks 1 and 3; direction 1 swaps them.
		if (direction == 0)
		{
			FeatherPath.inst.SetNodeWalkable(nodes[0], true, false);
			FeatherPath.inst.SetNodeWalkable(nodes[1], false, false);
			FeatherPath.inst.SetNodeWalkable(nodes[2], true, false);
			FeatherPath.inst.SetNodeWalkable(nodes[3], false, false);
		}
		else
		{
			FeatherPath.inst.SetNodeWalkable(nodes[0], false, false);
			FeatherPath.inst.SetNodeWalkable(nodes[1], true, false);
			FeatherPath.inst.SetNodeWalkable(nodes[2], false, false);
			FeatherPath.inst.SetNodeWalkable(nodes[3], true, false);
		}

		rotating = false;
	}
	
	public void OnLogicGateChanged(bool state)
	{
		// The first gate signal only arms the crossing; each later signal rotates it.
		if (!isReady)
		{
			isReady = true;
			return;
		}

		SetRotate(true);
	}
}
