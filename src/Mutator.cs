/*
 * Base for enemy modifiers. Setup binds the modifier to an enemy and swaps in an outline-glow
 * material. CanApplyTo filters candidate enemies by stacking rules and by per-enemy key lists.
 * Subclasses override OnUpdate for their behaviour and use IsInCombatState to act only while the
 * owner attacks or moves in combat. They send actions to other clients through SendNetworkMessage,
 * which passes the owner this mutator's position in its mutators list.
 */
using UnityEngine;
using System.Collections.Generic;

public class Mutator : MonoBehaviour
{
    public EnemyController owner;
    public MutatorType type;
    public Color outlineColor = Color.white;
    public List<EnemyAnalyticsKey> whiteList;
    public List<EnemyAnalyticsKey> blackList;
    public List<MutatorType> noStackList = new List<MutatorType> ();
    public string displayString = string.Empty;
    public float deployChance = 50;
    public float bonusXpMultiplier = 0.25f;
    protected Transform _transform;

    [InspectorNoteAttribute ("Display", "")]
    public bool notedisplay;
    [InspectorNoteAttribute ("Deploy conditions", "")]
    public bool notedeploy;
    [InspectorNoteAttribute ("Custom Variables", "")]
    public bool notecustom;

    /// <summary>
    /// Cached position in owner.mutators. The value -1 means it has not been found yet.
    /// </summary>
    int aInd = -1;
    public int arrayIndex
    {
        get
        {
            // The position is looked up lazily and cached. While it is not found (no owner, or not
            // in the list) the property reports 0 and retries on the next read. Once cached, it is
            // not refreshed if the list later changes.
            if (aInd == -1 && owner != null)
            {
                aInd = owner.mutators.IndexOf ( this );
            }

            if (aInd == -1)
            {
                return 0;
            }
            return aInd;
        }
    }

    /// <summary>
    /// assigns mutator to owner, initialises any glows etc
    /// </summary>
    /// <param name="by">Owner enemy.</param>
    public virtual void Setup ( EnemyController by )
    {
        // Caches the transform for subclasses that read _transform.
        _transform = transform;
        owner = by;
		
		// Skin-coloured enemies get the skin glow material. mat keeps the previous shared material
		// so its main texture and alpha mask can be copied onto the new instance, along with the
		// enemy's skin colour.
		if ( by.setSkinColour )
		{
			Material mat = by.skinRenderer.sharedMaterial;
			by.skinRenderer.material = EnemyManager.inst.mutatorGlowMaterialSkin;
			by.skinRenderer.material.SetColor ( "_OutlineColor", outlineColor );
			by.skinRenderer.material.mainTexture = mat.mainTexture;
			by.skinRenderer.material.SetColor ( "_SkinColor", by.skinColour );
			by.skinRenderer.material.SetTexture ( "_AlphaMask", mat.GetTexture ( "_AlphaMask" ) );
		}
		else if ( by._renderers.Length > 0 && by._renderers[0] != null && EnemyManager.inst.mutatorGlowMaterial != null )
        {
            // Otherwise the first renderer gets the plain glow material, with the outline colour
            // and the original main texture copied over.
            Material mat = by._renderers[0].sharedMaterial;
            by._renderers[0].material = EnemyManager.inst.mutatorGlowMaterial;
            by._renderers[0].material.SetColor ( "_OutlineColor", outlineColor );
            by._renderers[0].material.mainTexture = mat.mainTexture;
        }
        else
        {
            // Reached when there are no renderers, the first renderer is null, or no glow material
            // is set. The owner is still assigned.
            Debug.LogError ( "Unable to give enemy mutator glow!" );
        }
    }

    /// <summary>
    /// Checkes if can apply mutator to pass pawn
    /// </summary>
    public virtual bool CanApplyTo ( EnemyController target )
    {
        // Any mutator type already on the target that appears in noStackList rejects it outright.
        for (int i = 0; i < target.mutatorType.Count; i++)
        {
            if (noStackList.Contains ( target.mutatorType[i] ))
            {
                return false;
            }
        }

        // A non-empty white list decides on its own, and the black list is then ignored. For
        // example, a white list holding only key A rejects a target with key B. If both lists are
        // empty, every target that passes the stack check is accepted.
        if (whiteList.Count > 0)
        {
            return whiteList.Contains ( target.analyticKey );
        }
        else if (blackList.Count > 0)
        {
            return !blackList.Contains ( target.analyticKey );
        }
        else
        {
            return true;
        }
    }

    public virtual void OnUpdate ()
    {

    }

    protected bool IsInCombatState
    {
        get
        {
            // Only Attacking, CombatPathfinding and CombatSteering count as combat.
            return ( owner.CurrentAIState == EnemyStates.Attacking || owner.CurrentAIState == EnemyStates.CombatPathfinding || owner.CurrentAIState == EnemyStates.CombatSteering );
        }
    }

    public void SendNetworkMessage(string message)
    {
        owner.SendMutatorMessage(message, arrayIndex);
    }

    /// <summary>
    /// The overloads differ only in the extra int or string argument handed to the owner with the
    /// message and index.
    /// </summary>
    public void SendNetworkMessage (string message, int intParam)
    {
        owner.SendMutatorMessage (message, arrayIndex, intParam);
    }

    public void SendNetworkMessage (string message, string stringParam)
    {
        owner.SendMutatorMessage (message, arrayIndex, stringParam);
    }
}
