/// <summary>
/// Fixed is zero, so an unset option is Fixed; Takeover is one and Request two.
/// </summary>
public enum OwnershipOption
{
    /// <summary>
    /// By default, the Master Client controls all GameObjects / PhotonViews. Requests are ignored.
    /// </summary>
    Fixed,

    /// <summary>
    /// Ownership can be taken away from the current owner who can't object. Manual transfer is possible.
    /// </summary>
    Takeover,

    /// <summary>
    /// Ownership can only be taken from the current owner if that owner agrees to give up ownership. Manual transfer is possible.
    /// </summary>
    Request
}
