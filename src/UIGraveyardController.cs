/*
 * Each frame, while the graveyard's cached character uses a controller, reads one stick axis to
 * move a slider and closes the graveyard when B is released.
 */
using UnityEngine;

public class UIGraveyardController : MonoBehaviour {
    public enum Axis {
        X, Y
    }
    public UISlider slider;
    public Sticks stick;
    public Axis axis;
    private float nextStep;
    public float multi = 0.01f, stepInterval = 0.2f;
    public bool setSteps = true;

    void Start() {
        // With 24 steps, each stepped move changes the value by 1/24, which is about 0.042.
        if (setSteps) slider.numberOfSteps = 24;
    }

    void Update() {
        if (GM.isQuitting) return;

        if (UIGraveyard.inst.cachedCharID < 0 || UIGraveyard.inst.cachedCharID >= GM.theCharacters.Count) return;

        if (IC.inst != null && GM.theCharacters[UIGraveyard.inst.cachedCharID].inputMode == InputMode.Controller) {
            int charID = GM.theCharacters[UIGraveyard.inst.cachedCharID].controllerID;
            if (slider != null) {
                // The X reading is negated, so a positive X gives a negative v and raises the
                // value, while a positive Y lowers it.
                float v = (axis == Axis.X) ? -IC.inst.GetAxisX(charID, stick) : IC.inst.GetAxisY(charID, stick);

                // Stick deflections of 0.6 or less are treated as a dead zone.
                if (Mathf.Abs(v) > 0.6f) {
                    // disregard the step values for a small step
                    if (slider.numberOfSteps == 0) {
                        // The continuous mode moves only while the foreground is visible, by v
                        // times multi every frame; for example v = 1 and multi = 0.01 lower the
                        // value by 0.01 per frame.
                        if (slider.foregroundWidget.color.a > 0) {
                            slider.value = Mathf.Clamp(slider.value - (v * multi), 0, 1f);
                        }
                    } else {
                        // Stepped mode moves one step per stepInterval of real time; with 24 steps
                        // and 0.2 s, crossing the full range takes 4.8 s.
                        if (RealTime.time > nextStep) {
                            float val = (v < 0) ? 1f / slider.numberOfSteps : -1f / slider.numberOfSteps;
                            slider.value = Mathf.Clamp(slider.value + val, 0, 1f);
                            nextStep = RealTime.time + stepInterval;
                        }
                    }
                }
            }
            // close the dialog
            if (IC.inst.GetInputUp(charID, GamePadInput.B) && UIGraveyard.inst._root.activeInHierarchy) {
                UIGraveyard.inst.Close();
            }
        }
    }
}
