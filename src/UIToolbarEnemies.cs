/*
 * Fills the enemy toolbar: one tab for each key of EnemyManager's _allEnemies, up to the number of
 * tab objects, and one pooled UIEnemySample for each enemy in the selected tab, up to the pool
 * size. Surplus tabs and slots are hidden. Selecting a tab in PopulateInitial calls back into
 * PopulateSamples, which only fills slots once the root is open.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIToolbarEnemies : UIToolbar
{
    public List<UIEnemySample> samples = new List<UIEnemySample>();

    public override void PopulateInitial()
    {
        // Every rebuild resets UIEnemySample's static selected item name and category to fixed
        // defaults.
        UIEnemySample.selectedItemName = "Card_Rat";
        UIEnemySample.selectedItemCategory = "MELEE";

        int nameIndex = 0;
        foreach (string name in EnemyManager.inst._allEnemies.Keys)
        {
            if (nameIndex < tabsList.Count)
            {
                // With no cached tab, the first key is selected; otherwise the tab whose name
                // matches the cached tab's name is selected.
                bool selected = (nameIndex == 0 && cachedTabItem == null) || (cachedTabItem != null && cachedTabItem.tabName == name);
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

            if (EnemyManager.inst._allEnemies.ContainsKey(cachedTabItem.tabName))
            {
                UIControllerKeys keyToSelect = null;
                int count = 0;
                foreach (var itemToSpawn in EnemyManager.inst._allEnemies[cachedTabItem.tabName])
                {
                    // Enemies beyond the slot pool are skipped, since count stops at
                    // samples.Count.
                    if (count < samples.Count)
                    {
                        UIEnemySample newSample = samples[count];
                        if (newSample != null)
                        {
                            // The first slot is chosen when no sample is cached; otherwise the
                            // slot whose itemName matches the cached sample is chosen.
                            bool selected = (count == 0 && cachedEnemySample == null) || (cachedEnemySample != null && cachedEnemySample.itemName == itemToSpawn.name) ? true : false;
                            newSample.SetVisualState(true);
                            newSample.SetSample(itemToSpawn, selected);
                            // Awake on the keys is called directly so that a reused slot resets
                            // its controller key.
                            newSample.keys.Awake();
                            if (selected)
                            {
                                keyToSelect = newSample.keys;
                            }
                        }
                        count++;
                    }
                }
                if (count < samples.Count)
                {
                    for (int i = count; i < samples.Count; i++)
                    {
                        samples[i].SetVisualState(false);
                    }
                }

                // Focus goes to the selected slot, or to the first slot only when nothing has
                // focus yet.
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
