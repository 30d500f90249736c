/*
 * A sliding door prop. Opening tweens slidingRoot to the slideOpen offset and grows the tile by
 * the gap between the door's Y and the tile top. Closing tweens it back to local zero, and only
 * when that tween ends is the tile returned to its recorded height. While the door is enabled it
 * handles LevelManager hooks that initialise, reset and query its onOpened and onClosed lists.
 * Those lists fire when a tween completes, but only later than 2.5 seconds after initialisation.
 * Walkability follows the door: when it is open the nearest path node is walkable and the tile is
 * not.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sliding : MonoBehaviour
{
    public Transform _transform;
    public Transform slidingRoot;
    public Transform navPoint;
    public GameObject directionArrow;
    public bool open;
    public bool test;
    public AudioSource sfx;

    /// <summary>
    /// Found once from navPoint and then cached, so later calls reuse the first node found.
    /// </summary>
    private FeatherPath.Node node;
    private FeatherPath.Node tileNode;
    public Vector3 slideOpen = Vector3.zero;
    public Prop _prop;
    public Tile _tile;
    /// <summary>
    /// World Y of the tile top, recorded whenever the tile size changes; CloseUpTile grows the tile
    /// back toward this value.
    /// </summary>
    private float originalTileY;
    private float deltaY;
    public bool eventDriven;
    /// <summary>
    /// Stays false until the first OnLogicGateChanged call; until then SetDoorState does not update
    /// walkability.
    /// </summary>
    private bool isReady = false;
    public List<EventReference> onOpened = new List<EventReference>();
    public List<EventReference> onClosed = new List<EventReference>();

    /// <summary>
    /// -1 means events are not initialised; both tween callbacks test for it before firing
    /// anything.
    /// </summary>
    private float gameStartTime = -1.0f;

    /// <summary>
    /// Each subscription is undone in OnDisable, so a disabled door gets no level event callbacks.
    /// </summary>
    void OnEnable()
    {
        LevelManager.onInitialiseEvents += InitialiseEvents;
        LevelManager.onPostInitialiseEvents += PostInitialiseEvents;
        LevelManager.onResetEvents += ResetEvents;
        LevelManager.onCheckEvents += CheckEvents;
        LevelManager.getEventsWithTarget += GetEventsWithTarget;
    }

    void OnDisable()
    {
        LevelManager.onInitialiseEvents -= InitialiseEvents;
        LevelManager.onPostInitialiseEvents -= PostInitialiseEvents;
        LevelManager.onResetEvents -= ResetEvents;
        LevelManager.onCheckEvents -= CheckEvents;
        LevelManager.getEventsWithTarget -= GetEventsWithTarget;
    }

    void GetEventsWithTarget(EventReceiver er, ref List<EventReference> result, ref List<GameObject> sources)
    {
        EventReceiver.GetReferencesWithTarget(onOpened, gameObject, er, ref result, ref sources);
        EventReceiver.GetReferencesWithTarget(onClosed, gameObject, er, ref result, ref sources);
    }

    void InitialiseEvents()
    {
        gameStartTime = Time.time;

        EventReceiver.InitialiseEvents(onOpened, gameObject);
        EventReceiver.InitialiseEvents(onClosed, gameObject);
    }

    void PostInitialiseEvents()
    {
        EventReceiver.PostInitialiseEvents(onOpened, gameObject);
        EventReceiver.PostInitialiseEvents(onClosed, gameObject);
    }

    void ResetEvents()
    {
        gameStartTime = -1.0f;

        EventReceiver.ResetEvents(onOpened);
        EventReceiver.ResetEvents(onClosed);
    }

    void CheckEvents(int id)
    {
        EventReceiver.ClearEventsWithID(ref onOpened, id);
        EventReceiver.ClearEventsWithID(ref onClosed, id);
    }

    public void OnEnterCraft()
    {
        SetDoorState(false);
        if (directionArrow != null)
        {
            directionArrow.SetActive(true);
        }
    }

    public void OnEnterGameplay()
    {
        SetDoorState(false);
        if (directionArrow != null)
        {
            directionArrow.SetActive(false);
        }
    }

    /// <summary>
    /// The tile is taken from the prop on first use; with no tile the call returns before any
    /// tween, sound or state change. Each branch kills running tweens on slidingRoot first, so a
    /// new open or close replaces one still in progress.
    /// </summary>
    public void SetDoorState(bool state)
    {
        if(_tile == null)
        {
            _tile = _prop.tile;
            if (_tile != null)
            {
                OnTileSizeChanged();
            }
            else
            {
                return;
            }
        }

        if (state)
        {
            Go.killAllTweensWithTarget(slidingRoot);
            Go.to(slidingRoot, 2.0f, new GoTweenConfig().localPosition(slideOpen, false).setEaseType(GoEaseType.BackOut).onComplete(OnFinishedOpen));
            // The tile grows as soon as opening starts, not when the tween ends. Example: door at
            // Y 3.0 and tile top at 1.0 gives deltaY 2.0.
            deltaY = _transform.position.y - _tile._centerTop.y;
            _tile.GrowHeightRealtime(deltaY, true, false, false);
        }
        else
        {
            Go.killAllTweensWithTarget(slidingRoot);
            Go.to(slidingRoot, 2.0f, new GoTweenConfig().localPosition(Vector3.zero, false).setEaseType(GoEaseType.BackOut).onComplete(CloseUpTile));
        }

        // open still holds the previous state here, so sound plays only on a real change, outside
        // the editor.
        if (open != state && GM.inst.state != GameState.Editor && GM.CanSFX())
        {
            sfx.volume = UserManager.master.s.volumeSound;

            // In split-screen mode, play on the first player's position instead of 
            // on the source.
            if (CameraManager.inst.isSplitscreen)
                AudioSource.PlayClipAtPoint(sfx.clip, LevelManager.inst._characters[0]._transform.position, UserManager.master.s.volumeSound);
            else
                sfx.Play();
        }

        // SetNode reads open, so it has to be assigned before that call.
        open = state;

        if (isReady)
        {
            SetNode();
        }
    }

    public void OnFinishedOpen(AbstractGoTween tween)
    {
        // A 2-second tween started at initialisation ends inside this 2.5-second window and fires
        // nothing. Example: initialised at t=10 and finished at t=12 gives 2 < 2.5, so no event.
        if (Time.time - gameStartTime > 2.5f && gameStartTime != -1.0f)
            EventReceiver.FireEvents(onOpened, gameObject, _tile._ID);
    }

    public void CloseUpTile(AbstractGoTween tween)
    {
        // Negative while the tile is taller than recorded. Example: recorded 1.0 and current top
        // 3.0 gives -2.0, which shrinks it back.
        deltaY = originalTileY - _tile._centerTop.y;
        _tile.GrowHeightRealtime(deltaY, true, false, false);

        if (Time.time - gameStartTime > 2.5f && gameStartTime != -1.0f)
            EventReceiver.FireEvents(onClosed, gameObject, _tile._ID);
    }

    public void OnTileSizeChanged()
    {
        if(_tile != null)
        {
            // This is the world Y of the tile's top, compared against the top again on close.
            originalTileY = _tile._centerTop.y;
            SetNode();
        }
    }

    void SetNode()
    {
        if (node == null)
        {
            node = FeatherPath.inst.GetNearest(navPoint.position);
        }

        // The node is walkable while the door is open, and the tile under the door is unwalkable
        // while it is open.
        if (node != null)
        {
            FeatherPath.inst.SetNodeWalkable(node, open);
        }

        _tile.SetWalkable(!open);
    }

    public void OnLogicGateChanged(bool state)
    {
        if (eventDriven)
            return;

        // The first gate change only arms the door and its state is not applied.
        if (!isReady)
        {
            isReady = true;
        }
        else
        {
            SetDoorState(state);
        }
    }
}
