/// <summary>
/// Adds only the SAVE_MUSIC string constant to MenuMainNode, no behaviour.
/// </summary>
public class MenuMainOptionsMenu : MenuMainNode
{
	public const string SAVE_MUSIC = "Music Save";
}
