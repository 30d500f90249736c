/*
 * In controller mode only, highlighting this button closes the tags gallery when it is open.
 */
using UnityEngine;

public class UITagsGalleryButton : MonoBehaviour
{
    void OnHighlightStateChange(bool hover)
    {
        if (GM.theCharacter.inputMode != InputMode.Controller)
        {
            return;
        }

        if (hover && UITagsGallery.inst != null && UITagsGallery.inst.open)
        {
            UITagsGallery.inst.Toggle();
        }
    }
}
