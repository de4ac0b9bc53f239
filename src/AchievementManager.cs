/*
 * Keeps the unlock state of every Achievement in a static table and decides which achievements the
 * player has earned, at level end and after pin, nudge and removal counts. Each unlock goes
 * through a two-step handshake: UnlockAchievement marks the entry pending and raises
 * onUnlockAchievement, and a listener is expected to answer through AchievementUnlockComplete,
 * which clears pending, records success and raises onAchievementUnlocked. LoadAchievements
 * overwrites the table from the social platform's achievement list. The level-name arrays must be
 * set through the Set...LevelArray methods before the end-level check runs, because the set checks
 * read their Length.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementManager
{
	/// <summary>
	/// Level names that define the BasicsIntro, MasterLevels and MasterLevels2 sets; each of those
	/// achievements needs every listed level finished.
	/// </summary>
	public static string[] basicLevels;
	public static string[] masterLevels;
	public static string[] masterLevels2;
	
	// Internal representation of the achievements.
	private static Dictionary<Achievement, AchievementData> achievementData
		= new Dictionary<Achievement, AchievementData>();
	
	/// <summary>
	/// Adds one entry per enum value, so a lookup by any declared Achievement always finds its
	/// record; a value outside the enum would throw KeyNotFoundException.
	/// </summary>
	static AchievementManager()
	{
		var achievements = System.Enum.GetValues(typeof(Achievement));
		foreach (Achievement achievement in achievements)
		{
			achievementData.Add(achievement, new AchievementData(achievement));
		}
	}
	
	// Public API

	public delegate void OnAchievementUnlocked(Achievement achievement, bool needsPopupDisplay);

	/// <summary>
	/// Raised only after a successful AchievementUnlockComplete, with needsPopupDisplay passed
	/// through from that caller.
	/// </summary>
	public static event OnAchievementUnlocked onAchievementUnlocked;

	/// <summary>
	/// Raised by UnlockAchievement to ask a listener to carry out the unlock; the listener answers
	/// through AchievementUnlockComplete.
	/// </summary>
	public static event System.Action<Achievement> onUnlockAchievement;

	/// <summary>
	/// Copies the completed flag and last reported date from the platform list. Entries whose id
	/// AchievementUtil.TryGet cannot map are skipped, a null list does nothing, and pending flags
	/// are left as they are.
	/// </summary>
	public static void LoadAchievements(UnityEngine.SocialPlatforms.IAchievement[] achievements)
	{
		if (achievements != null)
		{
			lock (achievementData)
			{
				foreach (UnityEngine.SocialPlatforms.IAchievement platformAchievement in achievements)
				{
					Achievement achievement;
					if (AchievementUtil.TryGet(platformAchievement.id, out achievement))
					{
						AchievementData data = achievementData[achievement];
						data.completed = platformAchievement.completed;
						data.unlockTime = platformAchievement.lastReportedDate;
					}
				}
			}
		}
	}

	/// <summary>
	/// The pending flag turns repeat calls into no-ops while a request is outstanding, so an
	/// achievement is requested at most once until it completes or fails.
	/// </summary>
	public static void UnlockAchievement(Achievement achievement)
	{
		bool unlock = false;

		lock (achievementData)
		{
			AchievementData data = achievementData[achievement];
			if (!data.completed && !data.pending)
			{
				data.pending = true;
				unlock = true;
			}
		}
		
		// The event is raised outside the lock, so listeners run without holding the table lock.
		if (unlock)
		{
			if (onUnlockAchievement != null)
			{
				onUnlockAchievement.Invoke(achievement);
			}
			else // No listeners available
			{
				lock (achievementData)
				{
					AchievementData data = achievementData[achievement];
					data.pending = false;
				}
			}
		}
	}

	public static bool IsAchievementUnlocked(Achievement achievement)
	{
		System.DateTime unlockTime;
		return IsAchievementUnlocked(achievement, out unlockTime);
	}
	
	/// <summary>
	/// Pending counts as unlocked, so the end-level checks do not request the same achievement
	/// twice and the menu shows it as unlocked before the platform confirms. unlockTime is whatever
	/// was last stored, or default(DateTime) if nothing was loaded or recorded.
	/// </summary>
	public static bool IsAchievementUnlocked(Achievement achievement, out System.DateTime unlockTime)
	{
		AchievementData data = achievementData[achievement];
		
		unlockTime = data.unlockTime;
		
		if (data.completed)
		{
			return true;
		}
		if (data.pending)
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Ends the request started by UnlockAchievement. On failure only pending is cleared, which
	/// leaves the achievement locked so a later check can request it again. On success the
	/// achievement is marked completed with the given time, and onAchievementUnlocked fires outside
	/// the lock.
	/// </summary>
	public static void AchievementUnlockComplete(Achievement achievement, bool success, System.DateTime unlockTime, bool needsPopupDisplay)
	{
		lock (achievementData)
		{
			AchievementData data = achievementData[achievement];
			data.pending = false;
			if (success)
			{
				data.completed = true;
				data.unlockTime = unlockTime;
			}
		}
		
		if (success && onAchievementUnlocked != null)
		{
			onAchievementUnlocked.Invoke(achievement, needsPopupDisplay);
		}
	}
	
	public static void SetBasicLevelArray(string[] basics)
	{
		basicLevels = basics;
	}
	
	public static void SetMasterLevelArray(string[] master)
	{
		masterLevels = master;
	}
	
	public static void SetMaster2LevelArray(string[] master2)
	{
		masterLevels2 = master2;
	}
		
	/// <summary>
	/// Runs every level-end condition in turn. Each block is skipped when its achievement is
	/// already completed or pending, and several can unlock in one call: par 10 finished in 7 moves
	/// unlocks both UnderPar (7 &lt; 10) and ThreeUnderPar (10 - 7 = 3).
	/// </summary>
	public static void CheckEndLevelAchievements(MetaPlayer player, int actualMovesCount, int movesCountPar)
	{
		//BASIC LEVELS INTRO ACHIEVEMENT
		if(!AchievementManager.IsAchievementUnlocked(Achievement.BasicsIntro))
		{
			if(CheckBeatBasicsIntro(player))
			{
				Debug.Log("BEAT BASICS INTRO ACHIEVEMENT UNLOCKED");
				UnlockAchievement(Achievement.BasicsIntro);
			}
		}
		
		//BEAT 10 LEVELS ACHIEVEMENT
		if(!AchievementManager.IsAchievementUnlocked(Achievement.Beat10Levels))
		{
			if(CheckBeatLevelsProgress(player, 10))
			{
				Debug.Log("BEAT 10 LEVELS ACHIEVEMENT UNLOCKED");
				UnlockAchievement(Achievement.Beat10Levels);
			}
		}

		if(!AchievementManager.IsAchievementUnlocked(Achievement.Beat20Levels))
		{
			if(CheckBeatLevelsProgress(player, 20))
			{
				Debug.Log("BEAT 20 LEVELS ACHIEVEMENT UNLOCKED");
				UnlockAchievement(Achievement.Beat20Levels);
			}
		}
		
		if(!AchievementManager.IsAchievementUnlocked(Achievement.Beat30Levels))
		{
			if(CheckBeatLevelsProgress(player, 30))
			{
				Debug.Log("BEAT 30 LEVELS ACHIEVEMENT UNLOCKED");
				UnlockAchievement(Achievement.Beat30Levels);
			}
		}

		if(!AchievementManager.IsAchievementUnlocked(Achievement.Beat40Levels))
		{
			if(CheckBeatLevelsProgress(player, 40))
			{
				Debug.Log("BEAT 40 LEVELS ACHIEVEMENT UNLOCKED");
				UnlockAchievement(Achievement.Beat40Levels);
			}
		}

		if(!AchievementManager.IsAchievementUnlocked(Achievement.Beat50Levels))
		{
			if(CheckBeatLevelsProgress(player, 50))
			{
				Debug.Log("BEAT 50 LEVELS ACHIEVEMENT UNLOCKED");
				UnlockAchievement(Achievement.Beat50Levels);
			}
		}

		if(!AchievementManager.IsAchievementUnlocked(Achievement.Beat60Levels))
		{
			if(CheckBeatLevelsProgress(player, 60))
			{
				Debug.Log("BEAT 60 LEVELS ACHIEVEMENT UNLOCKED");
				UnlockAchievement(Achievement.Beat60Levels);
			}
		}
		
		if(!AchievementManager.IsAchievementUnlocked(Achievement.Beat70Levels))
		{
			if(CheckBeatLevelsProgress(player, 70))
			{
				Debug.Log("BEAT 70 LEVELS ACHIEVEMENT UNLOCKED");
				UnlockAchievement(Achievement.Beat70Levels);
			}
		}
		
		//MASTER 1 LEVELS ACHIEVEMENT
		if(!AchievementManager.IsAchievementUnlocked(Achievement.MasterLevels))
		{
			if(CheckBeatMasters(player))
			{
				Debug.Log("BEAT MASTERS AT/UNDER PAR ACHIEVEMENT UNLOCKED");
				UnlockAchievement(Achievement.MasterLevels);
			}
		}
		
		//MASTER 2 LEVELS ACHIEVEMENT
		if(!AchievementManager.IsAchievementUnlocked(Achievement.MasterLevels2))
		{
			if(CheckBeatMasters2(player))
			{
				Debug.Log("BEAT MASTERS 2 AT/UNDER PAR ACHIEVEMENT UNLOCKED");
				UnlockAchievement(Achievement.MasterLevels2);
			}
		}
		
		//UNDER PAR LEVEL ACHIEVEMENT
		if(!AchievementManager.IsAchievementUnlocked(Achievement.UnderPar))
		{
			if(CheckLevelUnderPar(actualMovesCount, movesCountPar))
			{
				Debug.Log("BEAT LEVEL UNDER PAR ACHIEVEMENT UNLOCKED");
				UnlockAchievement(Achievement.UnderPar);
			}
		}
		
		//UNDER PAR BY 3 LEVEL ACHIEVEMENT
		if(!AchievementManager.IsAchievementUnlocked(Achievement.ThreeUnderPar))
		{
			// Finishing at par gives 0 and finishing over par gives a negative value, so only a
			// margin of three or more moves counts.
			if((movesCountPar - actualMovesCount) >= 3)
			{
				Debug.Log("BEAT LEVEL THREE UNDER PAR ACHIEVEMENT UNLOCKED");
				UnlockAchievement(Achievement.ThreeUnderPar);
			}
		}
		
		//BEAT AT/UNDER PAR LEVELS ACHIEVEMENT
		if(!AchievementManager.IsAchievementUnlocked(Achievement.Beat5LevelsAtUnderPar))
		{
			if(CheckBeatLevelsAtUnderPar(player, 5))
			{
				Debug.Log("BEAT 5 LEVELS AT/UNDER PAR ACHIEVEMENT UNLOCKED");
				UnlockAchievement(Achievement.Beat5LevelsAtUnderPar);
			}
		}
		
		if(!AchievementManager.IsAchievementUnlocked(Achievement.Beat15LevelsAtUnderPar))
		{
			if(CheckBeatLevelsAtUnderPar(player, 15))
			{
				Debug.Log("BEAT 15 LEVELS AT/UNDER PAR ACHIEVEMENT UNLOCKED");
				UnlockAchievement(Achievement.Beat15LevelsAtUnderPar);
			}
		}
		
		if(!AchievementManager.IsAchievementUnlocked(Achievement.Beat25LevelsAtUnderPar))
		{
			if(CheckBeatLevelsAtUnderPar(player, 25))
			{
				Debug.Log("BEAT 25 LEVELS AT/UNDER PAR ACHIEVEMENT UNLOCKED");
				UnlockAchievement(Achievement.Beat25LevelsAtUnderPar);
			}
		}
		
		if(!AchievementManager.IsAchievementUnlocked(Achievement.Beat35LevelsAtUnderPar))
		{
			if(CheckBeatLevelsAtUnderPar(player, 35))
			{
				Debug.Log("BEAT 35 LEVELS AT/UNDER PAR ACHIEVEMENT UNLOCKED");
				UnlockAchievement(Achievement.Beat35LevelsAtUnderPar);
			}
		}
	}
	
	/// <summary>
	/// Returns true only if every listed level has one of the two completion statuses; the first
	/// level with any other status ends the loop with false. An empty array returns false, since
	/// passed starts false.
	/// </summary>
	static bool CheckBeatBasicsIntro(MetaPlayer player)
	{
		bool passed = false;
		for(int i = 0; i < basicLevels.Length; i++)
		{
			if(player.GetLevelCompletionStatus(basicLevels[i]) == MetaPlayer.LEVEL_COMPLETE_AT_UNDER_PAR ||
				player.GetLevelCompletionStatus(basicLevels[i]) == MetaPlayer.LEVEL_COMPLETE_OVER_PAR)
			{
				passed = true;
			}
			else
			{
				passed = false;
				break;
			}
		}
		
		return passed;
	}
	
	/// <summary>
	/// The goal is met once the player's total completed level count reaches numLevels: 10
	/// completed levels meets the 10-level goal but not the 20-level one.
	/// </summary>
	static bool CheckBeatLevelsProgress(MetaPlayer player, int numLevels)
	{
		bool passed = false;
		if(player.GetTotalLevelsCompleted() >= numLevels)
		{
			passed = true;
		}
		
		return passed;
	}
	
	/// <summary>
	/// Same threshold test as CheckBeatLevelsProgress, counted over levels finished at or under
	/// par.
	/// </summary>
	static bool CheckBeatLevelsAtUnderPar(MetaPlayer player, int numLevels)
	{
		bool passed = false;
		if(player.GetTotalLevelsCompletedAtUnderPar() >= numLevels)
		{
			passed = true;
		}
		
		return passed;
	}
	
	/// <summary>
	/// Same rule as CheckBeatBasicsIntro, applied to masterLevels, including false for an empty
	/// array.
	/// </summary>
	static bool CheckBeatMasters(MetaPlayer player)
	{
		bool passed = false;
		for(int i = 0; i < masterLevels.Length; i++)
		{
			if(player.GetLevelCompletionStatus(masterLevels[i]) == MetaPlayer.LEVEL_COMPLETE_AT_UNDER_PAR ||
				player.GetLevelCompletionStatus(masterLevels[i]) == MetaPlayer.LEVEL_COMPLETE_OVER_PAR)
			{
				passed = true;
			}
			else
			{
				passed = false;
				break;
			}
		}
		
		return passed;
	}
	
	/// <summary>
	/// Same rule, applied to masterLevels2.
	/// </summary>
	static bool CheckBeatMasters2(MetaPlayer player)
	{
		bool passed = false;
		for(int i = 0; i < masterLevels2.Length; i++)
		{
			if(player.GetLevelCompletionStatus(masterLevels2[i]) == MetaPlayer.LEVEL_COMPLETE_AT_UNDER_PAR ||
				player.GetLevelCompletionStatus(masterLevels2[i]) == MetaPlayer.LEVEL_COMPLETE_OVER_PAR)
			{
				passed = true;
			}
			else
			{
				passed = false;
				break;
			}
		}
		
		return passed;
	}
	
	/// <summary>
	/// Needs strictly fewer moves than par; matching par does not count.
	/// </summary>
	static bool CheckLevelUnderPar(int actualMovesCount, int movesCountPar)
	{
		bool passed = false;
		if(actualMovesCount < movesCountPar)
		{
			passed = true;
		}
		
		return passed;
	}
	
	/// <summary>
	/// Called separately from the level-end checks; unlocks Use50Pins once the player's total pin
	/// count reaches 50.
	/// </summary>
	public static void CheckUsePinsAchievement(MetaPlayer player)
	{
		//USE PINS ACHIEVEMENT
		if(!AchievementManager.IsAchievementUnlocked(Achievement.Use50Pins))
		{
			if(CheckUsePins(player, 50))
			{
				Debug.Log("USE 50 PINS ACHIEVEMENT UNLOCKED");
				UnlockAchievement(Achievement.Use50Pins);
			}
		}
	}
	
	static bool CheckUsePins(MetaPlayer player, int numPins)
	{
		bool passed = false;
		if(player.GetTotalPinsUsed() >= numPins)
		{
			passed = true;
		}
		
		return passed;
	}
	
	/// <summary>
	/// Same pattern as CheckUsePinsAchievement, with a threshold of 75 nudged blocks.
	/// </summary>
	public static void CheckNudgeBlocksAchievement(MetaPlayer player)
	{
		//NUDGE BLOCKS ACHIEVEMENT
		if(!AchievementManager.IsAchievementUnlocked(Achievement.Nudge75Blocks))
		{
			if(CheckNudgeBlocksTotal(player, 75))
			{
				Debug.Log("NUDGED 75 BLOCKS ACHIEVEMENT UNLOCKED");
				UnlockAchievement(Achievement.Nudge75Blocks);
			}
		}
	}
	
	static bool CheckNudgeBlocksTotal(MetaPlayer player, int numBlocksNudged)
	{
		bool passed = false;
		if(player.GetTotalBlocksNudged() >= numBlocksNudged)
		{
			passed = true;
		}
		
		return passed;
	}
	
	/// <summary>
	/// Same pattern, with a threshold of 25 removed blocks.
	/// </summary>
	public static void CheckRemoveBlocksAchievement(MetaPlayer player)
	{
		//REMOVE BLOCKS ACHIEVEMENT
		if(!AchievementManager.IsAchievementUnlocked(Achievement.Remove25Blocks))
		{
			if(CheckRemoveBlocksTotal(player, 25))
			{
				Debug.Log("REMOVED 25 BLOCKS ACHIEVEMENT UNLOCKED");
				UnlockAchievement(Achievement.Remove25Blocks);
			}
		}
	}
	
	static bool CheckRemoveBlocksTotal(MetaPlayer player, int numRemovedBlocks)
	{
		bool passed = false;
		if(player.GetTotalBlocksRemoved() >= numRemovedBlocks)
		{
			passed = true;
		}
		
		return passed;
	}

	// Private

	private class AchievementData
	{
		public Achievement achievement;
		/// <summary>
		/// completed is the state confirmed by the platform, and pending is set while an unlock
		/// request is outstanding. Every method writes these fields under the lock on the table;
		/// IsAchievementUnlocked reads them without it.
		/// </summary>
		public bool completed;
		public bool pending;
		public System.DateTime unlockTime;

		public AchievementData()
		{
		}

		public AchievementData(Achievement achievement)
		{
			this.achievement = achievement;
		}
	}
}
