/// <summary>
/// Names three combo conditions: AllOn 0, AllOff 1, AnyOn 2.
/// </summary>
public enum ComboState
{
    AllOn,
    AllOff,
    AnyOn
}
