/// <summary>
/// Selects velocity, angular velocity or both, valued 0 to 2.
/// </summary>
public enum OnSerializeRigidBody
{
    OnlyVelocity = 0,
    OnlyAngularVelocity = 1,
    All = 2,
}
