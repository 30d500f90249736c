/*
 * A button in the event action picker with two roles: an attached event reference showing the
 * receiver name and action, or an available receiver showing its name. Clicks and highlights route
 * to UIEventActionPicker.inst according to which Populate ran last.
 */
using UnityEngine;

public class UIEventActionButton : MonoBehaviour {
  public UIControllerKeys keys;
  public UILabel label;
  public UISprite sprite;
  public GameObject firesOnceRoot;

  public EventReceiver cachedReceiver;
  public EventReference cachedReference;

  enum ButtonType {
    Attached,
    Available
  }
  ButtonType bType;

  public void Populate(EventReference er) {
    bType = ButtonType.Attached;
    cachedReference = er;
    cachedReceiver = EventReceiver.GetReceiverForReference(cachedReference);
    // When no receiver matches the reference, the label keeps its previous text.
    if (cachedReceiver != null) {
      label.text = string.Format("{0}[999999] - {1}", cachedReceiver.publicName, cachedReference.action);
    }


    if (firesOnceRoot != null) {
      firesOnceRoot.SetActive(er.fireOnce);
    }
  }

  public void Populate(EventReceiver er) {
    bType = ButtonType.Available;
    cachedReceiver = er;
    label.text = string.Format(cachedReceiver.publicName);
  }

  public void OnClicked() {

    if(bType == ButtonType.Available) {
      UIEventActionPicker.inst.OnClickedAvailableButton(cachedReceiver);
    }
    else {
      UIEventActionPicker.inst.OnClickedAttachedButton(cachedReference);
    }
  }

  public void OnHighlightStateChange(bool state) {
    // Only gaining highlight is reported; losing it does nothing.
    if (state) {
      UIEventActionPicker.inst.HoveredOver(this);
    }
  }

  /// <summary>
  /// Unity calls Reset in the editor when the component is added or reset, filling these references
  /// from this object and its children.
  /// </summary>
  void Reset() {
    keys = GetComponent<UIControllerKeys>();
    label = GetComponentInChildren<UILabel>();
    sprite = GetComponentInChildren<UISprite>();
  }
}
