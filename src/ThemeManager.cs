/*
 * Keeps the list of themes and the active one in a singleton that survives scene loads; selecting
 * a different theme asks MeshBuilder to rebuild its dynamic meshes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ThemeManager : MonoBehaviour
{
    public static ThemeManager inst;

    public Theme currentTheme;

    public Shader defaultShader;

    public List<Theme> themes = new List<Theme>();


    void Awake()
    {
        inst = this;

        DontDestroyOnLoad(this);

        currentTheme = null;
    }

    public void SetCurrentTheme(int themeid)
    {
        // Out-of-range ids clamp to the ends, so 7 with three themes picks index 2.
        themeid = Mathf.Clamp(themeid, 0, themes.Count - 1);

        if (themes[themeid] == currentTheme)
        {
            return;
        }

        if (themeid < themes.Count)
        {
            currentTheme = themes[themeid];
        }

        if (MeshBuilder.inst != null)
        {
            MeshBuilder.inst.BuildDynamicMeshes();
        }
        else
        {
            Debug.LogError("No mesh builder yet!");
        }
    }
}
