/*
 * Dart trap: when sprung and CanDamage allows it, fires numDarts copies of the darts prefab from
 * shootfrom, 0.2 s apart. Each dart gets a random offset and a slightly random forward push, and
 * ignores collisions with its own tile.
 */
using UnityEngine;
using System.Collections;

public class TrapDarts : TrapBase {
    public Transform _transform;
    public Transform shootfrom;
    public Rigidbody darts;
    public Prop _prop;
    public float force = 2f;
    public int numDarts = 5;

    public void OnEnterCraft() {
    }

    public void OnEnterGameplay() {
    }

    public override void SpringTrap() {
        if (CanDamage() && _prop!=null) {
            StartCoroutine(SpringTrapNow());
        }
    }

    IEnumerator SpringTrapNow() {
        Rigidbody dart = null;
        Collider collider = null;
        Vector3 pos = shootfrom.position;
        for (int i=0;i<numDarts;i++) {
            pos = shootfrom.position;
            // Offsets each dart by up to 0.3 vertically and 0.5 sideways.
            pos.y += Random.Range(-0.3f,0.3f);
            pos.x += Random.Range(-0.5f,0.5f);
            dart = Instantiate(darts, pos, shootfrom.rotation) as Rigidbody;
            if (dart!=null) {
                // Force varies by ±10%, e.g. 1.8 to 2.2 for force 2.
                dart.AddForce(dart.transform.forward * (force*Random.Range(0.9f,1.1f)));
                collider = dart.GetComponent<Collider>();
                if (collider!=null) {
                    collider.enabled = true;
                    // Keeps darts from hitting the trap's own tile collider.
                    Physics.IgnoreCollision(collider, _prop.tile._collider);
                }
            }
            // Five darts take about 1 s to fire.
            yield return new WaitForSeconds(0.2f);
        }
    }
}
