/*
 * Holds theme data: metadata, a default hour and a list of materials, each with its own list of
 * block entries carrying UV bounds and repeat counts. MeshMaterial and Block are serializable, so
 * Unity stores them inline inside the theme.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Theme: MonoBehaviour
{
    public string name;
    public string author;
    public float cost;
    // Lighting
    public int defaultHourOfDay;    // Hour of day

    // Materials
    public MeshMaterial defaultDirt;
    public List<MeshMaterial> meshMaterials = new List<MeshMaterial>();

    /// <summary>
    /// Stays public and serialized but is not drawn in the inspector.
    /// </summary>
    [HideInInspector]
    public bool show;
}



[Serializable]
public class MeshMaterial
{
    public string name;
    public int id;
    public string description;
    public Material material;
    public bool def = false;
    public bool hide = false;
    public MaterialCategories category = MaterialCategories.None;
    public List<Block> blocks = new List<Block>();
    public MeshPriotiry stripPriority =  MeshPriotiry.None;

    [HideInInspector]
    public bool show;
}

[Serializable]
public class Block
{
    public int id;
    public string name;
    public Vector4 uvBounds;
    public float xRepeat;
    public float yRepeat;
    public bool justTop;

    /// <summary>
    /// Every new Block starts from these values; the uvBounds (0,0,1,1) covers the full 0..1 UV
    /// range.
    /// </summary>
    public Block()
    {
        // Set default for box component
        this.id = -1;
        this.name = "Default";
        this.uvBounds = new Vector4(0f,0f,1f,1f);
        this.xRepeat = 4;
        this.yRepeat = 8;
        this.justTop = false;
    }

}
