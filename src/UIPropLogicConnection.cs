/*
 * Fills one row of a connection list as a switch, a logic gate or an add-new entry, showing or
 * hiding the row and its delete button.
 */
using UnityEngine;

public class UIPropLogicConnection : MonoBehaviour
{
    public UILabel leftLabel;
    public UISprite leftSprite;
    public UILabel rightLabel;
    public UISprite rightSprite;
    public GameObject deleteButton;

    public UIControllerKeys keys;


    public void Populate(Switch s)
    {
        // A null switch, or a row with no left label assigned, hides the row instead.
        if (s != null && leftLabel != null)
        {
            SetActive(true);

            leftLabel.text = "SWITCH";

            rightLabel.text = s.linkedProp.name;

            deleteButton.gameObject.SetActive(true);
        }
        else
        {
            SetActive(false);
        }
    }

    public void Populate(LogicGate l)
    {
        if (l != null)
        {
            SetActive(true);

            // A gate without a linked prop is shown as a switch.
            if (l.linkedProp == null)
            {
                leftLabel.text = "SWITCH";
            }
            else
            {
                leftLabel.text = "GATE";
            }

            rightLabel.text = l.logicRules.ToString();

            deleteButton.gameObject.SetActive(true);
        }
        else
        {
            SetActive(false);
        }
    }

    public void PopulateAddSign()
    {
        SetActive(true);

        leftLabel.text = "+";
        rightLabel.text = "ADD NEW CONNECTION";

        // The add row has nothing to remove, so it hides delete.
        deleteButton.gameObject.SetActive(false);
    }

    public void SetActive(bool state)
    {
        gameObject.SetActive(state);
    }

    void Reset()
    {
        // Unity calls Reset in the editor, picking up keys from this GameObject.
        keys = GetComponent<UIControllerKeys>();
    }
}
