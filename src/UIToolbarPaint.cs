/*
 * Fills the paint toolbar from the current theme's mesh materials. PopulateInitial groups the
 * materials by uppercased category into sorted tabs and records the default material's index in
 * LevelManager. PopulateSamples fills pooled UITextureSample slots with the visible materials of
 * the selected tab, marks the slot whose index equals LevelManager.currentMeshID and hides the
 * unused slots.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIToolbarPaint : UIToolbar
{
    public List<UITextureSample> samples = new List<UITextureSample>();
    /// <summary>
    /// Keyed by uppercased category name; the sorted keys set the tab order, and each list keeps
    /// the theme's material order.
    /// </summary>
    SortedDictionary<string, List<MeshMaterial>> categories = new SortedDictionary<string, List<MeshMaterial>>();
    /// <summary>
    /// A field reused as the slot being filled in PopulateSamples.
    /// </summary>
    UITextureSample newSample;

    public override void PopulateInitial()
    {
        categories.Clear();

        string defaultCategory = string.Empty;
        int meshID = -1;
        foreach (var meshMat in ThemeManager.inst.currentTheme.meshMaterials)
        {
            string cat = meshMat.category.ToString().ToUpper();
            // A material marked def selects its category's tab and sets both LevelManager mesh IDs
            // to its index. If several are marked, the last one wins.
            if (meshMat.def)
            {
                defaultCategory = cat;
                meshID = ThemeManager.inst.currentTheme.meshMaterials.IndexOf(meshMat);
                if (LevelManager.inst != null)
                {
                    LevelManager.inst.currentMeshID = meshID;
                    LevelManager.inst.lastMeshID = meshID;
                }
            }
            if (!categories.ContainsKey(cat))
            {
                categories.Add(cat, new List<MeshMaterial>());
            }
            categories[cat].Add(meshMat);
        }

        int nameIndex = 0;
        // Tabs follow the dictionary's sorted key order, for example "STONE" before "WOOD"; tabs
        // beyond the tab object count are skipped.
        foreach (string name in categories.Keys)
        {
            if (nameIndex < tabsList.Count)
            {
                bool selected = (defaultCategory == name && cachedTabItem == null) || (cachedTabItem != null && cachedTabItem.name == name);
                tabsList[nameIndex].SetVisualState(true);
                tabsList[nameIndex].SetDetails(name, nameIndex, selected);
                nameIndex++;
            }
        }

        if (nameIndex < tabsList.Count)
        {
            for (int i = nameIndex; i < tabsList.Count; i++)
            {
                tabsList[i].SetVisualState(false);
            }
        }

        initialised = true;
    }

    public override void PopulateSamples()
    {
        if (rootOpen)
        {

            populatingSamples = true;

            if (categories.ContainsKey(cachedTabItem.tabName))
            {
                UIControllerKeys keyToSelect = null;
                int sampleIndex = 0;
                foreach (var item in categories[cachedTabItem.tabName])
                {
                    // Hidden materials use no slot, so the visible ones pack together from slot 0.
                    if (!item.hide && sampleIndex < samples.Count)
                    {
                        newSample = samples[sampleIndex];
                        if (newSample != null)
                        {
                            int meshID = ThemeManager.inst.currentTheme.meshMaterials.IndexOf(item);
							// IndexOf returns the first matching entry in the theme list, and that
							// index is compared with LevelManager.currentMeshID to decide the
							// highlighted slot.
							bool selected = (LevelManager.inst.currentMeshID == meshID) ? true : false;
                            newSample.SetVisualState(true);
                            newSample.SetSample(item.material, meshID, 0, selected, item.description);
                            // The strip-priority tint replaces the material colour set by
                            // SetSample, but only for priority values below 10.
                            if ((int)item.stripPriority < 10)
                                newSample.SetColorTint(item.stripPriority);
                            newSample.keys.Awake();
                            if (selected)
                            {
                                keyToSelect = newSample.keys;
                            }
                        }
                        else
                        {
                            Debug.Log("Counter: " + sampleIndex);

                        }
                        sampleIndex++;
                    }
                }

                if (sampleIndex < samples.Count)
                {
                    for (int i = sampleIndex; i < samples.Count; i++)
                    {
                        samples[i].SetVisualState(false);
                    }
                }

                // Focus goes to the slot for the current mesh, or to the first slot only when
                // nothing has focus yet.
                if (keyToSelect != null)
                {
                    container.SetCurrentControl(keyToSelect);
                }
                else if (container.currentControl == null && samples[0] != null)
                {
                    container.SetCurrentControl(samples[0].keys);
                }
            }
            // The scroll view returns to its start, and ClampControllerKey moves focus off any
            // slot that was just hidden.
            dragPanel.ResetPosition();
            ClampControllerKey();

            populatingSamples = false;
        }
    }
}
