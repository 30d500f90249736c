/*
 * Fades a graveyard panel in or out for one character, whose index is passed to Show and kept in
 * cachedCharID for later closes. Opening marks that player as in a menu, sets up the close button,
 * scroll position and controller help, and hides the item displays and stat panels. When
 * splitScreenChar has one entry, both players' displays and stat panels are hidden; otherwise only
 * that character's item display and stat panel 0 are hidden. Closing fades the panel out, hides
 * the help, and resets the online state when a Photon room exists. CloseTimer then deactivates
 * root and restores the same displays after the fade.
 */
using UnityEngine;
using System.Collections;

public class UIGraveyard : MonoBehaviour {

    public static UIGraveyard inst;
    public UIContainer _container;
    public GameObject _root;
    public GameObject buttonClose, mouseBlocker;
    public UIScrollView scrollView;
    public UIPanel _panel;
    private InputHelpData helpData;
    /// <summary>
    /// Stays -1 until Show opens the panel; UIGraveyardController ignores input while this index is
    /// outside GM.theCharacters.
    /// </summary>
    public int cachedCharID = -1;

    private void Awake() {
        inst = this;
        helpData = new InputHelpData();
        helpData.AddGamepadEntry(GamePadInput.LEFTSTICK, "SCROLL");
        helpData.AddGamepadEntry(GamePadInput.B, "BACK");
        // Starting fully transparent makes the first Show fade in from zero.
        _panel.alpha = 0;
    }

    public void Show(bool state, int cID) {
        if (state) {
            cachedCharID = cID;
            _panel.alpha = 0;
        }

        // On a close the cID argument is not stored, so the menu state is cleared for the
        // character that opened the panel.
        GM.inst.SetPlayersMenuState(cachedCharID, state);
        if (state) {
            _root.SetActive(state);
            TweenAlpha.Begin(_panel.cachedGameObject, 0.6f, 1f);
            // The close button appears only for mouse input; controller users close with B.
            buttonClose.SetActive(GM.theCharacters[cachedCharID].inputMode == InputMode.Mouse);
            scrollView.verticalScrollBar.value = 0f;

            if (GM.theCharacters[cachedCharID].inputMode == InputMode.Controller) {
                UIControllerDisplay.displays[cachedCharID].UpdateDisplay(helpData, 0, true);
            }

            // The mouse blocker is enabled only when the character at index 1 opened the panel.
            mouseBlocker.SetActive(cachedCharID == 1);

            if (GM.splitScreenChar.Count == 1) {
                if (UIItemDisplay.inst(0) != null)
                    UIItemDisplay.inst(0).ToggleDisplay(!state);
                if (UIItemDisplay.inst(1) != null)
                    UIItemDisplay.inst(1).ToggleDisplay(!state);

                // toggle off the character stats
                UICharacterPanelMenu.characterPanelsMenu[0].TogglePanel(false);
                UICharacterPanelMenu.characterPanelsMenu[1].TogglePanel(false);
            } else {
                // toggle off quick menu...its positioned in this list
                if (UIItemDisplay.inst(cachedCharID) != null)
                    UIItemDisplay.inst(cachedCharID).ToggleDisplay(!state);
                // toggle off the character stats
                UICharacterPanelMenu.characterPanelsMenu[0].TogglePanel(false);
            }

        } else {
            TweenAlpha.Begin(_panel.cachedGameObject, 0.4f, 0f);
            // The help display is hidden on every close, whatever the input mode.
            UIControllerDisplay.displays[cachedCharID].HideDisplay();
            if (PhotonNetwork.room != null) {
                NM.inst.SetOnlineState(OnlineStateLocations.Ready); // reset us to ready state
            }

            mouseBlocker.SetActive(false);
            // CloseTimer waits 0.5 s, slightly longer than the 0.4 s fade, before root is
            // deactivated.
            StartCoroutine(CloseTimer());
        }
    }

    IEnumerator CloseTimer() {
        yield return new WaitForSeconds(0.5f);
        _root.SetActive(false);

        // This repeats the split-screen branch from Show, so everything hidden there is restored
        // here.
        if (GM.splitScreenChar.Count == 1) {
            // As in Show, these calls check for null displays.
            if (UIItemDisplay.inst(0) != null)
                UIItemDisplay.inst(0).RePosition(0f);
            if (UIItemDisplay.inst(1) != null)
                UIItemDisplay.inst(1).RePosition(0f);
            // toggle on the character stats
            UICharacterPanelMenu.characterPanelsMenu[0].TogglePanel(true);
            UICharacterPanelMenu.characterPanelsMenu[1].TogglePanel(true);
        } else {
            // toggle on the character stats
            UICharacterPanelMenu.characterPanelsMenu[0].TogglePanel(true);
            if (UIItemDisplay.inst(cachedCharID) != null)
                UIItemDisplay.inst(cachedCharID).RePosition(0f);
        }
    }

    public void Close() {
        Show(false, cachedCharID);
    }

    public void OnB() {
        Show(false, cachedCharID);
    }
}
