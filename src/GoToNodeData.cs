/// <summary>
/// Save form of a GoToNode: its tile, whether it leads an NPC or an enemy (t, a GoToNodeType) and
/// the tile of the marker it leads (tgt, -1 for none).
/// </summary>
public class GoToNodeData
{
	public int tID = -1;
	public int t;
	public int tgt = -1;

	public GoToNodeData()
	{
	}

	public GoToNodeData(GoToNode from)
	{
		tID = from._tile._ID;
		t = (int)from.nodeType;
		if (from.targetNPC != null && from.targetNPC.tile != null)
		{
			tgt = from.targetNPC.tile._ID;
		}
		else if (from.targetEnemy != null && from.targetEnemy.tile != null)
		{
			tgt = from.targetEnemy.tile._ID;
		}
	}
}
