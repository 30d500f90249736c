/*
 * Does the same job for enemies. The owning client sends its local pose, rigidbody velocity and AI
 * state flags. Other clients copy the flags into their EnemyController and interpolate toward the
 * received pose. Besides moving the transform, LateUpdate hands the interpolated position and
 * rotation to the controller through networkMoveto and networkRotateTo. Interpolation pauses while
 * the enemy is high-climbing and for blockTime afterwards, and large gaps are walked rather than
 * lerped.
 */
using UnityEngine;

/// <summary>
/// Enemy sync.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class NetworkSyncLerp_Enemy : Photon.MonoBehaviour
{
    private Vector3 latestCorrectPos;
    private Vector3 onUpdatePos;
    private Vector3 latestCorrectVel;
    private Vector3 onUpdateVel;
    private Quaternion latestCorrectRot;
    private Quaternion onUpdateRot;

    private float fraction;

    /// <summary>
    /// Counts down blockTime after high-climbing ends; while it is positive, interpolation stays on
    /// hold.
    /// </summary>
    private float highClimingTimer;

    public Transform _transform;
    public EnemyController _controller;
    private bool useVelocity = true;
    private float blockTime = 0.1f;

    public void Awake()
    {
        if (photonView.isMine == true)
            enabled = false;

        if (PhotonNetwork.offlineMode == true || (NM.inst.isOnline == true && PhotonNetwork.insideLobby == true))
            enabled = false;

        latestCorrectPos = _transform.position;
        onUpdatePos = _transform.position;
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            Vector3 a = _transform.localPosition;
            Quaternion b = _transform.localRotation;
            Vector3 c = _controller._rigidbody.velocity;

            stream.Serialize(ref a);
            stream.Serialize(ref b);
            stream.Serialize(ref c);
            stream.SendNext(_controller.attacking);
            // Enums go over as ints and are cast back, in the same order, on receipt.
            stream.SendNext((int) _controller.CurrentAIState);
            stream.SendNext(_controller.moved);
            stream.SendNext(_controller.climbing);
            stream.SendNext(_controller.defending);
            stream.SendNext((int) _controller.combatType);
            stream.SendNext(_controller.waiting);
            stream.SendNext(_controller.running);
            stream.SendNext(_controller.moveDirection);
        }
        else
        {
            Vector3 posToLerp = Vector3.zero;
            Quaternion rotToLerp = Quaternion.identity;
            Vector3 velToLerp = Vector3.zero;

            //Stream receive order must follow the send order
            stream.Serialize(ref posToLerp);
            stream.Serialize(ref rotToLerp);
            stream.Serialize(ref velToLerp);
            _controller.attacking = (bool) stream.ReceiveNext();
            _controller.CurrentAIState = (EnemyStates) (int) stream.ReceiveNext();
            _controller.moved = (bool) stream.ReceiveNext();
            _controller.climbing = (bool) stream.ReceiveNext();
            _controller.defending = (bool) stream.ReceiveNext();
            _controller.combatType = (CombatType) (int) stream.ReceiveNext();
            _controller.waiting = (bool) stream.ReceiveNext();
            _controller.running = (bool) stream.ReceiveNext();
            _controller.moveDirection = (bool) stream.ReceiveNext();
            latestCorrectPos = posToLerp;
            onUpdatePos = _transform.localPosition;
            fraction = 0.0f;

            latestCorrectVel = velToLerp;
            onUpdateVel = _controller._rigidbody.velocity;

            latestCorrectRot = rotToLerp;
            onUpdateRot = _transform.rotation;
        }
    }

    public void LateUpdate()
    {
        // The fraction keeps growing during a hold. After the 0.1 s wait it is already about 0.9,
        // so interpolation resumes close to the received pose.
        fraction = fraction + Time.deltaTime*9f;
        if (_controller.highClimbing)
        {
            // The timer is held at blockTime on every high-climbing frame, so the 0.1 s wait only
            // starts once climbing stops.
            highClimingTimer = blockTime;
            return;
        }
        if (highClimingTimer > 0f)
        {
            highClimingTimer -= Time.deltaTime;
            return;
        }

        // Remote objects interpolate towards their replicated position
        _controller.networkMoveto = Vector3.Lerp(onUpdatePos, latestCorrectPos, fraction);
        _controller.networkRotateTo = Quaternion.Slerp(onUpdateRot, latestCorrectRot, fraction);
        _transform.localRotation = Quaternion.Slerp(onUpdateRot, latestCorrectRot, fraction);
        // dif is measured from the pose at receipt to the interpolated point, not from the current
        // position.
        Vector3 dif = _controller.networkMoveto - onUpdatePos;
        // Below a squared length of 3, about 1.73 units, the transform is lerped directly. Farther
        // gaps are covered at 2 units per second along dif, about 0.033 units in a 1/60 s frame.
        if (dif.sqrMagnitude < 3f)
        {
            _transform.position = Vector3.Lerp(onUpdatePos, latestCorrectPos, fraction);
        }
        else
        {
            _transform.Translate(dif.normalized*Time.deltaTime*2f);
        }
    }
}
