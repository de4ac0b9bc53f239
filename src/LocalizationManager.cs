using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The string table in Resources/Strings: a header of language names, then a key and its text in each
/// language a line, tab separated. English is always there.
/// </summary>
public static class LocalizationManager
{
	private static string[] languages;
	private static Dictionary<string, string[]> strings;

	public static string CurrentLanguage
	{
		get { return Application.systemLanguage.ToString(); }
	}

	public static bool NeedsLocalization(string text)
	{
		return GetStrings().ContainsKey(text);
	}

	/// <summary>
	/// The text in the current language, else in English.
	/// </summary>
	public static string GetString(string key)
	{
		string[] texts = GetStrings()[key];
		int column = System.Array.IndexOf(languages, CurrentLanguage);
		if (column > 0 && column < texts.Length && texts[column].Length > 0)
		{
			return texts[column];
		}
		return texts[System.Array.IndexOf(languages, SystemLanguage.English.ToString())];
	}

	private static Dictionary<string, string[]> GetStrings()
	{
		if (strings == null)
		{
			string[] lines = (Resources.Load("Strings") as TextAsset).text.Split('\n');
			languages = lines[0].TrimEnd('\r').Split('\t');
			strings = new Dictionary<string, string[]>();
			for (int i = 1; i < lines.Length; ++i)
			{
				string[] texts = lines[i].TrimEnd('\r').Split('\t');
				if (texts.Length > 1)
				{
					strings[texts[0]] = texts;
				}
			}
		}
		return strings;
	}
}
