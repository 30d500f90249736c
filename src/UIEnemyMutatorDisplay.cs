/*
 * Fills one mutator row by tinting its back sprite and setting its name text.
 */
using UnityEngine;

public class UIEnemyMutatorDisplay : MonoBehaviour {
  public UISprite backSprite;
  public UILabel nameLabel;

  public void Populate(Mutator m) {
    backSprite.color = m.outlineColor;
    nameLabel.text = m.displayString;
  }
}
