/*
 * A physics body that mirrors a character or enemy, copying its look and pose and then handing the
 * body over to physics. MirrorCharacter and MirrorEnemy copy appearance, then call one of the
 * MirrorAnimator overloads to copy bone transforms and launch the bone rigidbodies. They then
 * destroy the Animator so it stops driving the bones. Every ragdoll joins a static queue on Start.
 * When the queue exceeds a limit set by quality, the oldest ragdoll is sunk and destroyed three
 * seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// A mirror for one or more enemy units or characters. 
/// </summary>
public class Ragdoll : MonoBehaviour
{
    // for limiting ragdoll counts for renderer batch support:
    private const int RAGDOLLCOUNT_LOW = 10;
    private const int RAGDOLLCOUNT_MED = 20;
    private const int RAGDOLLCOUNT_HIGH = 30;
    public Animator _animator;
    public Transform rightWeaponRoot;
    public Transform leftWeaponRoot;
    public Transform leftShoulderRoot;
    public Transform rightShoulderRoot;
    public Transform chestRoot;
    public Transform midRoot;
    public Transform hipsRoot;
    public Transform headBone;


    public Rigidbody _rigidbody;
    /// <summary>
    /// SinkAndDestroy and ApplyForceToRigidbodies iterate these bone rigidbodies, and
    /// SinkAndDestroy also iterates the colliders below.
    /// </summary>
    public Rigidbody[] objectRigidbodies;
    public Collider[] objectColliders;
    public bool breakAll;
    public CharacterJoint[] breakableJoints;
    public Renderer[] skinRenderers;
    public EnemyRandomSwitcher[] switchers;
    /// <summary>
    /// When set, MirrorEnemy skips posing and only pushes the rigidbodies with the enemy's last
    /// force.
    /// </summary>
    public bool gibRagdoll;
    /// <summary>
    /// Guards SinkAndDestroy so a ragdoll is only sunk once, even if it is trimmed and sunk by
    /// another call.
    /// </summary>
    private bool sinking;
    /// <summary>
    /// Scales the mirrored velocity of each bone in the two-argument MirrorAnimator.
    /// </summary>
    public float velocityMagnifier = 80f;

    //for efficiency:
    public static Queue<Ragdoll> activeRagdolls = new Queue<Ragdoll>();

    public static void AddLevelRagdoll(Ragdoll r)
    {
        // A ragdoll that is already queued is not added twice, but trimming still runs.
        if (activeRagdolls != null && !activeRagdolls.Contains(r))
        {
            activeRagdolls.Enqueue(r);
        }
        TrimRagdolls();
    }

    public static void TrimRagdolls()
    {
        // The limit of 50 applies to any quality value other than the three checked.
        int maxRagdoll = 50;
        if (UserManager.master.s.quality == 0) maxRagdoll = RAGDOLLCOUNT_LOW;
        else if (UserManager.master.s.quality == GameQuality.Medium) maxRagdoll = RAGDOLLCOUNT_MED;
        else if (UserManager.master.s.quality == GameQuality.High) maxRagdoll = RAGDOLLCOUNT_HIGH;
        Ragdoll r = null;
        // Only one ragdoll is removed per call, so after quality is lowered the queue shrinks by
        // at most one per new ragdoll. Destroyed entries compare equal to null through Unity's
        // overloaded operator, so they are dequeued without sinking.
        if (activeRagdolls.Count > maxRagdoll)
        {
            r = activeRagdolls.Dequeue();
            if (r != null) r.SinkAndDestroy();
        }
    }
    
    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset, which fills in the
    /// Animator from the same object.
    /// </summary>
    private void Reset()
    {
        if (_animator == null)
        {
            _animator = GetComponent<Animator>();
        }
    }

    public void MirrorCharacter(CharController character)
    {
        // Head and hair are cloned onto headBone with unit scale and zeroed local position and
        // rotation, so they sit on the bone.
        GameObject bodyPart = Instantiate(character.currentHeadR.gameObject, headBone.position, headBone.rotation) as GameObject;
		bodyPart.transform.localScale = Vector3.one; 
        bodyPart.transform.parent = headBone;
        bodyPart.transform.localPosition = Vector3.zero;
        bodyPart.transform.localEulerAngles = Vector3.zero;
        bodyPart = Instantiate(character.currentHairR.gameObject, headBone.position, headBone.rotation) as GameObject;
		bodyPart.transform.localScale = Vector3.one; 
        bodyPart.transform.parent = headBone;
        bodyPart.transform.localPosition = Vector3.zero;
        bodyPart.transform.localEulerAngles = Vector3.zero;
        bodyPart.SetActive(true);
        //our own material hack - can't have this on the original player obviously
        Renderer[] renderers = headBone.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            // Each renderer under the head bone gets its own material copy, so later changes to it
            // do not reach the shared material.
            renderers[i].material = new Material(renderers[i].sharedMaterial);
        }

        Animator animator = character._animator;
        Rigidbody rb = character._rigidbody;
        // Each bone gets moveDelta times velocityMagnifier, 80 by default, while the root
        // rigidbody gets moveDelta times 10.
        MirrorAnimator(animator, character.moveDelta);
        _rigidbody = GetComponent<Rigidbody>();
        _rigidbody.velocity = character.moveDelta * 10;
        // Destroying the Animator leaves the copied pose to physics.
        Destroy(_animator);
    }

    public void MirrorEnemy(EnemyController enemy, bool setSkinColour, Color mirrorColor)
    {
        if (gibRagdoll)
        {
            ApplyForceToRigidbodies(enemy.lastForce);
        }
        else
        {
            if (enemy != null)
            {
                transform.localScale = Vector3.one*enemy.customScale;
            }

            // Tinting needs at least one skin renderer, a colour other than black and the flag;
            // renderers whose material lacks _SkinColor are skipped. Reading .material gives each
            // renderer its own material instance.
            if (skinRenderers.Length > 0 && mirrorColor != Color.black && setSkinColour)
            {
                for (int i = 0; i < skinRenderers.Length; i++)
                {
                    if (skinRenderers[i] != null && skinRenderers[i].material.HasProperty("_SkinColor"))
                    {
                        skinRenderers[i].material.SetColor("_SkinColor", mirrorColor);
                    }
                }
            }

            if (_animator != null)
            {
                //match textures to enemy
                for (int i = 0; i < switchers.Length; i++)
                {
                    // Switchers are paired by index, and extra ragdoll switchers keep their own
                    // state.
                    if (i < enemy.switchers.Length)
                    {
                        switchers[i].AssignRandomResult(enemy.switchers[i].RandomResult);
                    }
                }
                // GetBoneTransform only works on humanoid rigs, so for other enemies the animator
                // is removed and no force is applied.
                if (enemy._animator.isHuman == false)
                {
                    Debug.LogWarning("Can't mirror non humanoids");
                    Destroy(_animator);
                    return;
                }
                if (breakableJoints.Length > 0)
                {
                    for (int i = 0; i < breakableJoints.Length; i++)
                    {
                        // Integer Random.Range(0, 10) returns 0 to 9, so results 6 to 9 break each
                        // joint about 40% of the time unless breakAll is set.
                        if (UnityEngine.Random.Range(0, RAGDOLLCOUNT_LOW) > 5 || breakAll) Destroy(breakableJoints[i]);
                    }
                }

                // With a target, the bones are blown away from the target's position with force 5;
                // otherwise they take the enemy's velocity.
                if (enemy.targetController != null)
                {
                    MirrorAnimator(enemy._animator, enemy.targetController._transform.position, 5);
                }
                else
                {
                    MirrorAnimator(enemy._animator, enemy._rigidbody.velocity);
                }
                Destroy(_animator);
            }
            else
            {
                ApplyForceToRigidbodies(enemy.lastForce);
            }
        }
    }

    private void MirrorAnimator(Animator target, Vector3 pos, float explosionForce)
    {
        Transform myTransform = null;
        Transform targetTransform = null;
        // Walks the first 25 HumanBodyBones values and skips any bone that is missing on either
        // rig.
        for (int i = 0; i < 25; i++)
        {
            myTransform = _animator.GetBoneTransform((HumanBodyBones)i);
            targetTransform = target.GetBoneTransform((HumanBodyBones)i);
            if (myTransform != null && targetTransform != null)
            {
                myTransform.localPosition = targetTransform.localPosition;
                myTransform.localRotation = targetTransform.localRotation;

                Rigidbody r = myTransform.GetComponent<Rigidbody>();
                if (r != null)
                {
                    // Applies an impulse within radius 2 of pos with no upward modifier; bones
                    // more than 2 units from pos get no push.
                    r.AddExplosionForce(explosionForce, pos, 2, 0, ForceMode.Impulse);
                }
            }
        }
    }

    private void MirrorAnimator(Animator target, Vector3 force)
    {
        Transform myTransform = null;
        Transform targetTransform = null;
        for (int i = 0; i < 25; i++)
        {
            myTransform = _animator.GetBoneTransform((HumanBodyBones)i);
            targetTransform = target.GetBoneTransform((HumanBodyBones)i);
            if (myTransform != null && targetTransform != null)
            {
                myTransform.localPosition = targetTransform.localPosition;
                myTransform.localRotation = targetTransform.localRotation;
                Rigidbody r = myTransform.GetComponent<Rigidbody>();
                if (r != null)
                {
                    r.velocity = force * velocityMagnifier;
                }
            }
        }
    }

    void Start()
    {
        // Registering on Start queues every spawned ragdoll, which may at once trim an older one.
        AddLevelRagdoll(this);
    }

    public void ApplyForceToRigidbodies(Vector3 force)
    {
        for (int i = 0; i < objectRigidbodies.Length; i++)
        {
            objectRigidbodies[i].AddForce(force, ForceMode.Impulse);
        }
    }

    public void SinkAndDestroy()
    {
        if (sinking)
        {
            return;
        }
        sinking = true;
        for (int i = 0; i < objectRigidbodies.Length; i++)
        {
            if (objectRigidbodies[i] != null)
            {
                // High drag and gravity with collisions off make the body sink slowly through the
                // ground before Destroy removes it three seconds later.
                objectRigidbodies[i].drag = 25;
                objectRigidbodies[i].useGravity = true;
                objectRigidbodies[i].isKinematic = false;
            }
        }
        for (int i = 0; i < objectColliders.Length; i++)
        {
            if (objectColliders[i] != null)
            {
                objectColliders[i].enabled = false;
            }
        }
        Destroy(gameObject, 3);
    }

    /// <summary>
    /// Removes the ragdoll at once, without sinking; it stays in the queue until trimming dequeues
    /// it as null.
    /// </summary>
    public void KillBox()
    {
        Destroy(gameObject);
    }
}
