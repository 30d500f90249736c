/*
 * One tab button of a toolbar. SetDetails names the tab and fixes its colours. When the tab is
 * selected, it becomes its toolbar's cachedTabItem, and that toolbar then repopulates its samples
 * for this tab. OnClick deselects the previous tab so that only one stays active.
 */
using UnityEngine;

public class UITabItem : MonoBehaviour
{
    public ToolbarType type;
    public UISprite tabBackgrounds;
    public UILabel tabLabel;

    /// <summary>
    /// The colour the background returns to after hover ends: dark when inactive, mid-grey when
    /// selected.
    /// </summary>
    private Color tabBaseColor;
    private Color tabOff = new Color(0.2f, 0.2f, 0.2f, 1f);
    private Color tabOn = new Color(0.55f, 0.55f, 0.55f, 1f);
    private Color tabHoverColor = new Color(0.8f, 0.8f, 0.8f, 1f);
    public int index = -1;
    public string tabName = string.Empty;

    /// <summary>
    /// The tab is cached before Select runs, because Select triggers PopulateSamples, and that
    /// reads cachedTabItem.tabName.
    /// </summary>
    public void SetDetails(string tName, int indexNumber, bool state)
    {
        tabLabel.text = tabName = tName;
        index = indexNumber;
        tabBaseColor = tabBackgrounds.color = tabOff;
        tabLabel.color = tabOn;
        if (state)
            UIToolbar.toolbars[(int)type].cachedTabItem = this;
        Select(state);
    }

    public void Select(bool state)
    {
        if (state)
        {
            // An active tab swaps the two colours, giving a light background with a dark label.
            tabBaseColor = tabBackgrounds.color = tabOn;
            tabLabel.color = tabOff;
            // The shown toolbars' PopulateSamples return at once unless the toolbar root is open.
            UIToolbar.toolbars[(int)type].PopulateSamples();
        }
        else
        {
            tabBaseColor = tabBackgrounds.color = tabOff;
            tabLabel.color = tabOn;
        }
        tabBackgrounds.MarkAsChanged();
        tabLabel.MarkAsChanged();
    }

    public void OnClick()
    {
        // The old tab is deselected before this one takes the cache, so only one tab shows the
        // active colours.
        if (UIToolbar.toolbars[(int)type].cachedTabItem != null)
        {
            UIToolbar.toolbars[(int)type].cachedTabItem.Select(false);
        }
        UIToolbar.toolbars[(int)type].cachedTabItem = this;
        Select(true);
    }

    public void OnHover(bool state)
    {
        // Hover lightens the background; leaving restores tabBaseColor, which keeps the selected
        // state intact.
        tabBackgrounds.color = state ? tabHoverColor : tabBaseColor;
    }

    public void SetVisualState(bool state)
    {
        gameObject.SetActive(state);
    }
}
