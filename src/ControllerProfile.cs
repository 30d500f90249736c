using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

/// <summary>
/// An auto-adjusting set of controller data that when configured, will automatically convert itself to configure a matching joystick
/// This is done by storing CONTROLLER-wide settings for buttons, such as A, and then creating an asset
/// specific button name based on the joystick number.  As a result, if you configure one controller of a kind, this
/// should apply to all of that kind that are connected.
/// </summary>
public class ControllerProfile
{
    //useful when telling what kind of button is what
    public int platform;
    public int brand;
    public string name;

    //this determines if we are using a horizontal axis for DPAD, or buttons
    public bool dpadAxis;
    public bool triggerButtons;

    //button keycode offsets, added to the joystick's first keycode
    public int facebutton_A;
    public int facebutton_B;
    public int facebutton_X;
    public int facebutton_Y;
    public int start;
    public int back;
    public int bumper_L;
    public int bumper_R;
    public int trigger_L;
    public int trigger_R;
    public int dpad_L;
    public int dpad_R;
    public int dpad_U;
    public int dpad_D;
    public int stick_L;
    public int stick_R;

    //These are the joystick axis names, you should use to configure the axes
    public string jLT;
    public string jRT;
    public string jLH;
    public string jLV;
    public string jRH;
    public string jRV;
    public string DPAD_H;
    public string DPAD_V;

    //these are all based on the keycodes, and allow us to refer to buttons quickly
    [JsonIgnore]
    public Dictionary<GamePadInput, int> tags;
    [JsonIgnore]
    public Dictionary<GamePadInput, string> sprites;
    [JsonIgnore]
    public Dictionary<GamePadInput, float> spritesAspect;

    //the number of the joystick
    [JsonIgnore]
    public int id;

    /// <summary>
    /// Builds an unbound template: nothing mapped, brand and platform unknown, and axis names left
    /// as patterns awaiting a joystick number.
    /// </summary>
    public ControllerProfile()
    {
        //we store the joystick number we are binding
        id = -1;

        //what platform
        platform = -1;

        //what brand
        brand = -1;

        //just a name or something
        name = string.Empty;

        //this determine if we auto-config positive DPAD for a joystick
        dpadAxis = false;

        //whether to use triggers or not
        triggerButtons = false;

        //defaults if we can't figure out
        facebutton_A = -1;
        facebutton_B = -1;
        facebutton_X = -1;
        facebutton_Y = -1;
        start = -1;
        back = -1;
        bumper_L = -1;
        bumper_R = -1;
        trigger_L = -1;
        trigger_R = -1;
        dpad_L = -1;
        dpad_R = -1;
        dpad_U = -1;
        dpad_D = -1;
        stick_L = -1;
        stick_R = -1;

        //Note these always have to have a single integer that is used when converted to "real" assets
        jLT = "J{0}_LT";
        jRT = "J{0}_RT";
        jLH = "J{0}_LEFT_HORIZONTAL";
        jLV = "J{0}_LEFT_VERTICAL";
        jRH = "J{0}_RIGHT_HORIZONTAL";
        jRV = "J{0}_RIGHT_VERTICAL";
        DPAD_H = "J{0}_DPAD_H";
        DPAD_V = "J{0}_DPAD_V";
    }

    //instantiate with the joystick number and the profile to copy from
    public ControllerProfile(int joystick, ControllerProfile from)
    {
        UnityEngine.Debug.LogError(" *** Creating " + from.name + " for joystick " + joystick);
        //we store the joystick number we are binding
        this.id = joystick;

        //what platform
        this.platform = from.platform;

        //what brand
        this.brand = from.brand;

        //just a name or something
        name = from.name;

        //this determine if we auto-config positive DPAD for a joystick
        this.dpadAxis = from.dpadAxis;

        //this determine whether to use triggers or not
        this.triggerButtons = from.triggerButtons;

        //copy the button offsets
        this.facebutton_A = from.facebutton_A;
        this.facebutton_B = from.facebutton_B;
        this.facebutton_X = from.facebutton_X;
        this.facebutton_Y = from.facebutton_Y;
        this.start = from.start;
        this.back = from.back;
        this.bumper_L = from.bumper_L;
        this.bumper_R = from.bumper_R;
        this.trigger_L = from.trigger_L;
        this.trigger_R = from.trigger_R;
        this.dpad_L = from.dpad_L;
        this.dpad_R = from.dpad_R;
        this.dpad_U = from.dpad_U;
        this.dpad_D = from.dpad_D;
        this.stick_L = from.stick_L;
        this.stick_R = from.stick_R;

        //fill in the joystick number in the axis names
        this.jLT = string.Format(from.jLT, id);
        this.jRT = string.Format(from.jRT, id);
        this.jLH = string.Format(from.jLH, id);
        this.jLV = string.Format(from.jLV, id);
        this.jRH = string.Format(from.jRH, id);
        this.jRV = string.Format(from.jRV, id);
        this.DPAD_H = string.Format(from.DPAD_H, id);
        this.DPAD_V = string.Format(from.DPAD_V, id);

        //determine the images or tags requred
        LoadInputTags();
        LoadImages();
    }

    //load all the input tags to properly point to the right buttons for this controller
    public void LoadInputTags()
    {
        // The dictionary is rebuilt on every call, so running this again after changing offsets
        // replaces the old codes rather than adding to them. Add would throw on a duplicate key
        // otherwise.
        tags = new Dictionary<GamePadInput, int>();

        //add standard buttons
        //some of theses will be sucked up by config later - they are just "defaults"
        tags.Add(GamePadInput.A, this.facebutton_A + IC.inst.joystickKeyCodeStart[id]);
        tags.Add(GamePadInput.B, this.facebutton_B + IC.inst.joystickKeyCodeStart[id]);
        tags.Add(GamePadInput.X, this.facebutton_X + IC.inst.joystickKeyCodeStart[id]);
        tags.Add(GamePadInput.Y, this.facebutton_Y + IC.inst.joystickKeyCodeStart[id]);
        tags.Add(GamePadInput.START, this.start + IC.inst.joystickKeyCodeStart[id]);
        tags.Add(GamePadInput.BACK, this.back + IC.inst.joystickKeyCodeStart[id]);
        tags.Add(GamePadInput.LB, this.bumper_L + IC.inst.joystickKeyCodeStart[id]);
        tags.Add(GamePadInput.RB, this.bumper_R + IC.inst.joystickKeyCodeStart[id]);
        // Trigger offsets are added like any other button even when the triggers are axes; the tag
        // is then only meaningful when triggerButtons is set.
        tags.Add(GamePadInput.LT, this.trigger_L + IC.inst.joystickKeyCodeStart[id]);
        tags.Add(GamePadInput.RT, this.trigger_R + IC.inst.joystickKeyCodeStart[id]);
        tags.Add(GamePadInput.DPAD_L, this.dpad_L + IC.inst.joystickKeyCodeStart[id]);
        tags.Add(GamePadInput.DPAD_R, this.dpad_R + IC.inst.joystickKeyCodeStart[id]);
        tags.Add(GamePadInput.DPAD_U, this.dpad_U + IC.inst.joystickKeyCodeStart[id]);
        tags.Add(GamePadInput.DPAD_D, this.dpad_D + IC.inst.joystickKeyCodeStart[id]);
        tags.Add(GamePadInput.LEFTSTICK, this.stick_L + IC.inst.joystickKeyCodeStart[id]);
        tags.Add(GamePadInput.RIGHTSTICK, this.stick_R + IC.inst.joystickKeyCodeStart[id]);
    }

    //load all the images in for rendering when requested
    public void LoadImages()
    {
        //clear all images associated with this profile
        sprites = new Dictionary<GamePadInput, string>();
        spritesAspect = new Dictionary<GamePadInput, float>();

        //load brand specific sprites and aspects
        if (brand == (int)ControllerBrand.PS4)
        {
            //load ps4 SPRITES
            sprites.Add(GamePadInput.A, "ds4_facebutton_a");
            sprites.Add(GamePadInput.B, "ds4_facebutton_b");
            sprites.Add(GamePadInput.X, "ds4_facebutton_x");
            sprites.Add(GamePadInput.Y, "ds4_facebutton_y");
            sprites.Add(GamePadInput.START, "ds4_start");
            sprites.Add(GamePadInput.LEFTSTICK, "ds4_left_thumbstick");
            sprites.Add(GamePadInput.RIGHTSTICK, "ds4_right_thumbstick");
            sprites.Add(GamePadInput.LB, "ds4_left_bumper");
            sprites.Add(GamePadInput.RB, "ds4_right_bumper");
            sprites.Add(GamePadInput.BACK, "ds4_back");
            sprites.Add(GamePadInput.LT, "ds4_left_trigger");
            sprites.Add(GamePadInput.RT, "ds4_right_trigger");
            sprites.Add(GamePadInput.DPAD, "ds4_d-pad");
            sprites.Add(GamePadInput.DPAD_LR, "ds4_d-pad_LR");
            sprites.Add(GamePadInput.DPAD_UD, "ds4_d-pad_UD");
            sprites.Add(GamePadInput.BUMPERS, "ds4_bumpers");
            sprites.Add(GamePadInput.TRIGGERS, "ds4_triggers");

            //load ps4 ASPECTS
            spritesAspect.Add(GamePadInput.A, 0.0f);
            spritesAspect.Add(GamePadInput.B, 0.0f);
            spritesAspect.Add(GamePadInput.X, 0.0f);
            spritesAspect.Add(GamePadInput.Y, 0.0f);
            spritesAspect.Add(GamePadInput.START, 0.0f);
            spritesAspect.Add(GamePadInput.LEFTSTICK, 0.0f);
            spritesAspect.Add(GamePadInput.RIGHTSTICK, 0.0f);
            spritesAspect.Add(GamePadInput.LB, 1.14f);
            spritesAspect.Add(GamePadInput.RB, 1.14f);
            spritesAspect.Add(GamePadInput.BACK, 0.0f);
            spritesAspect.Add(GamePadInput.LT, 1.38f);
            spritesAspect.Add(GamePadInput.RT, 1.38f);
            spritesAspect.Add(GamePadInput.DPAD, 0.0f);
            spritesAspect.Add(GamePadInput.DPAD_LR, 0.0f);
            // BUMPERS and TRIGGERS get a picture but no aspect entry in any branch, so looking up
            // their aspect in spritesAspect throws.
            spritesAspect.Add(GamePadInput.DPAD_UD, 0.0f);
        }
        else if (brand == (int)ControllerBrand.PS3)
        {
            //load ps3 SPRITES
            sprites.Add(GamePadInput.A, "ds4_facebutton_a");
            sprites.Add(GamePadInput.B, "ds4_facebutton_b");
            sprites.Add(GamePadInput.X, "ds4_facebutton_x");
            sprites.Add(GamePadInput.Y, "ds4_facebutton_y");
            sprites.Add(GamePadInput.START, "ds3_start");
            sprites.Add(GamePadInput.LEFTSTICK, "ds4_left_thumbstick");
            sprites.Add(GamePadInput.RIGHTSTICK, "ds4_right_thumbstick");
            sprites.Add(GamePadInput.LB, "ds4_left_bumper");
            sprites.Add(GamePadInput.RB, "ds4_right_bumper");
            sprites.Add(GamePadInput.BACK, "ds3_back");
            sprites.Add(GamePadInput.LT, "ds4_left_trigger");
            sprites.Add(GamePadInput.RT, "ds4_right_trigger");
            sprites.Add(GamePadInput.DPAD, "ds4_d-pad");
            sprites.Add(GamePadInput.DPAD_LR, "ds4_d-pad_LR");
            sprites.Add(GamePadInput.DPAD_UD, "ds4_d-pad_UD");
            sprites.Add(GamePadInput.BUMPERS, "ds4_bumpers");
            sprites.Add(GamePadInput.TRIGGERS, "ds4_triggers");

            //load ps3 ASPECTS
            spritesAspect.Add(GamePadInput.A, 0.0f);
            spritesAspect.Add(GamePadInput.B, 0.0f);
            spritesAspect.Add(GamePadInput.X, 0.0f);
            spritesAspect.Add(GamePadInput.Y, 0.0f);
            spritesAspect.Add(GamePadInput.START, 0.0f);
            spritesAspect.Add(GamePadInput.LEFTSTICK, 0.0f);
            spritesAspect.Add(GamePadInput.RIGHTSTICK, 0.0f);
            spritesAspect.Add(GamePadInput.LB, 1.14f);
            spritesAspect.Add(GamePadInput.RB, 1.14f);
            spritesAspect.Add(GamePadInput.BACK, 0.0f);
            spritesAspect.Add(GamePadInput.LT, 1.38f);
            spritesAspect.Add(GamePadInput.RT, 1.38f);
            spritesAspect.Add(GamePadInput.DPAD, 0.0f);
            spritesAspect.Add(GamePadInput.DPAD_LR, 0.0f);
            spritesAspect.Add(GamePadInput.DPAD_UD, 0.0f);
        }
        else
        {
            //all other controllers map to xbox
            //load xbox SPRITES
            sprites.Add(GamePadInput.A, "xb_facebutton_a");
            sprites.Add(GamePadInput.B, "xb_facebutton_b");
            sprites.Add(GamePadInput.X, "xb_facebutton_x");
            sprites.Add(GamePadInput.Y, "xb_facebutton_y");
            sprites.Add(GamePadInput.START, "xb_start");
            sprites.Add(GamePadInput.LEFTSTICK, "xb_left_thumbstick");
            sprites.Add(GamePadInput.RIGHTSTICK, "xb_right_thumbstick");
            sprites.Add(GamePadInput.LB, "xb_left_bumper");
            sprites.Add(GamePadInput.RB, "xb_right_bumper");
            sprites.Add(GamePadInput.BACK, "xb_back");
            sprites.Add(GamePadInput.LT, "xb_left_trigger");
            sprites.Add(GamePadInput.RT, "xb_right_trigger");
            sprites.Add(GamePadInput.DPAD, "xb_d-pad");
            sprites.Add(GamePadInput.DPAD_LR, "xb_d-pad_LR");
            sprites.Add(GamePadInput.DPAD_UD, "xb_d-pad_UD");
            sprites.Add(GamePadInput.BUMPERS, "xb_bumpers");
            sprites.Add(GamePadInput.TRIGGERS, "xb_triggers");

            //load xbox ASPECTS
            spritesAspect.Add(GamePadInput.A, 0.0f);
            spritesAspect.Add(GamePadInput.B, 0.0f);
            spritesAspect.Add(GamePadInput.X, 0.0f);
            spritesAspect.Add(GamePadInput.Y, 0.0f);
            spritesAspect.Add(GamePadInput.START, 0.0f);
            spritesAspect.Add(GamePadInput.LEFTSTICK, 0.0f);
            spritesAspect.Add(GamePadInput.RIGHTSTICK, 0.0f);
            spritesAspect.Add(GamePadInput.LB, 0.0f);
            spritesAspect.Add(GamePadInput.RB, 0.0f);
            spritesAspect.Add(GamePadInput.BACK, 0.0f);
            spritesAspect.Add(GamePadInput.LT, 0.0f);
            spritesAspect.Add(GamePadInput.RT, 0.0f);
            spritesAspect.Add(GamePadInput.DPAD, 0.0f);
            spritesAspect.Add(GamePadInput.DPAD_LR, 0.0f);
            spritesAspect.Add(GamePadInput.DPAD_UD, 0.0f);
        }
    }
}
