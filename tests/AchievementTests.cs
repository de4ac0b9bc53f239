/*
 * Drives AchievementManager through its public calls and reads the results three ways: from a list
 * subscribed to its unlock event, from AchievementUtil, and from what Social loads back. Each test
 * starts from the state the SceneTest constructor builds, with nothing unlocked, no listener and
 * empty level arrays, so a test that wants hand-ons must call Listen before unlocking. Scene tests
 * run frames to see the pop-up and menu react, while the par, counter and level-array tests use a
 * bare MetaPlayer.Create(false) player.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class AchievementTests : SceneTest
{
	private class PlatformAchievement : IAchievement
	{
		public string id { get; set; }
		public bool completed { get; set; }
		public System.DateTime lastReportedDate { get; set; }
	}

	/// <summary>
	/// Subscribes a fresh list to the unlock event and returns it, so each achievement handed on
	/// afterwards is appended in hand-on order.
	/// </summary>
	private static List<Achievement> Listen()
	{
		List<Achievement> handedOn = new List<Achievement>();
		AchievementManager.onUnlockAchievement += handedOn.Add;
		return handedOn;
	}

	private static IAchievement OnPlatform(Achievement achievement)
	{
		IAchievement[] loaded = null;
		// Relies on the callback running before LoadAchievements returns; otherwise loaded would
		// still be null when FirstOrDefault runs.
		Social.LoadAchievements(achievements => loaded = achievements);
		// Platform entries are matched by enum name, the id SceneTest reports progress under; the
		// result is null if no entry has it.
		return loaded.FirstOrDefault(a => a.id == achievement.ToString());
	}

	[Fact]
	public void LevelEndUnlocksWhatTheSavedProgressEarnsAndThePlatformHoldsIt()
	{
		MetaPlayer player = Start().GetPlayer();
		for (int i = 1; i <= 10; ++i)
		{
			player.SetLevelCompletedOverPar("level-" + i);
		}
		AchievementManager.SetBasicLevelArray(new string[] { "level-1", "level-2" });

		// 12 moves against a par of 10 is over par, so UnderPar stays locked while the ten
		// completed levels and the fully completed basic array unlock theirs.
		AchievementManager.CheckEndLevelAchievements(player, 12, 10);

		Assert.True(OnPlatform(Achievement.Beat10Levels).completed);
		Assert.True(OnPlatform(Achievement.BasicsIntro).completed);
		Assert.True(AchievementUtil.IsUnlocked(Achievement.Beat10Levels));
		Assert.NotEqual(default(System.DateTime), AchievementUtil.GetUnlockedTime(Achievement.Beat10Levels));
		Assert.False(AchievementUtil.IsUnlocked(Achievement.Beat20Levels));
		Assert.False(AchievementUtil.IsUnlocked(Achievement.UnderPar));
	}

	[Fact]
	public void TwoUnlocksInARowShowAsTwoPopUpsOneAfterTheOther()
	{
		Start();
		AchievementPopUp popUp = Find<AchievementPopUp>();
		AchievementManager.UnlockAchievement(Achievement.UnderPar);
		AchievementManager.UnlockAchievement(Achievement.Use50Pins);

		List<string> shown = new List<string>();
		for (int i = 0; i < 20; ++i)
		{
			shown.Add(popUp.label.text);
			Host.Frame(0.25f);
		}
		// Distinct keeps first-seen order, so this checks both that only these two texts appear
		// and that Under Par comes first.
		Assert.Equal(new string[] { "Under Par", "50 Pins" }, shown.Distinct());
		// At least four quarter-second samples means the first pop-up stayed up for a second or
		// more.
		Assert.True(shown.Count(text => text == "Under Par") >= 4);
		Assert.Equal("Use50Pins", popUp.icon.mainTexture.name);
		Assert.False(popUp.tweenIn.enabled || popUp.tweenOut.enabled);
	}

	[Fact]
	public void AReloadedSceneLeavesOnlyItsOwnListenersToShowAndReportUnlocks()
	{
		Start();
		AchievementPopUp popUp = Find<AchievementPopUp>();
		// Clearing the host and starting again builds a second scene; the first pop-up is kept
		// only to check that it no longer reacts.
		Host.Clear();
		Start();
		AchievementManager.UnlockAchievement(Achievement.UnderPar);

		Assert.Equal("", popUp.label.text);
		Assert.False(popUp.tweenIn.enabled);
		Assert.Equal("Under Par", Find<AchievementPopUp>().label.text);
		// The event's backing field is static and non-public, so its listeners are counted through
		// reflection; after the reload exactly two must remain.
		System.Reflection.FieldInfo field = typeof(AchievementManager).GetField("onUnlockAchievement",
			System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
		System.Delegate listeners = (System.Delegate)field.GetValue(null);
		Assert.Equal(2, listeners.GetInvocationList().Length);
	}

	[Fact]
	public void TheMenuListsUnlockedRowsFirstByTimeInBlackThenLockedOnesGreyInEnumOrder()
	{
		MetaManager metaManager = Start();
		AchievementManager.UnlockAchievement(Achievement.UnderPar);
		// A short pause so the two unlock times differ and the time ordering of the rows is
		// determinate.
		System.Threading.Thread.Sleep(5);
		AchievementManager.UnlockAchievement(Achievement.Beat10Levels);
		metaManager.GetMenuMain().SetVisible(true);
		Frames(2, 1f / 60f);

		UITable table = Find<AchievementsMenu>().scrollViewTable;
		List<AchievementItem> rows = table.GetComponentsInChildren<AchievementItem>(true).OrderByDescending(row => row.transform.position.y).ToList();
		List<Achievement> expected = new List<Achievement> { Achievement.UnderPar, Achievement.Beat10Levels };
		// Except removes the two unlocked achievements and keeps the remaining ones in enum
		// declaration order.
		expected.AddRange(System.Enum.GetValues(typeof(Achievement)).Cast<Achievement>().Except(expected));
		Assert.Equal(expected, rows.Select(row => row.achievement));
		Color grey = new Color(0.6313726f, 0.6313726f, 0.6313726f);
		for (int i = 0; i < rows.Count; ++i)
		{
			Assert.Equal(AchievementUtil.GetLocalizedName(rows[i].achievement), rows[i].title.text);
			Assert.Equal(AchievementUtil.GetLocalizedDescription(rows[i].achievement), rows[i].description.text);
			// The first two rows are the unlocked ones and must be black with a full-alpha icon;
			// the rest are grey with icon alpha 0.25.
			Assert.Equal(i < 2 ? new Color(0f, 0f, 0f) : grey, rows[i].title.color);
			Assert.Equal(i < 2 ? 1f : 0.25f, rows[i].icon.alpha);
			Assert.Equal(rows[i].achievement.ToString(), rows[i].icon.material.mainTexture.name);
		}
	}

	[Fact]
	public void UnderParIsFewerMovesThanParAndThreeUnderParAtLeastThreeFewer()
	{
		MetaPlayer player = MetaPlayer.Create(false);
		List<Achievement> handedOn = Listen();

		AchievementManager.CheckEndLevelAchievements(player, 10, 10);
		Assert.Empty(handedOn);
		AchievementManager.CheckEndLevelAchievements(player, 8, 10);
		Assert.Equal(new[] { Achievement.UnderPar }, handedOn);
		// 7 against 10 is three under, adding ThreeUnderPar; UnderPar is not handed on a second
		// time because it is already unlocked.
		AchievementManager.CheckEndLevelAchievements(player, 7, 10);
		Assert.Equal(new[] { Achievement.UnderPar, Achievement.ThreeUnderPar }, handedOn);
	}

	[Fact]
	public void ALevelArrayUnlocksOnlyWhenItIsNotEmptyAndEveryLevelIsComplete()
	{
		MetaPlayer player = MetaPlayer.Create(false);
		player.SetLevelCompletedOverPar("a");
		player.SetLevelCompletedAtUnderPar("b");
		player.SetLevelIncomplete("c");
		List<Achievement> handedOn = Listen();

		// With every array empty nothing unlocks, even though none of them holds an incomplete
		// level.
		AchievementManager.CheckEndLevelAchievements(player, 20, 10);
		Assert.Empty(handedOn);

		AchievementManager.SetBasicLevelArray(new string[] { "a", "c" });
		AchievementManager.SetMasterLevelArray(new string[] { "a", "b" });
		AchievementManager.SetMaster2LevelArray(new string[] { "c", "b" });
		// a is over par and b under par, both complete, c is incomplete: Basic (a, c) and Master2
		// (c, b) each hold c, so only Master (a, b) unlocks.
		AchievementManager.CheckEndLevelAchievements(player, 20, 10);
		Assert.Equal(new[] { Achievement.MasterLevels }, handedOn);
	}

	[Fact]
	public void ThePinNudgeAndRemoveCountersUnlockAtTheirThresholds()
	{
		MetaPlayer player = MetaPlayer.Create(false);
		List<Achievement> handedOn = Listen();
		for (int i = 0; i < 74; ++i)
		{
			player.IncrementTotalPinsUsed();
			player.IncrementTotalBlocksNudged();
			player.IncrementTotalBlocksRemoved();
		}
		// At 74 nudges the threshold of 75 is not reached; the pin and remove checks are not run
		// yet.
		AchievementManager.CheckNudgeBlocksAchievement(player);
		Assert.Empty(handedOn);

		player.IncrementTotalBlocksNudged();
		AchievementManager.CheckUsePinsAchievement(player);
		AchievementManager.CheckNudgeBlocksAchievement(player);
		AchievementManager.CheckRemoveBlocksAchievement(player);
		Assert.Equal(new[] { Achievement.Use50Pins, Achievement.Nudge75Blocks, Achievement.Remove25Blocks }, handedOn);
	}

	[Fact]
	public void AnUnlockIsHandedOnOnceWhilePendingAndAFailedReportLeavesItLocked()
	{
		List<Achievement> handedOn = Listen();
		AchievementManager.UnlockAchievement(Achievement.Use50Pins);
		AchievementManager.UnlockAchievement(Achievement.Use50Pins);
		Assert.Single(handedOn);
		Assert.True(AchievementManager.IsAchievementUnlocked(Achievement.Use50Pins));

		// Completing the pending unlock with false puts it back to locked, so the next
		// UnlockAchievement hands it on once more.
		AchievementManager.AchievementUnlockComplete(Achievement.Use50Pins, false, System.DateTime.Now, false);
		Assert.False(AchievementManager.IsAchievementUnlocked(Achievement.Use50Pins));
		AchievementManager.UnlockAchievement(Achievement.Use50Pins);
		Assert.Equal(2, handedOn.Count);
	}

	[Fact]
	public void WithoutAListenerAnUnlockIsRolledBack()
	{
		AchievementManager.UnlockAchievement(Achievement.Remove25Blocks);
		Assert.False(AchievementManager.IsAchievementUnlocked(Achievement.Remove25Blocks));

		List<Achievement> handedOn = Listen();
		AchievementManager.UnlockAchievement(Achievement.Remove25Blocks);
		Assert.Single(handedOn);
	}

	[Fact]
	public void LoadingThePlatformsAchievementsSkipsUnknownIds()
	{
		System.DateTime reported = new System.DateTime(2026, 1, 2);
		// Only Nudge75Blocks is asserted on among these entries; it must take the reported time,
		// and UnderPar, absent from the list, stays locked.
		AchievementManager.LoadAchievements(new IAchievement[]
		{
			new PlatformAchievement { id = "NoSuchAchievement", completed = true, lastReportedDate = reported },
			new PlatformAchievement { id = "10", completed = true, lastReportedDate = reported },
			new PlatformAchievement { id = "Nudge75Blocks", completed = true, lastReportedDate = reported }
		});

		Assert.True(AchievementUtil.IsUnlocked(Achievement.Nudge75Blocks));
		Assert.Equal(reported, AchievementUtil.GetUnlockedTime(Achievement.Nudge75Blocks));
		Assert.False(AchievementUtil.IsUnlocked(Achievement.UnderPar));
	}
}
