/*
 * Runs a slide-out gallery panel that lists every adventure tag as an exclusion toggle. Toggle
 * flips the open flag, moves gamepad focus between the gallery and the tag rows, and tweens the
 * panel. On the first open, PopulateTags clones the first row for each further tag and links the
 * rows for controller navigation.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITagsGallery : MonoBehaviour
{
    public static UITagsGallery inst;

    public List<UITag> tags = new List<UITag>();
    public List<UIControllerKeys> tagKeys = new List<UIControllerKeys>();
    public UIControllerKeys firstTag, lastKey;

    public GameObject root;
    public Transform mover;
    public GameObject panelRoot;
    public UIScrollView scrollView;

    private AdventureRatings currentRating;
    private bool isDirty;

    public bool open;

    public bool populated;

    void Awake()
    {
        inst = this;
    }

    public void Toggle()
    {
        open = !open;
        if (open)
        {
            // The gallery's focused control is saved so that closing can restore it and the tag
            // rows can move left back to it.
            lastKey = UIGalleryAdventure.inst.container.currentControl;
            UIGalleryAdventure.inst.container.SetCurrentControl(firstTag);
            PopulateTags();
            NGUITools.SetActive(mover.gameObject, true);
            // Opening slides the mover to its rest position and fades the root in over half a
            // second.
            Go.to(mover, 0.5f, new GoTweenConfig().localPosition(Vector3.zero).setEaseType(GoEaseType.QuadInOut));
            TweenAlpha.Begin(root, 0.5f, 1f);
            scrollView.verticalScrollBar.value = 0;
        }
        else
        {
            // Closed deactivates the mover only after this 0.5-second slide to x = -210 ends, so
            // the slide stays visible.
            Go.to(mover, 0.5f, new GoTweenConfig().localPosition(new Vector3(-210, 0, 0)).setEaseType(GoEaseType.QuadInOut).onComplete(Closed));
            TweenAlpha.Begin(root, 0.5f, 0f);
            UIGalleryAdventure.inst.container.SetCurrentControl(lastKey);
        }
    }

    public void Closed(AbstractGoTween tween)
    {
        NGUITools.SetActive(mover.gameObject, false);
    }

    /// <summary>
    /// SetAllOn passes false to OnSetBulk, which removes every exclusion so all tags are checked.
    /// SetAllOff passes true and excludes them all.
    /// </summary>
    public void SetAllOn()
    {
        for (int i = 0; i < tags.Count; i++)
        {
            tags[i].OnSetBulk(false);
        }
    }

    public void SetAllOff()
    {
        for (int i = 0; i < tags.Count; i++)
        {
            tags[i].OnSetBulk(true);
        }
    }

    void PopulateTags()
    {
        // Rows are built only once. tags[0] and tagKeys[0] must already exist as the first row,
        // and that row is the template for the clones.
        if (!populated)
        {
            populated = true;
            tags[0].SetTag(AdventureManager.inst.adventureTags[0], !UserManager.master.s.tagExclusions.Contains(AdventureManager.inst.adventureTags[0]));
            for (int i = 1; i < AdventureManager.inst.adventureTags.Count; i++)
            {
                //new
                if (i >= tags.Count)
                {
                    // A clone is made only where no UITag exists at this index. Row i sits at x
                    // 20, y = i × -27, so row 3 is at y -81.
                    GameObject g = NGUITools.AddChild(panelRoot, tags[0].gameObject);
                    if (g != null)
                    {
                        UITag tag = g.GetComponent<UITag>();
                        if (tag != null)
                        {
                            tag.SetTag(AdventureManager.inst.adventureTags[i], !UserManager.master.s.tagExclusions.Contains(AdventureManager.inst.adventureTags[i]));
                            tags.Add(tag);
                            UIControllerKeys tagKey = g.GetComponent<UIControllerKeys>();
                            if (tagKey != null)
                            {
                                tagKeys.Add(tagKey);
                            }

                            if (i == 1)
                            {
                                tagKeys[0].selectOnDown = tagKey;
                            }
                        }
                        g.transform.localPosition = new Vector3(20, i * -27, 0);
                    }
                }
            }

            // Chains the rows vertically: each row moves up to the one before and down to the one
            // after, and the last row's down link is cleared.
            for (int i = 1; i < tagKeys.Count; i++)
            {
                tagKeys[i].selectOnUp = tagKeys[i - 1];
                if (i < tagKeys.Count - 1)
                {
                    tagKeys[i].selectOnDown = tagKeys[i + 1];
                }
                else
                {
                    tagKeys[i].selectOnDown = null;
                }
            }
        }

        // This runs on every open. Left moves return to the control saved in Toggle, row
        // highlights are reset, and the scroll goes back to the top.
        for (int i = 0; i < tagKeys.Count; i++)
        {
            tagKeys[i].selectOnLeft = lastKey;
            tagKeys[i].OnHover(false);
            tagKeys[i].SetState(false);
        }

        scrollView.UpdateScrollbars();
        scrollView.verticalScrollBar.value = 0;
    }

    /// <summary>
    /// Assuming we are editing our tags only
    /// </summary>
    public void AddTag(string newTag)
    {
        if (currentRating != null)
        {
            // Uses the same three-tag rule as UITagManager.AddTag: an existing tag is removed, and
            // a new tag goes to the front after the third is dropped.
            bool needsInsert = true;
            //remove the tag if we have it
            if (currentRating.tags.Contains(newTag))
            {
                currentRating.tags.Remove(newTag);
                needsInsert = false;
            }
            //if we dont have it, we are at max tags, so we remove one.
            else if (currentRating.tags.Count == 3)
            {
                currentRating.tags.RemoveAt(2);
            }

            //Put at front of our tag list, as the most recent addition, if it wasnt a removal
            if (needsInsert)
            {
                currentRating.tags.Insert(0, newTag);
            }

            PopulateTags();
            isDirty = true;
        }
    }

}
