/// <summary>
/// The stack of open menu screens handed to IScreen.Process.
/// </summary>
public class MenuStack
{
}
