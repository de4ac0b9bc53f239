// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms) as its local platform
// behaves where no platform service is: not Unity's code. Sign-in succeeds; reported achievements are kept in
// memory (completed at 100, with the report's date) and LoadAchievements hands them back.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; }
		bool completed { get; }
		DateTime lastReportedDate { get; }
	}

	public class LocalUser
	{
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			callback(true);
		}
	}

	internal class LocalAchievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
		public bool completed { get { return percentCompleted >= 100.0; } }
		public DateTime lastReportedDate { get; set; }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		private static readonly Dictionary<string, LocalAchievement> achievements = new Dictionary<string, LocalAchievement>();

		public static LocalUser localUser { get; } = new LocalUser();

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			callback(new List<IAchievement>(achievements.Values).ToArray());
		}

		// Fails while the local user is not signed in.
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (localUser.authenticated)
			{
				achievements[achievementID] = new LocalAchievement { id = achievementID, percentCompleted = progress, lastReportedDate = DateTime.Now };
			}
			callback(localUser.authenticated);
		}
	}
}
