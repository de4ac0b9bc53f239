using UnityEngine;

/// <summary>
/// Saved values over PlayerPrefs; the callers store int and bool, both kept as int.
/// </summary>
public static class SaveManager
{
	public static T Get<T>(string key, T defaultValue)
	{
		return PlayerPrefs.HasKey(key) ? (T)System.Convert.ChangeType(PlayerPrefs.GetInt(key), typeof(T)) : defaultValue;
	}

	public static void Set<T>(string key, T value)
	{
		PlayerPrefs.SetInt(key, System.Convert.ToInt32(value));
	}

	/// <summary>
	/// With save set, writes the saved values out at once.
	/// </summary>
	public static void Set<T>(string key, T value, bool save)
	{
		Set(key, value);
		if (save)
		{
			PlayerPrefs.Save();
		}
	}
}
