/*
 * Shows a world-space label for one recorded gameplay event of one player. SetLabel tints the
 * indicator with that player's path colour, picks a text colour and caption from the event key,
 * and leaves the text hidden. SetCurrent shows the text and keeps one shared current popup across
 * all instances, hiding the previous one. Only the current popup turns to face the main camera in
 * LateUpdate.
 */
using UnityEngine;

public class AnalyticsPopup : MonoBehaviour
{
    /// <summary>
    /// Shared by every popup: it holds the one whose text is visible and which faces the camera
    /// each frame.
    /// </summary>
    public static AnalyticsPopup current = null;
    public TextMesh textMesh;
    public Transform _transform;
    public Renderer _indicator;

    public void SetLabel(int key, int player)
    {
        textMesh.characterSize = 0.075f;
        // Each call lifts the popup another 0.25 units, so calling SetLabel twice stacks the
        // offset.
        _transform.position += new Vector3(0f, 0.25f, 0f);
        // player indexes analyticsPathMaterials directly, so it must be a valid index into that
        // array.
        _indicator.material.SetColor("_TintColor", AnalyticsManager.inst.analyticsPathMaterials[player].GetColor("_TintColor"));
        // key arrives as an int cast to RPG.Key; any value without a case falls to the grey "-"
        // caption.
        switch ((RPG.Key)key)
        {
            case RPG.Key.Complete:
                textMesh.color = Color.black;
                textMesh.text = string.Format("Player{0}\nExit", player);
                break;
            case RPG.Key.Kill:
                textMesh.color = Color.red;
                textMesh.text = string.Format("Player{0}\nEnemy Kill", player);
                break;
            case RPG.Key.Chest:
                textMesh.color = Color.blue;
                textMesh.text = string.Format("Player{0}\nOpened Chest", player);
                break;
            case RPG.Key.Loot:
                textMesh.color = Color.white;
                textMesh.text = string.Format("Player{0}\nFound Loot", player);
                break;
            case RPG.Key.LootSpecial:
                textMesh.color = Color.yellow;
                textMesh.text = string.Format("Player{0}\nFound Special Loot", player);
                break;
            case RPG.Key.CheckpointHeal:
                textMesh.color = Color.green;
                textMesh.text = string.Format("Player{0}\nHealing", player);
                break;
            case RPG.Key.Checkpoint:
                textMesh.color = Color.magenta;
                textMesh.text = string.Format("Player{0}\nCheckpoint", player);
                break;
            default:
                textMesh.color = Color.grey;
                textMesh.text = string.Format("Player{0}\n-", player);
                textMesh.color = Color.grey;
                break;
        }

        // The text starts hidden and appears only after SetCurrent(true).
        textMesh.gameObject.SetActive(false);
    }

    public void SetCurrent(bool state)
    {
        if (state)
        {
            // Hiding the previous popup keeps at most one label visible; if current is already
            // this popup, it is hidden and then shown again.
            if (current != null)
            {
                current.SetCurrent(false);
            }
            textMesh.gameObject.SetActive(true);
            current = this;
        }
        else
        {
            textMesh.gameObject.SetActive(false);
        }
    }

    public void Kill()
    {
        Destroy(gameObject);
    }

    private void LateUpdate()
    {
        if (current == this)
        {
            _transform.LookAt(Camera.main.transform);
        }
    }

}
