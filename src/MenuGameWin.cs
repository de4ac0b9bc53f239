/// <summary>
/// An empty MetaMenu, held by the scene's Game Win menu prefab.
/// </summary>
public class MenuGameWin : MetaMenu
{
}
