/*
 * One context-menu entry: Populate stores a label and action type, and a click hands that type to
 * the UIContextMenu singleton.
 */
using UnityEngine;

public class UIContextButton : MonoBehaviour
{
    public UIContextMenu.ContextType context;
    public UILabel label;

    public void Populate(string text, UIContextMenu.ContextType type)
    {
        context = type;
        label.text = text;
    }

    public void OnClick()
    {
        UIContextMenu.inst.ProcessContext(context);
    }
}
