/*
 * Lets a gamepad drive an NGUI slider, only while parentKeys is highlighted and the character uses
 * controller input. A stick pushed past 0.6 moves the slider. A stepless slider moves continuously
 * by val × multi per frame. A stepped slider moves one step per stepInterval of real time. With
 * the stick near rest and actualSteps set, D-pad left and right move it by 1/actualSteps at most
 * every 0.2 s.
 */
using UnityEngine;

public class UIControllerSlider : MonoBehaviour {
    public enum Axis
    {
        X,
        Y
    }
    public UISlider slider;
    public float actualSteps;
    public bool setSteps = true;
    public float multi = .01f;
    public float stepInterval = .2f;
    public Sticks stick;
    public Axis axis;
    public UIControllerKeys parentKeys;
    private float nextStep;

    public bool isSecondPlayer;


    void Start()
    {
        if(setSteps)
            slider.numberOfSteps = 24;
    }

    private float nextDpad;

    void Update()
    {
        if (GM.isQuitting)
            return;
        if (slider != null && IC.inst != null && parentKeys != null && parentKeys.isHighlighted && GM.theCharacter.inputMode == InputMode.Controller)
        {
            int playerID = IC.inst.masterID;
            // The second player reads the slave user's controller when one exists; otherwise the
            // master ID is used.
            if(isSecondPlayer && UserManager.slave != null && UserManager.slave.ps4User != null)
                playerID = UserManager.slave.ps4User.controllerID;
            // X is negated so that pushing right gives a negative val, which both branches below
            // turn into an increase.
            float val = axis == Axis.X ? -IC.inst.GetAxisX(playerID, stick) : IC.inst.GetAxisY(playerID, stick);
            if (Mathf.Abs(val) > .6f)
            {
                if (slider.numberOfSteps == 0)
                {
                    // Continuous movement happens only while the foreground widget is visible.
                    if (slider.foregroundWidget.color.a > 0f)
                        slider.value = Mathf.Clamp(slider.value - (val * multi), 0, 1f);
                }
                else
                {
                    if (RealTime.time > nextStep)
                    {
                        // With 24 steps, each tick moves 1/24 ≈ 0.042, clamped to 0..1.
                        float add = val <0 ? 1f / slider.numberOfSteps : -1f / slider.numberOfSteps;
                        slider.value = Mathf.Clamp(slider.value + add, 0, 1);
                        // The stick repeat uses NGUI's RealTime, so it ignores Time.timeScale. The
                        // D-pad repeat below uses Time.time and does not.
                        nextStep = RealTime.time + stepInterval;
                    }
                }
            }
            else if (actualSteps > 0)
            {
                // The D-pad is read only when the stick is near rest. If both directions are held,
                // left wins.
                if (nextDpad < Time.time && IC.inst.GetInput(playerID, GamePadInput.DPAD_L))
                {
                    nextDpad = Time.time + .2f;
                    slider.value = Mathf.Clamp(slider.value - (1f / actualSteps), 0, 1);
                }
                else if (nextDpad < Time.time && IC.inst.GetInput(playerID, GamePadInput.DPAD_R))
                {
                    nextDpad = Time.time + .2f;
                    slider.value = Mathf.Clamp(slider.value + (1f / actualSteps), 0, 1);
                }
            }
            
        }
    }
}
