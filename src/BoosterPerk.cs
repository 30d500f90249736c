/// <summary>
/// Names booster perks; None comes first at 0, so it is the default.
/// </summary>
public enum BoosterPerk
{
    None,
    XPBooster
}
