/// <summary>
/// An empty MetaMenu, held by the Game Win Nodes menu prefab.
/// </summary>
public class MenuGameWinNodes : MetaMenu
{
}
