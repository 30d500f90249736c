using UnityEngine;

/// <summary>
/// One icon slot of an inventory grid; the panels place and lay out its object.
/// </summary>
public class UIInventoryIcon : MonoBehaviour
{
}
