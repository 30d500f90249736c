/*
 * Runs the teleport panel for one character at a time. Toggle(true) records the teleporting
 * character, fills the target buttons and slides the panel in under that player's pause menu.
 * Toggle(false) slides it away and deactivates it when the tween ends. Populate, ClosePanelButton
 * and Toggle(false) read teleportingCharacter, so Toggle(true) must run first.
 */
using UnityEngine;
using System.Collections;

public class UITeleportPlayerManager : MonoBehaviour
{
    public static UITeleportPlayerManager inst;

    public GameObject root;
    public Vector3 posOpen;
    public Vector3 posClose;
    public bool isOpen;

    public UILabel timeLabel;

    public GameObject mkbRoot;

    public UITeleportPlayer[] players;
    public float nextTeleport;
    public CharController teleportingCharacter; 

    void Awake()
    {
        inst = this;
    }

    //When a player disconnects we should clean a bunch of stuff up
    public void OnPlayerDisconnected()
    {
        if (root.activeInHierarchy)
        {
            // With one character or fewer there is no one to teleport to, so the panel closes
            // through the pause menu; otherwise the buttons are refilled.
            if (GM.theCharacters.Count <= 1)
            {
                Debug.Log("Closing teleport panel because there is <= 1 player in the game");
                ClosePanelButton();
            }
            else
            {
                Debug.Log("Repopulating the teleport panel to reflect the new player count");
                Populate();
            }
        }
    }

    public void Toggle(bool state, CharController forCharacter)
    {
        if (state)
        {
            this.teleportingCharacter = forCharacter;
            root.SetActive(true);
            // The mouse and keyboard controls show only when this player is not using a
            // controller.
            mkbRoot.SetActive(teleportingCharacter.rpgCharacter.inputMode == InputMode.Controller ? false : true);
            Populate();
            // The panel's x comes from that player's pause menu, and posClose later reuses the
            // same x, so the panel opens and closes over that player's view.
            root.transform.localPosition = new Vector3(UIPauseMenu.inst[teleportingCharacter.rpgCharacter.cameraID].root.transform.localPosition.x, root.transform.localPosition.y, root.transform.localPosition.z);
            posOpen.x = UIPauseMenu.inst[teleportingCharacter.rpgCharacter.cameraID].root.transform.localPosition.x;
            Go.to(root.transform, 0.5f, new GoTweenConfig().localPosition(posOpen).setEaseType(GoEaseType.BounceOut));
            // The secondary attack and stats displays are hidden while the panel is open and
            // restored with current values on close.
            UISecondaryAttack.inst[teleportingCharacter.rpgCharacter.cameraID].Show(false, 0, -1);
            UIPanelPlayerStatsDetails.statsPanels[teleportingCharacter.rpgCharacter.cameraID].ToggleDisplay(false);
            StartCoroutine(UpdateTimeLabel());
        }
        else
        {
            UIPanelPlayerStatsDetails.statsPanels[teleportingCharacter.rpgCharacter.cameraID].ToggleDisplay(true);
            UISecondaryAttack.inst[teleportingCharacter.rpgCharacter.cameraID].Show(true, teleportingCharacter.magicCharge, teleportingCharacter.rpgCharacter.level);
            posClose.x = posOpen.x;
            Go.to(root.transform, 0.5f, new GoTweenConfig().localPosition(posClose).setEaseType(GoEaseType.BounceOut).onComplete(ClosePanel));
        }
        isOpen = state;
    }

    IEnumerator UpdateTimeLabel()
    {
        NGUITools.SetActive(timeLabel.gameObject, false);
        // The label shows only while the panel is active and the cooldown runs. Its text refreshes
        // every third frame with whole seconds truncated, so 12.7 seconds left reads 12s.
        while (root.activeInHierarchy && Time.time < nextTeleport)
        {
            NGUITools.SetActive(timeLabel.gameObject, true);
            if (Time.frameCount % 3 == 1)
            {
                timeLabel.text = string.Format("NEXT TELEPORT IN {0}s", (int)Mathf.Abs(Time.time - nextTeleport));
            }
            yield return null;
        }
        NGUITools.SetActive(timeLabel.gameObject, false);
    }

    public void ClosePanel(AbstractGoTween tween)
    {
        root.SetActive(false);
    }

    void Populate()
    {
        int slot = 0;
        for (int i = 0; i < GM.theCharacters.Count; i++)
        {
            Debug.Log(string.Format("Comparing {0} to {1}",GM.theCharacters[i].name, teleportingCharacter.name));
            // Targets fill slots in character order, skipping the teleporting one: with A, B and C
            // where B teleports, slots 0 and 1 get A and C.
            if (GM.theCharacters[i].controller != teleportingCharacter)
            {
                Debug.Log("Populating teleport button for " + GM.theCharacters[i].name);
                players[slot].SetDetails(GM.theCharacters[i]);
                slot++;
            }
            else
            {
                Debug.Log("Skipped teleport button for " + GM.theCharacters[i].name);
            }
        }

        // The remaining slots up to the third are cleared, so players needs at least three
        // buttons.
        for (; slot < 3; slot++)
        {
            players[slot].SetDetails(null);
        }
    }

    public void ClosePanelButton()
    {
        UIPauseMenu.inst[teleportingCharacter.rpgCharacter._cameraID].OnB();
    }
}
