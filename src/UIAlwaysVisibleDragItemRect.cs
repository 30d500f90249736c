/*
 * Keeps a highlighted widget within its scroll view's clipped panel by comparing world-space
 * corners and moving the scroll bars each frame. It runs only when widget, scroll view and
 * controller keys are all assigned and the keys report a highlight. The relevant player must also
 * be using a controller, under the same player checks as UIAlwaysVisibleDragItem. Vertical speed
 * changes when a large adventure gallery is open, and every bar value is clamped to 0..1.
 */
using System;
using System.Linq;

using UnityEngine;


public class UIAlwaysVisibleDragItemRect : MonoBehaviour
{
    public bool         enableDragLocking = false;
    public UIControllerKeys key = null;
    public UIScrollView       draggablePanel;

    public bool checkY = false;
    public bool checkX = false;
    public float scrollSpeed = 2.0f;

    public bool multiplayerKey;
    public int playerId;

    public bool characterPanel = false;

    public UIWidget     widget;

    float       pauseTime;

    void Update () {

        if (GM.isQuitting || widget == null || draggablePanel == null || key == null )
            return;

        if (this.key != null)
        {
            this.enableDragLocking = this.key.isHighlighted;
        }

        if (this.enableDragLocking == false)
            return;

        if (GM.theCharacters.Count < 2 && GM.theCharacter.inputMode != InputMode.Controller )
        {
            return;
        }

        if (LevelManager.inst != null && LevelManager.inst._characters.Count > 1 && playerId < GM.theCharacters.Count)
        {
            if (multiplayerKey)
            {
                if (GM.theCharacters[playerId].inputMode != InputMode.Controller)
                    return;
            }
        }
        else
        if (MenuManager.inst != null && GM.theCharacter != null)
        {
            {
                if (multiplayerKey)
                {
                    if ( playerId >= GM.theCharacters.Count || GM.theCharacters[playerId].inputMode != InputMode.Controller )
                        return;
                }
            }
        }
        else
        {
            if (GM.theCharacters.Count > 1 && GM.theCharacters[playerId].inputMode != InputMode.Controller)
            {
                return;
            }
        }

        // The default vertical rate is 2 units of bar value per second.
        const float mult = 2.0f;


        if (checkY)
        {
            float speed_mod = Time.deltaTime * mult;
            // For adventure galleries with more than 36 stubs the default rate is replaced. With
            // the tags gallery also open it becomes scrollSpeed per second. Otherwise it scales
            // with how far the widget overshoots the panel edge, divided by a third of the stub
            // count. For example, 45 stubs and a 0.3 overshoot give 0.3 / 15 = 0.02 per frame,
            // independent of frame time.
            if ( UIGalleryAdventure.inst != null && UIGalleryAdventure.inst.open && UIGalleryAdventure.inst.currentStubCount > 36 )
            {
                if (UITagsGallery.inst != null && UITagsGallery.inst.open)
                {
                    // NGUI orders worldCorners as bottom-left, top-left, top-right, bottom-right,
                    // so index 1 gives the top edge and index 0 the bottom edge.
                    if (widget.worldCorners[1].y > draggablePanel.panel.worldCorners[1].y)
                    {
                        speed_mod = (scrollSpeed * Time.deltaTime);
                    }
                    else if (widget.worldCorners[0].y < draggablePanel.panel.worldCorners[0].y)
                    {
                        speed_mod = (scrollSpeed * Time.deltaTime);
                    }
                }
                else
                { 
                
                    if (widget.worldCorners[1].y > draggablePanel.panel.worldCorners[1].y)
                    {
                        speed_mod = (widget.worldCorners[1].y - draggablePanel.panel.worldCorners[1].y) / (UIGalleryAdventure.inst.currentStubCount / 3);
                    }
                    else if (widget.worldCorners[0].y < draggablePanel.panel.worldCorners[0].y)
                    {
                        speed_mod = (draggablePanel.panel.worldCorners[0].y - widget.worldCorners[0].y) / (UIGalleryAdventure.inst.currentStubCount / 3);
                    }
                }
            }

            // Above the panel's top edge the bar value drops to scroll up, and below its bottom
            // edge it rises; inside the panel nothing moves. Clamp01 keeps the bar in range even
            // when the overshoot-based speed is large.
            if (widget.worldCorners[1].y > draggablePanel.panel.worldCorners[1].y)
            {
                draggablePanel.verticalScrollBar.value = Mathf.Clamp01(draggablePanel.verticalScrollBar.value - speed_mod);
            }
            else if (widget.worldCorners[0].y < draggablePanel.panel.worldCorners[0].y)
            {
                draggablePanel.verticalScrollBar.value = Mathf.Clamp01(draggablePanel.verticalScrollBar.value + speed_mod);
            }
        }

        if (checkX)
        {
            // The horizontal check moves the horizontal scroll bar, and its value is clamped between 0 and 1.
            if (widget.worldCorners[0].x < draggablePanel.panel.worldCorners[0].x)
            {
                draggablePanel.horizontalScrollBar.value = Mathf.Clamp01(draggablePanel.horizontalScrollBar.value + (-Time.deltaTime * 2f));
            }
            else if (widget.worldCorners[2].x > draggablePanel.panel.worldCorners[2].x)
            {
                draggablePanel.horizontalScrollBar.value = Mathf.Clamp01(draggablePanel.horizontalScrollBar.value + (Time.deltaTime * 2f));
            }
        }
    }
}
