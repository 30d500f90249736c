/*
 * A dropped item in the world. Each instance adds itself to a static list on Start and plays a
 * drop sound on its first collision. On pickup it leaves the list, turns off the interactive
 * object's collider and gravity, and tweens to a target position over 0.1 seconds before
 * destroying itself. RemoveAllItemPickups destroys every listed pickup and resets the list.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider))]
public class ItemPickup : MonoBehaviour {
    public string uID = string.Empty;
    public Item heldItem;
    private CharController collidedCharController;
    public InteractiveObject interactiveObject;
    public PhotonPlayer playerOwner;
    public bool IsNetworkedItem {
        get {
            return playerOwner != null;
        }
    }
    private List<CharController> collidedControllers = new List<CharController>();
    public Rigidbody _rigidbody;
    public Collider _collider;
    private bool hitGound = false;

    public static List<ItemPickup> spawnedPickups = new List<ItemPickup>();

    void Start() {
        spawnedPickups.Add(this);
    }

    public void OnPickup(Vector3 targetPos) {
        // Leaving the list first means RemoveAllItemPickups will not destroy this object while it
        // is still tweening.
        if (spawnedPickups != null && spawnedPickups.Contains(this))
            spawnedPickups.Remove(this);

        interactiveObject.GetComponent<Collider>().enabled = false;
        interactiveObject._rigidbody.useGravity = false;
        interactiveObject._rigidbody.isKinematic = true;

		SoundManager.inst.PlaySFXat( SFX.Loot_Pickup, transform.position, 1f );
        Go.to(transform, .1f, new GoTweenConfig().position(targetPos, false).onComplete(OnFinishedTween));
    }

    void OnFinishedTween(AbstractGoTween goTween) {
        Destroy(gameObject);
    }

    public static void RemoveAllItemPickups() {
        for( int i=0; i<spawnedPickups.Count; i++ ) {
            // Unity's overloaded == treats a destroyed component as null, so entries already
            // destroyed elsewhere are skipped.
            if( spawnedPickups[ i ] != null )
                Destroy( spawnedPickups[ i ].gameObject );
        }

        spawnedPickups = new List<ItemPickup>();
    }

    private void OnCollisionEnter( Collision col ) {
        // Makes the drop sound play once, on the first collision only.
        if( hitGound ) return;

        hitGound = true;
		SoundManager.inst.PlaySFXat( SFX.Loot_Drop, transform.position, 1f );
    }
}
