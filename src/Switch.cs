/*
 * A switch that drives linked targets. In Proximity mode its state is on while any Player- or
 * Moveable-tagged collider is inside the trigger; in Interact mode Toggle or SetState sets it.
 * CheckSwitch tweens the visual's position or rotation to on or off and sends Pulse to each
 * target. It also plays the clip on a change and updates the light, the material and the effect
 * object. A static map from tile ID to switch is filled on entering gameplay, cleared when a
 * non-preview switch enters craft, and loses its entry when the switch is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Switch : MonoBehaviour
{
    public enum SwitchType
    {
        Move,
        Rotate
    };

    public enum SwitchActivation
    {
        Proximity,
        Interact
    };

    public static Switch selectedSwitch = null;

    /// <summary>
    /// Keyed by the linked prop's tile _ID; a later switch with the same ID replaces the earlier
    /// one.
    /// </summary>
    public static Dictionary<int, Switch> staticList = new Dictionary<int, Switch>();

    public int runtimeID = -1;
    /// <summary>
    /// Keeps each collider counted once even if enter fires twice for it.
    /// </summary>
    private List<Collider> colliders = new List<Collider>();
    public SwitchType type = SwitchType.Move;
    public SwitchActivation activate = SwitchActivation.Proximity;
    public bool state = false;
    /// <summary>
    /// The state at which the clip last played; the clip plays only when state differs from it.
    /// </summary>
    private bool lastState = false;
    public int counter = 0;
    public Transform visual;
    public Vector3 on = Vector3.zero;
    public Vector3 off = Vector3.zero;
    public List<GameObject> targets = new List<GameObject>();
    public Light light;
    public GameObject effectRecieved;
    public Material[] stateMaterials;
    public Renderer stateRenderer;
    public Prop linkedProp;
    public AudioClip switchClip;

    void Awake()
    {
        linkedProp = GetComponent<Prop>();
        if (light != null)
        {
            light.enabled = false;
        }
        if (effectRecieved != null)
        {
            effectRecieved.SendMessage("Switch", state);
        }
        // For both switch types Awake sets rotation, not position: 90 degrees about X when on.
        visual.localEulerAngles = state ? new Vector3(90.0f, 0.0f, 0.0f) : Vector3.zero;
        if (stateRenderer != null)
        {
            // Index 0 is the off material and index 1 the on material.
            stateRenderer.material = stateMaterials[state ? 1 : 0];
        }
    }

    void Start()
    {
        OnEnterCraft();
    }

    public void CheckSwitch()
    {
        if (type == SwitchType.Move)
        {
            Go.to(visual, 0.2f, new GoTweenConfig().localPosition(state ? on : off, false));            
        }
        else
        {
            Go.to(visual, 0.2f, new GoTweenConfig().localRotation(state ? on : off, false));
        }

        foreach (GameObject go in targets)
        {
            // Pulse goes to every target on each check, even when the state is unchanged.
            go.SendMessage("Pulse");
        }

        if (state != lastState)
        {
            lastState = state;

            if (switchClip != null)
            {
                SoundManager.inst.PlayProximityClipAtPos(switchClip
                    , transform.position, 1f, 1);
            }
        }

        if (light != null)
        {
            light.enabled = state;
        }
        if (stateRenderer != null)
        {
            stateRenderer.material = stateMaterials[state ? 1 : 0];
        }
        if(effectRecieved != null)
        {
            effectRecieved.SendMessage("Switch", state);
        }
    }

    void CheckProximity()
    {
        // Example: a player and a crate inside give counter 2 and on; one leaves, 1, still on;
        // both leave, 0, off.
        state = counter > 0;
        CheckSwitch();
    }

    public void Toggle()
    {
        state = !state;
        CheckSwitch();
    }

    public void SetState(bool newState)
    {
        state = newState;
        CheckSwitch();
    }

    void OnTriggerEnter(Collider trigger)
    {
        if (trigger.CompareTag("Player") || trigger.CompareTag("Moveable"))
        {
            if (!colliders.Contains(trigger))
            {
                counter++;
                colliders.Add(trigger);
            }

            // DESIGNER SAYS CLOSE HINT AT the moment of spotting the switch. GDD_-_Part_4_REVISED_v2.4.pdf
            if (LevelManager.inst.tutorialStage2 && trigger.CompareTag("Moveable"))
            {
                UIHintManager.inst.CloseHint();
            }

            if(activate == SwitchActivation.Proximity)
                CheckProximity();
        }
    }

    void OnTriggerExit(Collider trigger)
    {
        if (trigger.CompareTag("Player") || trigger.CompareTag("Moveable"))
        {
            if (colliders.Contains(trigger))
            {
                counter--;
                colliders.Remove(trigger);
            }

            if (activate == SwitchActivation.Proximity)
                CheckProximity();
        }
    }

    void OnEnterCraft()
    {
        // Preview props skip the whole reset.
        if (!linkedProp.isPreview)
        {
            counter = 0;
            // Only a defaultSwitchState of 1 starts the switch on.
            state = linkedProp.defaultSwitchState == 1;
            colliders = new List<Collider>();
            if (type == SwitchType.Move)
            {
                Go.to(visual, 0.2f, new GoTweenConfig().localPosition(state ? on : off, false));
            }
            else
            {
                Go.to(visual, 0.2f, new GoTweenConfig().localRotation(state ? on : off, false));
            }
            if (light != null)
            {
                light.enabled = false;
            }
            if (stateRenderer != null)
            {
                // Craft mode always shows the off material and effect, even when the default state
                // is on.
                stateRenderer.material = stateMaterials[0];
            }
            if (effectRecieved != null)
            {
                effectRecieved.SendMessage("Switch", false);
            }
            // Any non-preview switch entering craft empties the whole shared map.
            if (staticList.Count > 0)
            {
                staticList.Clear();
            }
            runtimeID = linkedProp.tile._ID;
        }
    }

    void OnEnterGameplay()
    {
        runtimeID = linkedProp.tile._ID;

        if (!staticList.ContainsKey(runtimeID))
        {
            staticList.Add(runtimeID, this);
        }
        else
        {
            staticList[runtimeID] = this;
        }

        counter = 0; 
        state = linkedProp.defaultSwitchState == 1;
        colliders = new List<Collider>();
        if (type == SwitchType.Move)
        {
            // Gameplay snaps the visual directly rather than tweening it.
            visual.localPosition = state ? on : off;
        }
        else
        {
            // Rotate switches use a fixed 90-degree X rotation here, not the on and off vectors.
            visual.localEulerAngles = state ? new Vector3(90.0f, 0.0f, 0.0f) : Vector3.zero;
        }
        if (light != null)
        {
            light.enabled = false;
        }
    }

    void OnRemoveProp()
    {
        for (int i = 0; i < targets.Count; i++)
        {
            if (targets[i] != null)
            {
                LogicGate logic = targets[i].GetComponent<LogicGate>();
                if (logic != null)
                {
                    // Only gates that list this switch as an input are rebuilt.
                    if (logic.inputs.Contains(this))
                    {
                        logic.inputs.Remove(this);
                        logic.RebuildConnections();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Empties the shared map, or creates it again if it is null.
    /// </summary>
    public static void ClearStatics()
    {
        if(staticList != null)
        {
            staticList.Clear();
        }
        else
        {
            staticList = new Dictionary<int, Switch>();
        }
    }

    /// <summary>
    /// Cleanup where needed
    /// </summary>
    void OnDestroy()
    {
        if (staticList.ContainsKey(runtimeID))
        {
            staticList.Remove(runtimeID);
        }
    }
}
