/*
 * Shows one chosen tag name and hides its root when the tag is null or empty.
 */
using UnityEngine;

public class UITagSelected : MonoBehaviour
{
    public int id;
    public UILabel tagName;

    public GameObject root; 

    public void SetTag(string tag)
    {
        this.tagName.text = tag;
        NGUITools.SetActive(root, !string.IsNullOrEmpty(tag));
    }

}
