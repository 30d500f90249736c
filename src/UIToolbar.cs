/*
 * The shared base for the editor's bottom toolbars: a tab row, a sample palette that slides open
 * and a root panel that slides in. Each instance registers in the static toolbars map under its
 * type in Awake, and current marks the active one. Subclasses fill tabs in PopulateInitial and
 * slots in PopulateSamples. Tabs and samples call back through toolbars and current to store the
 * selection in the cached fields. Opening the root repopulates the samples, and in prop mode it
 * also resets them when the edit sub-mode has changed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UITabItem, UIPropSample and UITextureSample read and write the cached fields below to record the
/// current selection.
/// </summary>
public abstract class UIToolbar : MonoBehaviour
{
    public List<UITabItem> tabsList = new List<UITabItem>();
    public ToolbarType type = ToolbarType.Prop;
    public UITabItem cachedTabItem;
    public UIPropSample cachedPropSample;
    public UIEnemySample cachedEnemySample;
    public UITextureSample cachedTextureSample;
    public Prop cachedProp;

    public Light uiPaintLight;
    public UITexture propPreviewTexture;
    public Renderer cubePreview;
    public Transform paletteMoveTransform;
    public Vector3 panelOpenPos = Vector3.zero;
    public Vector3 panelClosedPos = new Vector3(0f, -155f, 0f);
    public bool rootOpen;
    public bool paletteOpen;
    protected bool initialised;
    public int lastEditMode = -1;
    public List<UIControllerKeys> toolbarKeys = new List<UIControllerKeys>();

    public UIContainer container;
    public UIScrollView dragPanel;

    public Transform root;
    public UIPanel samplePanel;
    public UIPanel tabPanel;
    public UISprite sampleScrollbarBack;
    public UISprite sampleScrollbarFront;
    public UIScrollBar sampleScrollbar;

    public Vector3 rootOpenPos;
    public Vector3 rootClosedPos;

    /// <summary>
    /// True while PopulateSamples runs; ChangeTabDirection ignores input until it is cleared.
    /// </summary>
    protected bool populatingSamples = false;
    /// <summary>
    /// Records whether the preview texture was set in Decals sub-mode; a true value stops the
    /// preview texture from being unloaded.
    /// </summary>
    public bool lastPreviewDecal = false;

    public UILabel enemyTitle;
    public UILabel enemyDescription;
    public GameObject enemyDescRoot;

    /// <summary>
    /// Set in Awake; a disabled toolbar hides its root and skips PopulateInitial in Start.
    /// </summary>
    bool disabled = false;

    public abstract void PopulateInitial();
    public abstract void PopulateSamples();

    public static UIToolbar current = null;
    /// <summary>
    /// Keyed by (int)ToolbarType; samples and tabs use it to reach the toolbar of their own type.
    /// </summary>
    public static Dictionary<int, UIToolbar> toolbars = new Dictionary<int, UIToolbar>();

    protected virtual void Awake()
    {
        // A later toolbar of the same type replaces the earlier entry rather than throwing on a
        // duplicate key.
        if (!toolbars.ContainsKey((int)type))

            toolbars.Add((int)type, this);

        else
            toolbars[(int)type] = this;

        // The toolbar turns itself off when GM.inst is missing or its adventureToLoad string is
        // non-empty.
        if (GM.inst == null || !string.IsNullOrEmpty(GM.inst.adventureToLoad))
        {
            disabled = true;
            root.gameObject.SetActive(false);
        }
        else
        {
            disabled = false;
            root.gameObject.SetActive(true);
        }
    }

    void Start()
    {
        // The palette always starts in its closed position; TogglePaletteDisplay slides it from
        // there.
        paletteMoveTransform.localPosition = panelClosedPos;
        if (!disabled)
            PopulateInitial();
    }

    public void SetTab(string tab)
    {
        // The tab name is uppercased before comparison but the argument is not, so the caller must
        // pass uppercase, for example "WALLS" for a tab named "Walls". Only the first match is
        // clicked.
        for (int i = 0; i < tabsList.Count; i++)
        {
            if (tabsList[i].tabName.ToUpper() == tab)
            {
                tabsList[i].OnClick();
                break;
            }
        }
    }

    public static void SetVisibility(bool state)
    {
        foreach (var kvp in toolbars)
        {
            if (kvp.Value != null)
            {
                kvp.Value.root.gameObject.SetActive(state);
            }
        }
    }

    /// <summary>
    /// The previous toolbar is closed only on request and only when the type differs. An
    /// unregistered type is logged and leaves current unchanged.
    /// </summary>
    public static void SetCurrent(ToolbarType newType, bool closePrevious = false)
    {
        if (closePrevious && current != null && current.type != newType)
        {
            current.ToggleRootDisplay(false);
        }

        if (toolbars.ContainsKey((int)newType))
        {
            current = toolbars[(int)newType];
            current.ToggleRootDisplay(true);
        }
        else
        {
            Debug.Log("Type: " + newType + " count: " + toolbars.Count);
        }
    }

    public void ToggleRootDisplay()
    {
        ToggleRootDisplay(!rootOpen);
    }

    public void ToggleRootDisplay(bool state)
    {
        StartCoroutine(ToggleRootDisplayNow(state));
    }

    /// <summary>
    /// rootOpen is set before the work below, because the subclasses' PopulateSamples do nothing
    /// while it is false.
    /// </summary>
    IEnumerator ToggleRootDisplayNow(bool state)
    {
        rootOpen = state;

        if (rootOpen)
        {
            if (type == ToolbarType.Prop)
            {
                // When the edit sub-mode differs from the one seen last time, every cached
                // selection is dropped and the tabs are rebuilt. The old preview texture is
                // unloaded unless it came from decal mode.
                if (lastEditMode != (int)LevelManager.inst.currentEditSubMode)
                {
                    cachedTabItem = null;
                    cachedPropSample = null;
                    cachedProp = null;

                    if (lastEditMode != (int)EditSubModes.Decals && lastPreviewDecal == false)
                        Resources.UnloadAsset(propPreviewTexture.mainTexture);
                    propPreviewTexture.mainTexture = null;
                    lastEditMode = (int)LevelManager.inst.currentEditSubMode;
                    PopulateInitial();
                }
                else if (cachedPropSample != null)
                {
                    // When the cached prop's type no longer matches the open tab, the matching tab
                    // is found and clicked, which repopulates the samples. Otherwise the cached
                    // sample's thumbnail goes back into the preview.
                    if (cachedProp != null && cachedProp.type.ToString() != cachedTabItem.tabName)
                    {
                        cachedTabItem.Select(false);
                        cachedTabItem = tabsList.Find(p => p.tabName == cachedProp.type.ToString());
                        if (cachedTabItem != null)
                        {
                            cachedTabItem.OnClick();
						}
					}
					else
					{
						SetPreviewTexture(cachedPropSample.sampleProp.mainTexture);
					}
                }
            }
            else
            {
                PopulateSamples();
            }

            ClampControllerKey();
        }

        // Four frames pass between populating and sliding the root panel.
        yield return null;
        yield return null;
        yield return null;
        yield return null;
        root.localPositionTo(0.5f, state ? rootOpenPos : rootClosedPos, false);

        // The paint light is enabled only for the Paint toolbar and turned off for every other
        // type.
        uiPaintLight.enabled = type == ToolbarType.Paint;
    }

    public void TogglePaletteDisplay()
    {
        TogglePaletteDisplay(!paletteOpen);
    }

    /// <summary>
    /// Closing the palette also refreshes the editor controller display, and for the Enemy toolbar
    /// it first calls OnSelectedNewTile.
    /// </summary>
    public void TogglePaletteDisplay(bool state)
    {
        StartCoroutine(TogglePaletteDisplayNow(state));
        if (!state)
        {
            if (type == ToolbarType.Enemy)
            {
                LevelManager.inst.OnSelectedNewTile();
            }
            LevelManager.inst.UpdateEditorControllerDisplay(true);
        }
    }

    IEnumerator TogglePaletteDisplayNow(bool state)
    {
        // In mouse mode, mouse input on the master UI camera is off for the 0.28 s wait, which
        // outlasts the 0.2 s slide.
        if (GM.theCharacter.inputMode == InputMode.Mouse && GM.inst.masterUICamera)
        {
            GM.inst.masterUICamera.useMouse = false;
        }

        if (state)
            UIEditorStats.inst.Clearinfo();
		else
			UIEditorStats.inst.SetCurrentTool();

        Go.to(paletteMoveTransform, 0.2f, new GoTweenConfig().localPosition(state ? panelOpenPos : panelClosedPos));

        paletteOpen = state;
        // blockBack follows the palette state, true while open.
        GamepadManager.inst.blockBack = state;
        yield return new WaitForSeconds(0.28f);

        if (GM.theCharacter.inputMode == InputMode.Mouse && GM.inst.masterUICamera)
        {
            GM.inst.masterUICamera.useMouse = true;
        }
    }

    /// <summary>
    /// The tab index moves one step and wraps at both ends. With 5 tabs and the cache at index 4,
    /// Right gives 5, which wraps to 0. A null cache gives IndexOf -1, so Right lands on 0 and
    /// Left, clamped to -1, wraps to 4.
    /// </summary>
    public void ChangeTabDirection(Navigation direction)
    {
        if (populatingSamples)
        {
            return;
        }

        int direct = direction == Navigation.Left ? -1 : 1;

        int newIndex = Mathf.Clamp(tabsList.IndexOf(cachedTabItem) + direct, -1, tabsList.Count);
        if (newIndex == tabsList.Count)
        {
            newIndex = 0;
        }
        else if (newIndex < 0)
        {
            newIndex = tabsList.Count - 1;
        }
        // Inactive tabs are stepped over in the same direction with the same wrapping, so hidden
        // tabs are never selected.
        while (!tabsList[newIndex].gameObject.activeSelf)
        {
            newIndex = Mathf.Clamp(newIndex + direct, -1, tabsList.Count);
            if (newIndex == tabsList.Count)
            {
                newIndex = 0;
            }
            else if (newIndex < 0)
            {
                newIndex = tabsList.Count - 1;
            }
        }
        SoundManager.inst.PlayMenuSFX(MenuSFX.Move);
        tabsList[newIndex].OnClick();
    }

    /// <summary>
    /// A null texture leaves the preview unchanged. The old texture is unloaded only when clear is
    /// true and it was not set in decal mode.
    /// </summary>
    public void SetPreviewTexture(Texture txt, bool clear = false)
    {
        if (propPreviewTexture != null)
        {
            if (clear && propPreviewTexture.mainTexture != null && lastPreviewDecal == false)
                Resources.UnloadAsset(propPreviewTexture.mainTexture);
            if (txt != null)
            {
                propPreviewTexture.mainTexture = txt;
                lastPreviewDecal = LevelManager.inst.currentEditSubMode == EditSubModes.Decals;
            }
        }
    }

    public void UpdateDescription(string desc)
    {
        // Needs a cached tab; the title joins the tab name and the given text.
        enemyTitle.text = string.Format("{0} {1}", cachedTabItem.tabName, desc);
    }


    /// <summary>
    /// When the focused key is inactive, focus moves to the nearest earlier active key. For keys 0
    /// to 5 with focus on 4, where 4 and 3 are inactive and 2 is active, key 2 is chosen. Nothing
    /// earlier being active logs an error.
    /// </summary>
    public void ClampControllerKey()
    {
        int cachedIndex = toolbarKeys.IndexOf(container.currentControl);
        if (cachedIndex != -1)
        {
            if (!toolbarKeys[cachedIndex].gameObject.activeSelf)
            {
                UIControllerKeys cachedKeys = null;
                while (cachedIndex > 0)
                {
                    cachedIndex--;
                    if (toolbarKeys[cachedIndex].gameObject.activeSelf)
                    {
                        cachedKeys = toolbarKeys[cachedIndex];
                        // Setting -2 ends the while loop right after the first active key is
                        // found.
                        cachedIndex = -2;
                    }
                }

                if (cachedKeys != null)
                {
                    container.SetCurrentControl(cachedKeys);
                }
                else
                {
                    Debug.LogError("Could not find an active key. Are any keys active?");
                }
            }
        }
        else
        {
            Debug.LogError("Could not snap the keys, couldnt find it in the toolbar list? Make sure to assign all of the keys to the container list.");
        }
    }
}
