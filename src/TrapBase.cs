/*
 * Base for traps that react to tagged colliders. damageType selects which tags count. Entering
 * targets get an AddTrap message and leaving targets get RemoveTrap. Entry springs the trap unless
 * it is event-driven and plays its sound. Subclasses override springing, closing, toggling and the
 * optional effect, and CanDamage limits how often damage is dealt.
 */
using UnityEngine;

public abstract class TrapBase : MonoBehaviour {
    public enum DamageType { PlayerOnly, EnemyOnly, Both }
    public DamageType damageType = DamageType.Both;

    public TrapType trapType;
    public AudioSource trapAudio;
    [InspectorNote("Trap Damage", "")]
    public bool noteDamage;
    public bool doesDamage=true;
    public bool continuous = false;
    public float damageAmount=5f;
    public float damageFrequency=1f;
    /// <summary>
    /// Time of the next allowed hit; zero at start, so the first check passes.
    /// </summary>
    private float nextDamage;
    public Collider distanceCollider;
    public bool distanceCheck=true;
    public float distanceToCheck=1f;
    public bool isActive;
    [InspectorNote("Trap Addons", "")]
    public bool noteBasics;
    public bool eventDriven;

    public virtual void SpringTrap() { }
    public virtual void CloseTrap() { }
    public virtual void ToggleTrap(bool state) { isActive=state; }

    /// <summary>
    /// Example: EnemyOnly accepts only "Enemy" tags, and Both accepts "Player" or "Enemy"; untagged
    /// colliders never count.
    /// </summary>
    bool CanAffect(Collider target) {
        bool result = false;
        switch (damageType) {
            case DamageType.Both:
                if (target.CompareTag("Player") || target.CompareTag("Enemy")) {
                    result = true;
                }
                break;
            case DamageType.EnemyOnly:
                if (target.CompareTag("Enemy")) {
                    result = true;
                }
                break;
            case DamageType.PlayerOnly:
                if (target.CompareTag("Player")) {
                    result = true;
                }
                break;
            default: break;
        }
        return result;
    }

    public virtual bool AppliesEffect() {
        return false;
    }

	public virtual Effect GetEffect(CharController controller) {
		return null;
	}

    protected virtual void OnTriggerEnter(Collider trigger) {
        // An inactive event-driven trap ignores entries completely, while exits are still
        // reported.
        if (eventDriven && !isActive)
            return;

        if (CanAffect(trigger)) {
            trigger.gameObject.SendMessage("AddTrap", this, SendMessageOptions.DontRequireReceiver);
            if (!eventDriven)
                SpringTrap();
            if (GM.CanSFX() && trapAudio != null && trapAudio.clip != null) {
                // Volume comes from the user's sound setting each time the trap plays.
                trapAudio.volume = UserManager.master.s.volumeSound;
                trapAudio.Play();
            }
        }
    }

    protected virtual void OnTriggerExit(Collider trigger) {
        if (CanAffect(trigger)) {
            trigger.gameObject.SendMessage("RemoveTrap", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// One timer is shared by all targets. Example: with damageFrequency 1, a call at 5.2 s returns
    /// true and every call before 6.2 s returns false.
    /// </summary>
    public bool CanDamage() {
        if (doesDamage && nextDamage < Time.time) {
            nextDamage = Time.time + damageFrequency;
            return true;
        }
        return false;
    }
}
