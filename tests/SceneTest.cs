using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a new run: an empty scene, a saved-data folder of its own, English, no achievement unlocked, no
/// unlock listener and empty level arrays. What the scripts log is kept in log.
/// </summary>
public abstract class SceneTest : System.IDisposable
{
	protected readonly StringWriter log = new StringWriter();
	private readonly TextWriter console = System.Console.Out;

	protected SceneTest()
	{
		System.Console.SetOut(log);
		Host.Clear();
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
		Application.systemLanguage = SystemLanguage.English;
		typeof(AchievementManager).GetField("onUnlockAchievement", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		Social.localUser.Authenticate(success => { });
		foreach (Achievement achievement in System.Enum.GetValues(typeof(Achievement)))
		{
			AchievementManager.AchievementUnlockComplete(achievement, false, default(System.DateTime), false);
			Social.ReportProgress(achievement.ToString(), 0.0, success => { });
		}
		Social.LoadAchievements(AchievementManager.LoadAchievements);
		AchievementManager.SetBasicLevelArray(new string[0]);
		AchievementManager.SetMasterLevelArray(new string[0]);
		AchievementManager.SetMaster2LevelArray(new string[0]);
	}

	public void Dispose()
	{
		System.Console.SetOut(console);
	}

	// Loads the main scene and runs its first frame.
	protected static MetaManager Start()
	{
		MetaManager metaManager = MainScene.Build();
		Host.Frame(1f / 60f);
		return metaManager;
	}

	protected static void Frames(int count, float deltaTime)
	{
		for (int i = 0; i < count; ++i)
		{
			Host.Frame(deltaTime);
		}
	}

	protected static T Find<T>() where T : Component
	{
		return (T)Object.FindObjectOfType(typeof(T));
	}
}
