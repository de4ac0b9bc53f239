/*
 * Checks MetaPlayer's saved progress and hint credits and how they pass through SaveManager. Most
 * tests use a player from MetaPlayer.Create without a scene; Create(true) gives the stage test
 * mode, whose fixed values are compared against a normal player to show nothing was written.
 */
using UnityEngine;
using Xunit;

public class SaveTests : SceneTest
{
	[Fact]
	public void ProgressSavedInOneRunIsReadInTheNext()
	{
		MetaPlayer player = Start().GetPlayer();
		player.SetLevelCompletedAtUnderPar("basic-01");
		player.SubtractHintCredit();
		SaveManager.Set("Sound Save", false);
		// Quitting ends the first run; clearing the host and reassigning the same data folder
		// starts a second run that reads what the first saved.
		Application.Quit();

		Host.Clear();
		Application.persistentDataPath = Application.persistentDataPath;
		MetaManager metaManager = Start();
		player = metaManager.GetPlayer();
		Assert.Equal(MetaPlayer.LEVEL_COMPLETE_AT_UNDER_PAR, player.GetLevelCompletionStatus("basic-01"));
		Assert.Equal(1, player.GetTotalLevelsCompletedAtUnderPar());
		// Two starting credits minus the one spent.
		Assert.Equal(1, player.GetHintCreditCount());
		Assert.False(metaManager.GetSoundManager().SoundEnabled);
		Assert.True(metaManager.GetMusicManager().MusicEnabled);
	}

	[Fact]
	public void CompletionNeverDropsToOverParAndCountsTheLevelOnce()
	{
		MetaPlayer player = MetaPlayer.Create(false);
		player.SetLevelCompletedAtUnderPar("a");
		player.SetLevelCompletedAtUnderPar("a");
		// A second under-par completion is not counted again, and a later over-par completion does
		// not lower the status.
		player.SetLevelCompletedOverPar("a");

		Assert.Equal(MetaPlayer.LEVEL_COMPLETE_AT_UNDER_PAR, player.GetLevelCompletionStatus("a"));
		Assert.Equal(1, player.GetTotalLevelsCompleted());
		Assert.Equal(1, player.GetTotalLevelsCompletedAtUnderPar());

		player.SetLevelCompletedOverPar("b");
		player.SetLevelCompletedOverPar("b");
		Assert.Equal(2, player.GetTotalLevelsCompleted());
		// Over par twice still counts b once; raising it to under par adds to the under-par count
		// but not to the total.
		player.SetLevelCompletedAtUnderPar("b");
		Assert.Equal(2, player.GetTotalLevelsCompleted());
		Assert.Equal(2, player.GetTotalLevelsCompletedAtUnderPar());
	}

	[Fact]
	public void HintCreditsStartAtTwoAndNeverGoBelowZero()
	{
		MetaPlayer player = MetaPlayer.Create(false);
		Assert.Equal(2, player.GetHintCreditCount());
		for (int i = 0; i < 3; ++i)
		{
			player.SubtractHintCredit();
		}
		Assert.Equal(0, player.GetHintCreditCount());
		player.AddHintCredit();
		Assert.Equal(1, player.GetHintCreditCount());
	}

	[Fact]
	public void StageTestModeReadsFixedValuesAndSavesNothing()
	{
		MetaPlayer player = MetaPlayer.Create(true);
		player.SetLevelCompletedAtUnderPar("a");
		player.SubtractHintCredit();
		player.IncrementTotalPinsUsed();

		// Stage test mode reports 10 credits, unlocked and unplayed whatever was set.
		Assert.Equal(10, player.GetHintCreditCount());
		Assert.Equal(MetaPlayer.LEVEL_UNLOCKED, player.GetLevelUnlockStatus("a"));
		Assert.Equal(MetaPlayer.LEVEL_UNPLAYED, player.GetLevelCompletionStatus("a"));
		MetaPlayer saved = MetaPlayer.Create(false);
		Assert.Equal(MetaPlayer.LEVEL_UNPLAYED, saved.GetLevelCompletionStatus("a"));
		Assert.Equal(2, saved.GetHintCreditCount());
		Assert.Equal(0, saved.GetTotalPinsUsed());
	}

	[Fact]
	public void FixSaveDataUnlocksTheLevelAfterABeatenOne()
	{
		// Saved keys are the status prefix followed by the level name.
		SaveManager.Set(MetaPlayer.LEVEL_COMPLETION_STATUS + "hard-08", MetaPlayer.LEVEL_COMPLETE_OVER_PAR);
		MetaPlayer.FixSaveData();

		MetaPlayer player = MetaPlayer.Create(false);
		// Only the level right after the beaten one is unlocked, not the one after that.
		Assert.Equal(MetaPlayer.LEVEL_UNLOCKED, player.GetLevelUnlockStatus("hard-09"));
		Assert.Equal(MetaPlayer.LEVEL_LOCKED, player.GetLevelUnlockStatus("hard-10"));
	}
}
