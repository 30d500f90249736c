using UnityEngine;

/// <summary>
/// Applies the smoke bomb effect to units hit by its particles.
/// </summary>
public class RogueSmokeBombEventReceiver : MonoBehaviour
{
    public CharController owner;
    public ParticleSystem particles;
    public Transform _transform;

    void OnParticleCollision(GameObject other)
    {
        // Enemies get the smoke effect from the owning character, while dragon hits go to the
        // single dragon instance instead.
        if (other.CompareTag("Enemy"))
        {
            EnemyController ec = other.GetComponent<EnemyController>();
            if (ec != null)
            {
                owner.ApplySmokeGrenadeEffect(ec);
            }
        }
        else if (other.CompareTag("Dragon"))
        {
            DragonController.inst.OnParticleCollision(owner.gameObject);
        }
    }
}
