/*
 * Checks MetaManager's stage navigation and unlock rules against a scene built by SceneTest.Start.
 * The constructor keeps the started manager and its player, and xUnit builds a new instance for
 * each test, so each test begins from that state. Node looks up a menu node by name, and Complete
 * marks a node's first stages as completed over par. Tests use these helpers to set up progress,
 * then call the manager's unlock or completion checks and read each level's status back from the
 * player.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StageTests : SceneTest
{
	private readonly MetaManager metaManager;
	private readonly MetaPlayer player;

	public StageTests()
	{
		metaManager = Start();
		player = metaManager.GetPlayer();
	}

	private MenuMainStageMenu Node(string name)
	{
		// List.Find returns null when no node has the given name, so a misspelt name fails later
		// when GetStageList is called on it.
		return metaManager.GetAllNodesList().Find(node => node.name == name);
	}

	private void Complete(string node, int count)
	{
		for (int i = 0; i < count; ++i)
		{
			// Marks stage indices 0 to count-1, so Complete("Basic", 3) marks the first three
			// Basic stages.
			player.SetLevelCompletedOverPar(Node(node).GetStageList().GetNameAtIndex(i));
		}
	}

	[Fact]
	public void AStageListWrapsBothWaysAndFindsTheFirstUnlockedUnbeatenStage()
	{
		MetaManager.StageList stages = Node("Basic").GetStageList();
		// On a fresh list Prev lands on basic-04, and Next then returns to the stage shown as
		// Basic 1, so the list wraps in both directions.
		stages.Prev();
		Assert.Equal("basic-04", stages.GetCurrentName());
		stages.Next();
		Assert.Equal("Basic 1", stages.GetCurrentDisplayName());

		stages.SetCurrentStage("basic-04");
		player.SetLevelUnLocked("basic-01");
		player.SetLevelUnLocked("basic-02");
		player.SetLevelCompletedOverPar("basic-01");
		player.SetLevelIncomplete("basic-02");
		// basic-01 is completed over par and basic-02 is unlocked but incomplete, so index 1 comes
		// back; once basic-02 is completed under par, -1 means no unlocked stage is left unbeaten.
		Assert.Equal(1, stages.GetNextUnbeaten(player));
		player.SetLevelCompletedAtUnderPar("basic-02");
		Assert.Equal(-1, stages.GetNextUnbeaten(player));

		// Loads basic-04, the stage set as current above; the load appears in the captured log,
		// while isStageLoaded stays false straight after the call.
		stages.LoadCurrentStage();
		Assert.Contains("LoadLevelAdditive: basic-04", log.ToString());
		Assert.False(stages.isStageLoaded());
	}

	[Fact]
	public void CompletingEveryBasicLevelUnlocksTheFirstTwoLevelsOfEachNextNode()
	{
		Complete("Basic", 3);
		// With three of the four Basic stages done, nothing unlocks yet.
		Assert.Empty(metaManager.CheckUnlockBasicNodes(Node("Basic").GetStageList(), player));

		Complete("Basic", 4);
		List<MenuMainStageMenu> unlocked = metaManager.CheckUnlockBasicNodes(Node("Basic").GetStageList(), player);
		// Only after all four are done do Wood and Metal unlock, with their first two levels
		// opened and wood-03 left locked.
		Assert.Equal(new[] { Node("Wood"), Node("Metal") }, unlocked);
		foreach (string stage in new string[] { "wood-01", "wood-02", "metal-01", "metal-02" })
		{
			Assert.Equal(MetaPlayer.LEVEL_UNLOCKED, player.GetLevelUnlockStatus(stage));
		}
		Assert.Equal(MetaPlayer.LEVEL_LOCKED, player.GetLevelUnlockStatus("wood-03"));
	}

	[Fact]
	public void ATreeUnlocksWhenItsRootListAndEveryPreviousNodeAreHalfComplete()
	{
		Complete("Wood", 2);
		Complete("Metal", 2);
		// Two Wood and two Metal stages done, checked from Wood, unlock Mixed but only mixed-01
		// and mixed-02.
		List<MenuMainStageMenu> unlocked = metaManager.CheckUnlockNodes(Node("Wood").GetStageList(), player);

		Assert.Equal(new[] { Node("Mixed") }, unlocked);
		Assert.Equal(MetaPlayer.LEVEL_UNLOCKED, player.GetLevelUnlockStatus("mixed-01"));
		Assert.Equal(MetaPlayer.LEVEL_UNLOCKED, player.GetLevelUnlockStatus("mixed-02"));
		Assert.Equal(MetaPlayer.LEVEL_LOCKED, player.GetLevelUnlockStatus("mixed-03"));
	}

	[Fact]
	public void ATreeStaysLockedUnderHalfAndAnUnlockedTreeIsSkipped()
	{
		Complete("Wood", 1);
		Complete("Metal", 2);
		// With only one Wood stage done, checking from either node unlocks nothing.
		Assert.Empty(metaManager.CheckUnlockNodes(Node("Wood").GetStageList(), player));
		Assert.Empty(metaManager.CheckUnlockNodes(Node("Metal").GetStageList(), player));
		Assert.Equal(MetaPlayer.LEVEL_LOCKED, player.GetLevelUnlockStatus("mixed-01"));

		Complete("Wood", 2);
		player.SetLevelUnLocked("mixed-01");
		// Once mixed-01 is already unlocked, the check returns nothing and leaves mixed-02 locked
		// even though Wood now has two stages done.
		Assert.Empty(metaManager.CheckUnlockNodes(Node("Metal").GetStageList(), player));
		Assert.Equal(MetaPlayer.LEVEL_LOCKED, player.GetLevelUnlockStatus("mixed-02"));
	}

	[Fact]
	public void CheckUnlockLevelUnlocksOneLevelACallUntilNoneIsLocked()
	{
		MetaManager.StageList stages = Node("Wood").GetStageList();
		// Each call unlocks only the next locked level: first wood-01, then one more per call,
		// until the fourth call finds none and returns false.
		Assert.True(metaManager.CheckUnlockLevel(stages, player));
		Assert.Equal(MetaPlayer.LEVEL_UNLOCKED, player.GetLevelUnlockStatus("wood-01"));
		Assert.Equal(MetaPlayer.LEVEL_LOCKED, player.GetLevelUnlockStatus("wood-02"));
		Assert.True(metaManager.CheckUnlockLevel(stages, player));
		Assert.True(metaManager.CheckUnlockLevel(stages, player));
		Assert.False(metaManager.CheckUnlockLevel(stages, player));
	}

	[Fact]
	public void ANodeIsCompleteOnlyWhenNoLevelIsUnplayedOrIncomplete()
	{
		MetaManager.StageList stages = Node("Metal").GetStageList();
		Complete("Metal", 3);
		// Both completion checks agree, and making one level incomplete again turns both false.
		Assert.True(metaManager.CheckNodeComplete(stages, player));
		Assert.True(stages.IsComplete(player));

		player.SetLevelIncomplete("metal-02");
		Assert.False(metaManager.CheckNodeComplete(stages, player));
		Assert.False(stages.IsComplete(player));
	}
}
