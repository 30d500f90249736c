// Stand-in for NGUI (UIButtonColor): the base of buttons; no hover/press colouring is drawn.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
}
