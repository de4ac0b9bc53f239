/// <summary>
/// An empty MetaMenu; the scene puts it on both gameplay menu prefabs.
/// </summary>
public class GamePlayUI : MetaMenu
{
}
