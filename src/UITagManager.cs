/*
 * Lets the player choose up to three tags for the current adventure's rating. Open and Toggle fill
 * the full tag list and the selected slots and take gamepad focus. AddTag edits the rating's tag
 * list and marks it dirty. Close hands focus back and, outside publishing, posts the tags to the
 * server only if they changed.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITagManager : MonoBehaviour
{
    public static UITagManager inst;

    public UIContainer _containter;
    
    public GameObject root;
    public GameObject noTagsMessgae;

    public UITag[] tags;
    public UITagSelected[] selectedTags;

    private AdventureRatings currentRating;
    private bool isDirty;

    void Awake()
    {
        inst = this;
    }

    public void Open()
    {
        // On the publishing path the rating comes straight from the current adventure, and the
        // gamepad back action stays blocked until Close releases it.
        if (FileIOPublish.inst != null && FileIOPublish.inst._container.hasFocus)
        {
            currentRating = AdventureManager.inst.currentAdventure.rating;
            GamepadManager.inst.blockBack = true;
        }
        Toggle(true);
    }

    public void Close()
    {
        // Toggle runs first so gamepad focus moves back before any upload. On the publishing path
        // nothing is sent here.
        Toggle(false);
        if (FileIOPublish.inst != null && FileIOPublish.inst._container.hasFocus)
        {
            GamepadManager.inst.blockBack = false;
        }
        else if (isDirty && currentRating != null)
        {
            isDirty = false;

            WWWForm form = new WWWForm();
            form.AddField("userid", UserManager.master.identifier);
            form.AddField("id", currentRating.id);
            // With no tags the form is sent without a tags field; otherwise, for example, [scary,
            // short] is sent as "scary,short".
            if (currentRating.tags.Count > 0)
            {
                string stringowned = string.Join(",", currentRating.tags.ToArray());
                form.AddField("tags", stringowned);
            }
            CoroutineHandler.DataConnection(form, "http://adventures.example/api/put_adventure_tags.php", Tags_Complete);
        }
    }

    public void Tags_Complete(string data, bool success)
    {
        // A failed request is only logged. The game over heading is refreshed with the tag count
        // of the current adventure's rating either way.
        if (!success)
        {
            Debug.LogError("error: " + data);
        }

        if (UIGameOverPanel.inst != null)
        {
            UIGameOverPanel.inst.flashingHeading = false;
            UIGameOverPanel.inst.tagHeading.text = string.Format("{0} TAGS", AdventureManager.inst.currentAdventure.rating.tags.Count); 
        }
    }

    public void Toggle(bool state)
    {
        if (state)
        {
            PopulateTags();
            PopulateSelectedTags();
            GamepadManager.inst.SetUIContainer(_containter, false);
            // Opening resets isDirty, so only edits made after this Open cause an upload.
            isDirty = false;
        }
        else if (LevelManager.inst != null)
        {
            //game is ended
            if (LevelManager.inst.gameOver)
            {
                GamepadManager.inst.SetUIContainer(UIGameOverPanel.inst.container, false);
            }
            //game is being played
            else
            {
                GamepadManager.inst.SetUIContainer(FileIOPublish.inst._container, false);
                FileIOPublish.inst.UpdateTags();
            }
        }
        NGUITools.SetActive(root, state);
    }

    void PopulateTags()
    {
        // The rating is looked up by the current adventure id only while it is null, so once found
        // it is kept. If nothing matches, every checkmark is cleared.
        if (currentRating == null)
        {
            currentRating = AdventureManager.inst.ratings.Find(p => p.id == AdventureManager.inst.currentAdventure.id);
        }

        for (int i = 0; i < tags.Length; i++)
        {
            if (i < AdventureManager.inst.adventureTags.Count)
            {
                tags[i].SetTag(AdventureManager.inst.adventureTags[i], currentRating != null ? currentRating.tags.Contains(AdventureManager.inst.adventureTags[i]) : false);
            }
            else
            {
                // Slots beyond the adventure tag list are hidden.
                tags[i].SetTag(null, false);
            }
        }
    }

    /// <summary>
    /// Assuming we are editing our tags only
    /// </summary>
    public void AddTag(string newTag)
    {
        if (currentRating != null)
        {
            // Keeps at most three tags, newest first. With [a, b, c], adding d drops c and gives
            // [d, a, b], while adding a removes it and gives [b, c].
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

            // Both lists are redrawn so the selected labels and checkmarks agree, and isDirty
            // makes Close post the change.
            PopulateSelectedTags();
            PopulateTags();
            isDirty = true;
        }
    }

    void PopulateSelectedTags()
    {
        if (currentRating == null)
        {
            currentRating = AdventureManager.inst.ratings.Find(p => p.id == AdventureManager.inst.currentAdventure.id);
        }

        // With no rating or no tags, every selected slot is blanked and the empty message is
        // shown.
        if (currentRating != null && currentRating.tags.Count > 0)
        {
            for (int i = 0; i < selectedTags.Length; i++)
            {
                if (i < currentRating.tags.Count)
                {
                    selectedTags[i].SetTag(currentRating.tags[i]);
                }
                else
                {
                    selectedTags[i].SetTag(null);
                }
            }
            NGUITools.SetActive(noTagsMessgae, false);
        }
        else
        {
            for (int i = 0; i < selectedTags.Length; i++)
            {
                selectedTags[i].SetTag(null);
            }
            NGUITools.SetActive(noTagsMessgae, true);
        }
    }
}
