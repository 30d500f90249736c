/*
 * Keeps a highlighted list item inside its scroll view by nudging the view's scroll bars every
 * frame. Start caches the sibling UIControllerKeys. Update copies that component's highlight into
 * enableDragLocking and finds the scroll view. It then skips the frame unless the relevant player
 * is using a controller. Finally it compares local positions with the panel's offset and clip
 * region and moves a bar toward the side the item has left.
 */
using System;
using System.Linq;

using UnityEngine;


public class UIAlwaysVisibleDragItem : MonoBehaviour
{
    public bool enableDragLocking = false;
    UIControllerKeys key = null;

    public void Start()
    {
        // When this component exists, its highlight state overwrites the Inspector value of
        // enableDragLocking on every frame.
        this.key = this.GetComponent<UIControllerKeys>();
    }

    public UIDragScrollView dragPanelContents;

    public UIScrollView draggablePanel;

    public bool checkY = false;
    public bool checkX = false;
    public float scrollSpeed = 2.0f;

    public Vector2 buttonSize;

    public bool multiplayerKey;
    public int playerId;

    public bool characterPanel = false;

    void Update () {

        if ( GM.isQuitting )
            return;

        if (this.key != null) {
            enableDragLocking = this.key.isHighlighted;
        }

        if ( enableDragLocking==false )
            return;

        // The scroll view is taken from dragPanelContents once and then kept for later frames.
        if ( draggablePanel==null && dragPanelContents!=null) { 
            draggablePanel = dragPanelContents.scrollView;
        }

        if ( draggablePanel==null )
            return;

        // With fewer than two characters, the list only follows the highlight when the main
        // character uses a controller.
        if (GM.theCharacters.Count < 2 && GM.theCharacter.inputMode != InputMode.Controller)
        { 
            return;
        }

        // In multiplayer levels and menus with multiplayerKey set, the input mode of player
        // playerId decides. In the fallback branch that player decides whenever more than one
        // character exists. A non-controller mode stops the frame.
        if ( LevelManager.inst != null && LevelManager.inst._characters.Count > 1 && playerId < GM.theCharacters.Count && multiplayerKey ) {
            if ( GM.theCharacters[playerId].inputMode != InputMode.Controller )
                return;
        } else
        if (MenuManager.inst != null && GM.theCharacter != null)
        {
            {
                if (multiplayerKey)
                {
                    if ( playerId >= GM.theCharacters.Count || GM.theCharacters[playerId].inputMode != InputMode.Controller )
                        return;
                }
            }
        } else
        { 
            if (GM.theCharacters.Count > 1 && GM.theCharacters[playerId].inputMode != InputMode.Controller)
            {
                return;
            }
        }

        if (checkY) {

            // The item counts as above the view when its distance from the origin is no more than
            // the panel's offset. Lowering the bar by 2 per second scrolls toward the top, about
            // 0.032 per frame at 60 fps.
            if ( Mathf.Abs( this.transform.localPosition.y ) <= Mathf.Abs(draggablePanel.transform.localPosition.y ) )
            {
                draggablePanel.verticalScrollBar.value += ( -Time.deltaTime * 2f );
            }
            else if ( Mathf.Abs( this.transform.localPosition.y - buttonSize.y ) > (draggablePanel.panel.finalClipRegion.w + draggablePanel.transform.localPosition.y) )
            {
                draggablePanel.verticalScrollBar.value += Time.deltaTime * 2f;
            }

            
            if (this.characterPanel)
            {
                // This also scrolls up while the first inventory icon of this player's character
                // panel sits past the panel offset plus half a unit.
                if ( Mathf.Abs( UICharacterPanel.characterPanels[this.playerId].inventoryIcons[0].transform.localPosition.y ) > ( this.draggablePanel.transform.localPosition.y  + 0.5f) )
                {
                    draggablePanel.verticalScrollBar.value += (-Time.deltaTime * 2f);
                }           
            }
        }

        if (checkX)
        {
            // The horizontal checks use scrollSpeed. The left test shifts the item by half the
            // button width, and the right test adds the full width before comparing against the
            // clip width minus the panel offset.
            if ((this.transform.localPosition.x - (buttonSize.x/2f)) < Mathf.Abs(draggablePanel.transform.localPosition.x))
            {
                draggablePanel.horizontalScrollBar.value -= Time.deltaTime * scrollSpeed;
            }
            else if ( Mathf.Abs(this.transform.localPosition.x + buttonSize.x) > (draggablePanel.panel.finalClipRegion.z - draggablePanel.transform.localPosition.x) )
            {
                draggablePanel.horizontalScrollBar.value += Time.deltaTime * scrollSpeed;
            }
        }
    }
}
