/*
 * Swaps the renderer's material to index 1 when on, 0 when off.
 */
using UnityEngine;
[ExecuteInEditMode]
public class SwitchMaterialEffect : MonoBehaviour
{
    public Renderer _renderer;
    public Material[] _materials;

    public void Switch(bool state)
    {
        _renderer.material = _materials[state ? 1 : 0];
    }
}
