/*
 * Fills one teleport target button with another player's details. On click, it teleports the
 * character held by UITeleportPlayerManager to that player and starts the manager's cooldown.
 */
using UnityEngine;

public class UITeleportPlayer : MonoBehaviour 
{
    public UILabel _name;
    public UILabel _class;
    public UIControllerKeys key;

    private Character cachedCharacter;

    public void SetDetails(Character c)
    {
        cachedCharacter = c;
        if (c != null)
        {
            _name.text = c.name.ToUpper();
            _class.text = string.Format("[ffffff]{0} [999999]LEVEL [ffffff]{1} {2}", c.name.ToUpper(), c.level, c.charClass.ToString().ToUpper());
            key.SetDisabled(false);
        }
        else
        {
            // An empty slot shows dashes and disables its key, and OnClick ignores it.
            _name.text = "-";
            _class.text = "-";
            key.SetDisabled(true);
        }
    }

    public void OnClick()
    {

        if (cachedCharacter == null)
        {
            return;
        }

        if (Time.time < UITeleportPlayerManager.inst.nextTeleport)
        {
            return;
        }

        Debug.Log(string.Format("Teleport {0} to {1}", UITeleportPlayerManager.inst.teleportingCharacter.name, cachedCharacter.name));
        //Teleport character, restart cooldown and new camera target
        UITeleportPlayerManager.inst.teleportingCharacter.TeleportToPlayer(cachedCharacter.controller);
        // The 30-second cooldown is kept on the manager, so it blocks every button. The camera is
        // then pointed back at the teleporting character, undoing the preview set on highlight.
        UITeleportPlayerManager.inst.nextTeleport = Time.time + 30;
        CameraManager.inst.targetTransform[UITeleportPlayerManager.inst.teleportingCharacter.rpgCharacter._cameraID] = UITeleportPlayerManager.inst.teleportingCharacter._transform;
        UIPauseMenu.inst[UITeleportPlayerManager.inst.teleportingCharacter.rpgCharacter._cameraID].CloseTeleport();
        GamepadManager.inst.ProcessBack(UITeleportPlayerManager.inst.teleportingCharacter.rpgCharacter.controllerID, false);
    }

    public void OnHighlightStateChange(bool state)
    {
        if (state)
        {
            // Highlighting previews the target by pointing the teleporting player's camera at that
            // character.
            CameraManager.inst.targetTransform[UITeleportPlayerManager.inst.teleportingCharacter.rpgCharacter._cameraID] = cachedCharacter.controller._transform;
        }
    }

}
