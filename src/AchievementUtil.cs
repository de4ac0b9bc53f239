using UnityEngine;

/// <summary>
/// Reads an achievement's state from AchievementManager, and its strings and icon from the resources.
/// </summary>
public static class AchievementUtil
{
	public static bool IsUnlocked(Achievement achievement)
	{
		return AchievementManager.IsAchievementUnlocked(achievement);
	}

	public static System.DateTime GetUnlockedTime(Achievement achievement)
	{
		System.DateTime unlockTime;
		AchievementManager.IsAchievementUnlocked(achievement, out unlockTime);
		return unlockTime;
	}

	public static string GetLocalizedName(Achievement achievement)
	{
		return LocalizationManager.GetString("achievement." + achievement + ".name");
	}

	public static string GetLocalizedDescription(Achievement achievement)
	{
		return LocalizationManager.GetString("achievement." + achievement + ".description");
	}

	public static Texture GetIcon(Achievement achievement)
	{
		return Resources.Load("Achievements/" + achievement) as Texture;
	}

	/// <summary>
	/// The platform id is the enum name; any other id gives false.
	/// </summary>
	public static bool TryGet(string id, out Achievement achievement)
	{
		achievement = default(Achievement);
		if (!System.Enum.IsDefined(typeof(Achievement), id))
		{
			return false;
		}
		achievement = (Achievement)System.Enum.Parse(typeof(Achievement), id);
		return true;
	}
}
