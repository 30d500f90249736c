/// <summary>
/// Selects which transform parts apply, from OnlyPosition 0 to All 4.
/// </summary>
public enum OnSerializeTransform
{
    OnlyPosition = 0,
    OnlyRotation = 1,
    OnlyScale = 2,
    PositionAndRotation = 3,
    All = 4,
}
