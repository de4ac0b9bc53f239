// Stand-in for the Unity engine (UnityEngine): its value types, device, settings and asset members that the
// game's scripts call; not Unity's code. The host (example, tests) may set the device's members.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

		public Vector3 normalized
		{
			get
			{
				float length = magnitude;
				return length > 1E-05f ? new Vector3(x / length, y / length, z / length) : zero;
			}
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public static Quaternion identity { get { return new Quaternion { w = 1f }; } }

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 unit = axis.normalized;
			double half = angle * Math.PI / 360.0;
			float sin = (float)Math.Sin(half);
			return new Quaternion { x = unit.x * sin, y = unit.y * sin, z = unit.z * sin, w = (float)Math.Cos(half) };
		}
	}

	public static class Mathf
	{
		public const float Rad2Deg = (float)(180.0 / Math.PI);

		public static int Max(int a, int b) { return Math.Max(a, b); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			a = 1f;
		}
	}

	public class Texture : Object
	{
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			// Any name gives a new Shader here; Unity gives null for a shader it cannot find.
			return new Shader { name = name };
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;

		public Material(Shader shader)
		{
			this.shader = shader;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public static class Screen
	{
		public static bool showCursor { get; set; } = true;
		public static bool fullScreen { get; set; } = true;
	}

	public enum RuntimePlatform
	{
		/// <summary>
		/// Only five platforms, numbered from 0 in this order; Unity has more, with other numbers.
		/// </summary>
		WindowsPlayer, OSXPlayer, LinuxPlayer, IPhonePlayer, Android
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Settable here and "PC" until set; in Unity it is read-only and names the device.
		/// </summary>
		public static string deviceModel { get; set; } = "PC";
	}

	public static class Application
	{
		private static string dataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");

		/// <summary>
		/// Settable here so the host can pose as a device; in Unity, platform, systemLanguage and
		/// persistentDataPath are read-only.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage { get; set; } = MachineLanguage();

		// Setting it is a new run on that folder: PlayerPrefs are read again from what was saved there.
		public static string persistentDataPath
		{
			get { return dataPath; }
			set { dataPath = value; PlayerPrefs.values = null; }
		}

		// No scene is written: the level asked for is logged.
		public static void LoadLevelAdditive(string name)
		{
			Debug.Log("LoadLevelAdditive: " + name);
		}

		public static void Quit()
		{
			// Sends OnApplicationQuit and saves, but the process keeps running afterwards, unlike
			// a Unity player, which then closes.
			Host.Send(Host.Behaviours(), "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		// The language of the machine's locale, by its English name ("Chinese (Simplified)" gives Chinese).
		private static SystemLanguage MachineLanguage()
		{
			CultureInfo culture = CultureInfo.CurrentUICulture;
			SystemLanguage language;
			string name = (culture.IsNeutralCulture ? culture : culture.Parent).EnglishName.Split(' ')[0];
			return Enum.TryParse(name, out language) ? language : SystemLanguage.Unknown;
		}
	}

	// Kept in memory; Save writes them to a file under persistentDataPath, which the next run reads back.
	public static class PlayerPrefs
	{
		internal static Dictionary<string, int> values;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		private static Dictionary<string, int> Values
		{
			get
			{
				if (values == null)
				{
					values = File.Exists(FilePath)
						? File.ReadAllLines(FilePath).Select(line => line.Split('\t')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
						: new Dictionary<string, int>();
				}
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static int GetInt(string key) { return HasKey(key) ? Values[key] : 0; }
		public static void SetInt(string key, int value) { Values[key] = value; }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, Values.Select(pair => pair.Key + "\t" + pair.Value));
		}
	}

	// Loads from the Resources folder beside the build: a Texture for an image, a TextAsset for text.
	public static class Resources
	{
		public static Object Load(string path)
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			if (file == null)
			{
				return null;
			}
			// Only .png becomes a Texture, with no pixels. Any other file, images included, comes
			// back as a TextAsset, where Unity would load other image types as textures too.
			if (Path.GetExtension(file) == ".png")
			{
				return new Texture { name = Path.GetFileName(path) };
			}
			return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
		}
	}

	// Reads the layer names from the project's layer settings, ProjectSettings/TagManager.asset beside the build.
	public struct LayerMask
	{
		private static string[] layers;

		private static string[] Layers
		{
			get
			{
				if (layers == null)
				{
					string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"));
					layers = lines.SkipWhile(line => line.Trim() != "layers:").Skip(1)
						.TakeWhile(line => line.TrimStart().StartsWith("-"))
						.Select(line => line.TrimStart().Substring(1).Trim()).ToArray();
				}
				return layers;
			}
		}

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(Layers, layerName);
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string layerName in layerNames)
			{
				int layer = NameToLayer(layerName);
				if (layer >= 0)
				{
					mask |= 1 << layer;
				}
			}
			return mask;
		}
	}
}
