/// <summary>
/// An empty MetaMenu, held by the scene's MenuMain root object.
/// </summary>
public class MenuMain : MetaMenu
{
}
