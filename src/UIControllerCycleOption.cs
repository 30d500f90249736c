/*
 * On a Left or Right navigation, sends OnClick to the matching arrow button if it is assigned and
 * active, so sideways input cycles the option through those buttons.
 */
using UnityEngine;

public class UIControllerCycleOption : MonoBehaviour
{
    public GameObject   leftButton;
    public GameObject   rightButton;

    public void OnFailedMove( Navigation nav ) {
        if (nav == Navigation.Left && this.leftButton != null && this.leftButton.activeSelf)
        {
            this.leftButton.SendMessage( "OnClick", SendMessageOptions.DontRequireReceiver );
        }
        if (nav == Navigation.Right && this.rightButton != null && this.rightButton.activeSelf)
        {
            this.rightButton.SendMessage( "OnClick", SendMessageOptions.DontRequireReceiver );
        }
    }
}
