/*
 * Keeps a remote player's copy in step with its owner over Photon. Each serialization, the owning
 * client writes its local pose and a fixed sequence of controller state. Other clients read the
 * same sequence into their controller copy and record where to interpolate from and to. LateUpdate
 * then moves the remote copy from its pose at receipt toward the received pose. The component is
 * disabled on the owner, and when offline or in the lobby, so only remote copies interpolate.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Player sync.
/// </summary>
public class NetworkSyncLerp : Photon.MonoBehaviour
{
    public Transform _transform;
    public CharController _controller;

    /// <summary>
    /// These are the interpolation endpoints: the pose when the last packet arrived and the pose
    /// that packet carried. fraction runs from 0 toward 1 between them.
    /// </summary>
    private Vector3 latestCorrectPos;
    private Vector3 onUpdatePos;
    private Quaternion latestCorrectRot;
    private Quaternion onUpdateRot;
    private float fraction;
    /// <summary>
    /// Copy of the received menu flag. While it is set, LateUpdate keeps rotating the copy but
    /// leaves its position alone.
    /// </summary>
    private bool inMenu;
    private float blockHighClimbTimer;

    public void Awake()
    {
        // if this is our client, disable us! 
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
            stream.Serialize(ref a);
            stream.Serialize(ref b);
            stream.SendNext(_controller.inMenu);
            stream.SendNext(_controller.moved);
            stream.SendNext(_controller.sprinting);
            stream.SendNext(_controller.highClimbing);
            stream.SendNext(_controller.climbing);
            stream.SendNext(_controller.attacking);
            stream.SendNext(_controller.dodging);
            stream.SendNext(_controller.actualMoveSpeed);
            stream.SendNext(_controller.Health);
            // Lives are sent as a plain int and turned back into ObscuredInt on receipt.
            stream.SendNext((int)_controller.rpgCharacter.lives);
            stream.SendNext(_controller.isDead);
            stream.SendNext(_controller.rpgCharacter.level);
        }
        else
        {
            Vector3 posToLerp = Vector3.zero;
            Quaternion rotToLerp = Quaternion.identity;

            //Stream receive order must follow the send order
            stream.Serialize(ref posToLerp);
            stream.Serialize(ref rotToLerp);
            _controller.inMenu = inMenu = (bool) stream.ReceiveNext();
            _controller.moved = (bool) stream.ReceiveNext();
            _controller.sprinting = (bool) stream.ReceiveNext();
            _controller.highClimbing = (bool) stream.ReceiveNext();
            _controller.climbing = (bool) stream.ReceiveNext();
            _controller.attacking = (bool) stream.ReceiveNext();
            _controller.dodging = (bool) stream.ReceiveNext();
            _controller.actualMoveSpeed = (float) stream.ReceiveNext();
            _controller.Health = (float) stream.ReceiveNext();
            _controller.rpgCharacter.lives = (ObscuredInt)(int) stream.ReceiveNext();
            _controller.isDead = (bool) stream.ReceiveNext();
            _controller.rpgCharacter.level = (int) stream.ReceiveNext();

            latestCorrectPos = posToLerp;
            // The starting point is the current pose, not the previous target, so a late packet
            // continues smoothly from wherever the object is.
            onUpdatePos = _transform.localPosition;
            fraction = 0.0f;

            latestCorrectRot = rotToLerp;
            onUpdateRot = _transform.rotation;
        }
    }

    public void LateUpdate()
    {
        // At 9 per second the fraction reaches 1 about 0.11 s after a packet. Lerp and Slerp clamp
        // values above 1, so the copy then holds the received pose until the next packet.
        fraction = fraction + Time.deltaTime * 9f;
        _transform.localRotation = Quaternion.Slerp(onUpdateRot, latestCorrectRot, fraction);
        if (!inMenu)
        {
            _transform.localPosition = Vector3.Lerp(onUpdatePos, latestCorrectPos, fraction);
        }
    }
}
