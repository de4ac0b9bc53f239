/*
 * Resolves the gameplay layer indices and their single-bit masks by name, once, when the class is
 * first used.
 */
using UnityEngine;

public class GameGlobal
{
	/// <summary>
	/// NameToLayer returns -1 for a name that is not defined in the project's layer settings.
	/// </summary>
	public static readonly int layerBlocksActive = LayerMask.NameToLayer("GamePlay Blocks Active");
	public static readonly int layerBlocksActiveMask = LayerMask.GetMask(new string[] { "GamePlay Blocks Active" });
	
	public static readonly int layerBlocksInactive = LayerMask.NameToLayer("GamePlay Blocks Inactive");
	public static readonly int layerBlocksInactiveMask = LayerMask.GetMask(new string[] { "GamePlay Blocks Inactive" });
	
	public static readonly int layerPinTargets = LayerMask.NameToLayer("GamePlay Pin Targets");
	public static readonly int layerPinTargetsMask = LayerMask.GetMask(new string[] { "GamePlay Pin Targets" });
}
