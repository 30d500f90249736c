/*
 * An empty component that declares no fields or behaviour.
 */
using UnityEngine;

public class Thumbnail_Effects_Maker : MonoBehaviour {

}
