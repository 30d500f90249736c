/*
 * Adds no behaviour: its Start and Update methods are empty.
 */
using UnityEngine;


public class UIAlwaysVisibleItem : MonoBehaviour
{
    void Start() {
    }

    void Update () {
    }
}
