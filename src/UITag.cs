/*
 * Shows one tag row that behaves in two modes. While the adventure gallery is open, clicks and
 * bulk calls toggle the tag's name in the user's tagExclusions list, showing the checkmark when
 * the tag is not excluded, and then clear the gallery's online caches. Otherwise, if a game over
 * panel exists, a click passes the tag to UITagManager.AddTag. Both paths read the tag back from
 * the label that SetTag fills.
 */
using UnityEngine;

public class UITag : MonoBehaviour
{
    public UILabel tagName;
    public GameObject checkmark;

    public void SetTag(string tag, bool state)
    {
        // A null or empty tag hides the whole row and leaves the label and checkmark as they were.
        if (string.IsNullOrEmpty(tag))
        {
            SetSVisible(false);
            return;
        }

        this.tagName.text = tag;
        NGUITools.SetActive(this.checkmark, state);
        SetSVisible(true);
    }

    public void SetSVisible(bool state)
    {
        NGUITools.SetActive(this.gameObject, state);
    }

    public void OnClick()
    {
        //Gallery mode
        if (UIGalleryAdventure.inst != null && UIGalleryAdventure.inst.open)
        {
            //remove tag
            if (UserManager.master.s.tagExclusions.Contains(tagName.text))
            {
                UserManager.master.s.tagExclusions.Remove(tagName.text);
                NGUITools.SetActive(checkmark, true);
            }
            //add tag
            else
            {
                UserManager.master.s.tagExclusions.Add(tagName.text);
                NGUITools.SetActive(checkmark, false);
            }

            UIGalleryAdventure.inst.ClearOnlineCaches();
        }

        //end of game mode
        else if (UIGameOverPanel.inst != null)
        {
            UITagManager.inst.AddTag(tagName.text);
        }
    }

    /// <summary>
    /// True excludes the tag and false includes it. The Contains checks keep the list free of
    /// duplicates and make repeated calls change nothing, but the caches are cleared either way.
    /// </summary>
    public void OnSetBulk(bool state)
    {
        if (UIGalleryAdventure.inst != null && UIGalleryAdventure.inst.open)
        {
            //on
            if (state)
            {
                if (!UserManager.master.s.tagExclusions.Contains(tagName.text))
                {
                    UserManager.master.s.tagExclusions.Add(tagName.text);
                    NGUITools.SetActive(checkmark, false);
                }
            }
            //off
            else if (UserManager.master.s.tagExclusions.Contains(tagName.text))
            {
                UserManager.master.s.tagExclusions.Remove(tagName.text);
                NGUITools.SetActive(checkmark, true);
            }

            UIGalleryAdventure.inst.ClearOnlineCaches();
        }
    }
}
