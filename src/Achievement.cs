/// <summary>
/// Every achievement, in the order AchievementManager checks them; an achievement's platform id is its name.
/// </summary>
public enum Achievement
{
	BasicsIntro,
	Beat10Levels,
	Beat20Levels,
	Beat30Levels,
	Beat40Levels,
	Beat50Levels,
	Beat60Levels,
	Beat70Levels,
	MasterLevels,
	MasterLevels2,
	UnderPar,
	ThreeUnderPar,
	Beat5LevelsAtUnderPar,
	Beat15LevelsAtUnderPar,
	Beat25LevelsAtUnderPar,
	Beat35LevelsAtUnderPar,
	Use50Pins,
	Nudge75Blocks,
	Remove25Blocks
}
