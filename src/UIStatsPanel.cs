/*
 * Opens and closes the stats panel for one player, kept in cachedCID, and exposes itself through
 * the static inst set in Awake. Opening records the player and the master user, puts that player
 * into menu state, blocks the gamepad back action and shows controller help if that player uses a
 * controller. Closing, whether through the button, the B input or Toggle(false), reverses these
 * for the cached player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIStatsPanel : MonoBehaviour
{
    public static UIStatsPanel inst = null;

    public User currentUser;

    public GameObject _root;
    public Transform achievementParent;
    public UIGrid grid;
    public UIScrollView scrollView;
    public GameObject closeButton;
    public GameObject mouseBlocker;

    void Awake()
    {
        inst = this;

        // The help entries are built once and reused on every opening.
        helpData = new InputHelpData();
        helpData.AddGamepadEntry(GamePadInput.LEFTSTICK, "SCROLL");
        helpData.AddGamepadEntry(GamePadInput.B, "BACK");
    }

    private InputHelpData helpData;
    public int cachedCID;
    public void Toggle()
    {
        // Flips visibility for the last cached player.
        Toggle(!_root.activeSelf, cachedCID);
    }

    public void Toggle(bool state, int cID = 0)
    {
        if (state)
        {
            // The player index is stored only when opening, so a close always targets the player
            // who opened the panel.
            cachedCID = cID;
            currentUser = UserManager.master;
        }

        GM.inst.SetPlayersMenuState(cachedCID, state);
        GamepadManager.inst.blockBack = state;
        _root.SetActive(state);
        if (state)
        {
            if (GM.theCharacters[cachedCID].inputMode == InputMode.Controller)
                UIControllerDisplay.displays[cachedCID].UpdateDisplay(helpData, 0f, true);

            // The mouse blocker is shown only when player index 1 opens the panel.
            mouseBlocker.SetActive(cachedCID == 1);
        }
        else
        {
            // The help display is hidden on close whatever the player's input mode.
            UIControllerDisplay.displays[cachedCID].HideDisplay();
            mouseBlocker.SetActive(false);
        }
    }

    IEnumerator DelayReposition()
    {
        yield return null;
        grid.Reposition();
        grid.repositionNow = true;
        scrollView.ResetPosition();
    }

    public void OnClickedClose()
    {
        Debug.LogError("Clicked CLosed");
        Toggle(false, cachedCID);
    }

    public void OnB()
    {
        Debug.LogError("OnB");
        Toggle(false, cachedCID);
    }
}
