/*
 * A level editor toolbar that shows one tab per prop type in the current edit sub-mode's category,
 * and fills sample slots with the props of the selected tab. PopulateInitial scans all prop
 * objects once per sub-mode and caches the distinct type names in tabsExtracted. It then shows as
 * many tabs as there are slots and presses the eyedropper, cached or first tab. PopulateSamples,
 * while the root is open, lists one prop per variation group under the cached tab's name, fills
 * the slots and picks the control to select. Both methods reuse fixed pools of tabs and samples
 * and hide the unused ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIToolbarProps : UIToolbar
{
    /// <summary>
    /// A fixed pool of sample slots. Props beyond its count are not shown.
    /// </summary>
    public List<UIPropSample> samples = new List<UIPropSample>();


    /// <summary>
    /// Tab names cached per sub-mode on the first visit. Later calls reuse this list without
    /// scanning again.
    /// </summary>
    public Dictionary<EditSubModes, List<string>> tabsExtracted = new Dictionary<EditSubModes, List<string>>();

    void Awake()
    {
        base.Awake();

        // After the base setup, every sample slot starts hidden.
        foreach (UIPropSample sample in samples) sample.SetVisualState(false);
    }    

    public override void PopulateInitial()
    {
        //Extract all of the tabs to do with the currentEditSubMode.
        if (!tabsExtracted.ContainsKey(LevelManager.inst.currentEditSubMode))
        {
            // The empty list is added before the scan, so later calls for this sub-mode skip the
            // scan.
            tabsExtracted.Add(LevelManager.inst.currentEditSubMode, new List<string>());


            string propType = string.Empty;

            foreach (string desc in PropManager.inst._allPropObjects.Keys)
            {
                foreach (Prop prop in PropManager.inst._allPropObjects[desc])
                {
                    // The type name becomes the tab label. Each case keeps only props whose
                    // category matches the sub-mode, adding each type once in the order first
                    // seen. A sub-mode with no case leaves the list empty, so every tab is hidden.
                    propType = prop.type.ToString();
                    switch (LevelManager.inst.currentEditSubMode)
                    {
                        case EditSubModes.Decals:
                            if (prop.category == PropCategory.Decals && !tabsExtracted[LevelManager.inst.currentEditSubMode].Contains(propType))
                                tabsExtracted[LevelManager.inst.currentEditSubMode].Add(propType);
                            break;

                        case EditSubModes.PropStatic:
                            if (prop.category == PropCategory.Static && !tabsExtracted[LevelManager.inst.currentEditSubMode].Contains(propType))
                                tabsExtracted[LevelManager.inst.currentEditSubMode].Add(propType);
                            break;

                        case EditSubModes.PropInteractive:
                            if (prop.category == PropCategory.Interactive && !tabsExtracted[LevelManager.inst.currentEditSubMode].Contains(propType))
                                tabsExtracted[LevelManager.inst.currentEditSubMode].Add(propType);
                            break;

                        case EditSubModes.PropDestructible:
                            if (prop.category == PropCategory.Destructible && !tabsExtracted[LevelManager.inst.currentEditSubMode].Contains(propType))
                                tabsExtracted[LevelManager.inst.currentEditSubMode].Add(propType);
                            break;

                        case EditSubModes.PropLoot:
                            if (prop.category == PropCategory.Chests && !tabsExtracted[LevelManager.inst.currentEditSubMode].Contains(propType))
                                tabsExtracted[LevelManager.inst.currentEditSubMode].Add(propType);
                            break;

                        case EditSubModes.PropBridge:
                            if (prop.category == PropCategory.Bridges && !tabsExtracted[LevelManager.inst.currentEditSubMode].Contains(propType))
                                tabsExtracted[LevelManager.inst.currentEditSubMode].Add(propType);
                            break;

                        case EditSubModes.PropSteps:
                            if (prop.category == PropCategory.Steps && !tabsExtracted[LevelManager.inst.currentEditSubMode].Contains(propType))
                                tabsExtracted[LevelManager.inst.currentEditSubMode].Add(propType);
                            break;

                        case EditSubModes.Effects:
                            if (prop.category == PropCategory.Effects && !tabsExtracted[LevelManager.inst.currentEditSubMode].Contains(propType))
                                tabsExtracted[LevelManager.inst.currentEditSubMode].Add(propType);
                            break;

                        case EditSubModes.Spawners:
                            if (prop.category == PropCategory.Spawner && !tabsExtracted[LevelManager.inst.currentEditSubMode].Contains(propType))
                                tabsExtracted[LevelManager.inst.currentEditSubMode].Add(propType);
                            break;
                    }
                }
            }
        }

        int counter = 0;
        foreach (string type in tabsExtracted[LevelManager.inst.currentEditSubMode])
        {
            // Types beyond the size of the tab pool are dropped.
            if (counter < tabsList.Count)
            {
                // The first tab is pressed when no tab is cached. Otherwise the tab whose name
                // matches the cached tab item is pressed.
                bool doPress = (counter == 0 && cachedTabItem == null) || (cachedTabItem != null && cachedTabItem.name == type);

                tabsList[counter].SetVisualState(true);
                // The eyedropper tab name takes priority and is compared against the type in upper
                // case. For example, "BARREL" presses the tab for type "Barrel".
                if (LevelManager.inst != null && !string.IsNullOrEmpty(LevelManager.inst.eyeDropperTabname))
                    tabsList[counter].SetDetails(type, counter, LevelManager.inst.eyeDropperTabname == type.ToUpper());
                else
                    tabsList[counter].SetDetails(type, counter, doPress);
                counter++;
            }
        }

        if (counter < tabsList.Count)
        {
            for (int i = counter; i < tabsList.Count; i++)
            {
                tabsList[i].SetVisualState(false);
            }
        }
        
        initialised = true;

        if (cachedPropSample != null)
        {
            // Shows the preview for the last chosen sample again.
            PropManager.inst.UpdatePreviewProp(cachedPropSample.itemName, cachedPropSample.itemCategory);
        }

        if (LevelManager.inst != null && !string.IsNullOrEmpty(LevelManager.inst.eyeDropperTabname))
        {
            // The eyedropper tab name is cleared after one use.
            LevelManager.inst.eyeDropperTabname = string.Empty;
        }
    }
        
    public override void PopulateSamples()
    {
        if (rootOpen)
        {
            populatingSamples = true;
            
            // Samples come from the prop list stored under the selected tab's name. If that key is
            // missing, nothing is filled, but the drag panel is still reset.
            if (PropManager.inst._allPropObjects.ContainsKey(cachedTabItem.tabName))
            {
                UIControllerKeys doPress = null;
                UIPropSample samp = null;
                Prop current = null;

                int counter = 0;
                // The first sample is selected automatically only when there is no preview prop
                // and no cached sample.
                bool doSelect = PropManager.inst.spawnedPropPreview == null && cachedPropSample == null;

                List<Prop> doSpawnProps = new List<Prop>();
                Prop prop = null;


                for (int i = 0; i < PropManager.inst._allPropObjects[cachedTabItem.tabName].Count; i++)
                {
                    prop = PropManager.inst._allPropObjects[cachedTabItem.tabName][i];
                    if (prop != null)
                    {
                        // Only props without variations, or props that are the first entry of
                        // their own variation list, are shown. This gives one slot per variation
                        // group.
                        if (prop.variations == null || prop.variations.Length == 0 || prop.variations[0] == prop)
                        {
                            doSpawnProps.Add(prop);
                        }
                    }
                }

                int target = doSpawnProps.Count;
                for (int i = 0; i < target; i++)
                {
                    if (counter < samples.Count)
                    {
                        samp = samples[counter];
                        if (samp != null)
                        {
                            current = doSpawnProps[i];

                            bool doPressProp = (counter == 0 && doSelect) || (cachedPropSample != null && cachedPropSample.itemName == current.name) ? true : false;

                            if (!samp.gameObject.activeSelf)
                                samp.SetVisualState(true);

                            if (LevelManager.inst != null && LevelManager.inst.eyeDropperProp != null)
                            { 
                                // When an eyedropper prop is set, it overrides the normal
                                // selection and is matched by name.
                                samp.SetSample(current, current.name == LevelManager.inst.eyeDropperProp.name);
                            }
                            else
                            {
                                samp.SetSample(current, doPressProp);
                            }

                            if (doPressProp && cachedProp == null) // a null check for caching props
                                cachedProp = current;

                            // The keys of the last pressed sample receive focus after the loop.
                            if (doPressProp)
                                doPress = samp.keys;
                        }
                        else
                        {
                            Debug.Log("Counter: " + counter);
                        }
                        counter++;
                    }
                }

                if (counter < samples.Count)
                {
                    // Slots left unused after the fill are hidden.
                    for (int i = counter; i < samples.Count; i++)
                    {
                        if (samples[i].gameObject.activeSelf)
                            samples[i].SetVisualState(false);
                    }
                }

                if (doPress != null)
                {
                    container.SetCurrentControl(doPress);
                }
                else
                {
                    // If no sample was pressed, focus goes to the first slot, but only when
                    // nothing else is selected.
                    if (container.currentControl == null && samples[0] != null)
                        container.SetCurrentControl(samples[0].keys);
                }

                if (samples[0] != null)
                {
                    samples[0].SendMessage("OnHighlightStateChange", true, SendMessageOptions.DontRequireReceiver);
                }
            }

            dragPanel.ResetPosition();

            populatingSamples = false;

            ClampControllerKey();

            // The eyedropper prop is cleared after one use, so later fills select normally.
            if (LevelManager.inst != null && LevelManager.inst.eyeDropperProp != null)
                LevelManager.inst.eyeDropperProp = null;
        }
    }
}
