/*
 * An empty component that declares no fields or behaviour.
 */
using UnityEngine;

public class Thumbnail_Trap_Maker : MonoBehaviour
{

}
