using UnityEngine;

/// <summary>
/// Signs the player in, loads the platform's achievements, and finishes each unlock that AchievementManager
/// hands on by reporting it to the platform.
/// </summary>
public class SocialManager : MonoBehaviour
{
	void Start()
	{
		AchievementManager.onUnlockAchievement += OnUnlockAchievement;
		Social.localUser.Authenticate(OnAuthenticated);
	}

	void OnDestroy()
	{
		AchievementManager.onUnlockAchievement -= OnUnlockAchievement;
	}

	void OnAuthenticated(bool success)
	{
		if (success)
		{
			Social.LoadAchievements(AchievementManager.LoadAchievements);
		}
	}

	void OnUnlockAchievement(Achievement achievement)
	{
		// The pop-up, where there is one, already shows the unlock.
		Social.ReportProgress(achievement.ToString(), 100.0, success =>
			AchievementManager.AchievementUnlockComplete(achievement, success, System.DateTime.Now, false));
	}
}
