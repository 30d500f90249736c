/*
 * Builds a staircase from a fixed array of StepPiece slots, and also runs in edit mode. ReAdd
 * activates slots in order for as long as each one lies above Y 0.5 and overlaps only tile
 * colliders named "Step", then hides the rest. Rebuild raycasts down from each piece to set
 * walkability of the tile below and size the piece's colliders. It does this only in Game or Test
 * state and not while firstBuild is set. The object lists itself in LevelManager's rebuild list on
 * Start and leaves it on destroy; piece colliders are off in craft and on in gameplay.
 */
using UnityEngine;
[ExecuteInEditMode]
public class Steps : MonoBehaviour
{
    public Prop myProp;
    public StepPiece[] pieces;
    [HideInInspector]
    public LayerMask lm;
    [HideInInspector]
    public bool finished;
    [HideInInspector]
    public int count;
    public bool firstBuild = true;

    void Start()
    {
        if (LevelManager.inst != null)
        {
            if (!LevelManager.inst._itemsToRebuild.Contains(gameObject))
            {
                LevelManager.inst._itemsToRebuild.Add(gameObject);
            }
        }
        // Bit mask for the "Tile" layer, used by both the overlap test and the raycast.
        lm = 1 << LayerMask.NameToLayer("Tile");
        // ReAdd clears firstBuild, so the Rebuild that follows here is not skipped for that
        // reason.
        ReAdd();
        Rebuild();
        OnEnterCraft();
    }

    private void OnDestroy()
    {
        if (LevelManager.inst != null)
        {
            if (LevelManager.inst._itemsToRebuild.Contains(gameObject))
            {
                LevelManager.inst._itemsToRebuild.Remove(gameObject);
            }
        }
    }

    public void ReAdd()
    {
        finished = false;
        count = 0;
        // Stops at the first slot that fails or once every slot is used; count ends as the number
        // of active pieces.
        while (!finished && count < pieces.Length)
        {
            AddPiece();
        }

        // Every slot after the first failure stays hidden, even ones that would fit.
        if (count < pieces.Length)
        {
            for (int i = count; i < pieces.Length; i++)
            {
                pieces[i].gameObject.SetActive(false);
            }
        }

        if (myProp.isPreview)
        {
            OnEnterCraft();
        }

        firstBuild = false;
    }

    public void Rebuild()
    {
        for (int i = 0; i < pieces.Length; i++)
        {
            SetWalkableUnder(pieces[i]._item.position, pieces[i]._tile, !pieces[i].gameObject.activeSelf, i);
            pieces[i]._tile.RepositionNode();
        }
    }

    void SetWalkableUnder(Vector3 posFrom, Tile t, bool state, int pieceID)
    {
        // && binds tighter than ||, so this returns outside Game and Test states, or whenever
        // firstBuild is set.
        if (GM.inst.state != GameState.Game && GM.inst.state != GameState.Test || firstBuild)
            return;
        posFrom.y -= 0.1f;
        RaycastHit hit;
        if (Physics.Raycast(posFrom, -Vector3.up, out hit, 10.0f, lm))
        {
            // Example: a hit 1.2 below makes the tile unwalkable, and a hit 2.0 below leaves it
            // walkable; the distance also becomes the collider height.
            bool tileStatus = hit.distance < 1.65f;
            
            Tile tl = hit.collider.gameObject.GetComponent<Tile>();
            if (tl != null)
            {
                tl.SetWalkable(!tileStatus);
            }
            pieces[pieceID].SetCollidersHeight(hit.distance);
        }
        else
        {
            // Nothing on the tile layer within 10 units gives the thin-slab collider shape.
            pieces[pieceID].SetCollidersHeight(false);
        }
    }
    public virtual void AddPiece()
	{
		Vector3 myDir = pieces[count]._item.position;
        StepPiece p = null;
		// A slot at or below Y 0.5 ends the staircase.
		if(myDir.y > 0.5f)
		{
			Collider[] hits = Physics.OverlapSphere(myDir, 0.2f, lm);
			bool status = true;
			for(int i = 0; i < hits.Length; i++)
			{
				// Any overlapping tile collider whose name lacks "Step" blocks the slot; an empty
				// overlap counts as free.
				if(!hits[i].name.Contains("Step"))
				{
					status = false;
				}
			}
			if(status)
			{
				p = pieces[count];
				p.gameObject.SetActive(true);
				p._tile.Instantiate();

				// Never ever add steps to the node.  They're rebuilt constantly so the node will never be inserted and will be missing from the graph, resulting in gold-skulls and cats 
				// with no where to go.  We never want to remove the node either because steps, even when removed, can come back during gameplay and everything breaks when there's no node.
				p._tile._node = null;

				p._tile.CheckNodeSpecial2();

				count++;
			}
			else
			{
				finished = true;
			}
		}
		else
		{
			finished = true;
		}
	}
    /// <summary>
    /// Colliders on every active piece are enabled before any neighbour search runs.
    /// </summary>
    public void OnEnterGameplay()
    {
        for (int i = 0; i < pieces.Length; i++)
        {
            if (pieces[i].gameObject.activeSelf)
                pieces[i].SetColliders(true);
        }

        for (int i = 0; i < pieces.Length; i++)
        {
            if (pieces[i].gameObject.activeSelf)
            {
                pieces[i]._tile.FindNoJumpNeighbours();
            }
        }
    }

    public void OnEnterCraft()
    {
        for (int i = 0; i < pieces.Length; i++)
        {
            if(pieces[i].gameObject.activeSelf)
                pieces[i].SetColliders(false);
        }
    }

    void OnDrawGizmosSelected()
    {
        for(int i = 0; i < pieces.Length; i++)
        {
            Gizmos.color = Color.white;
            Gizmos.DrawWireSphere(pieces[i]._item.position, 0.5f);
        }
    }
}
