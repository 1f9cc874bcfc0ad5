// Stand-in for UnityEngine.Application, Screen, SystemInfo, PlayerPrefs (in memory), Debug (console)
// and their enums (Unity engine). Platform and paths are set by the host; the default platform is a device
// player (Android), so the extraction/update code paths run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine {
	public enum RuntimePlatform {
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, WP8Player = 21
	}

	public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40 }

	public enum ScreenOrientation { Portrait = 1 }

	public static class Application {
		static readonly string baseDir = AppContext.BaseDirectory;
		/// <summary>
		/// Settable here and Android by default, unlike Unity, where platform is read-only and
		/// reports the platform that is running.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static string persistentDataPath { get; set; } = Path.Combine(baseDir, "PersistentData");
		public static string streamingAssetsPath { get; set; } = Path.Combine(baseDir, "StreamingAssets");
		public static string temporaryCachePath { get; set; } = Path.Combine(baseDir, "TemporaryCache");
		public static string dataPath { get; set; } = Path.Combine(baseDir, "Data");
		public static string version { get; set; } = "1.0";
		/// <summary>
		/// Any UI culture other than zh gives English here, unlike Unity, which reports the device
		/// language.
		/// </summary>
		public static SystemLanguage systemLanguage { get; set; } =
			CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh" ? SystemLanguage.ChineseSimplified : SystemLanguage.English;
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static readonly List<string> openedUrls = new List<string>();
		public static bool quitRequested { get; internal set; }

		public static void OpenURL(string url) {
			openedUrls.Add(url);
			Console.Out.WriteLine("Application.OpenURL: " + url);
		}

		/// <summary>
		/// Only sets quitRequested and prints, unlike Unity, where Quit closes the player; the
		/// caller keeps running after it returns.
		/// </summary>
		public static void Quit() {
			quitRequested = true;
			Console.Out.WriteLine("Application.Quit");
		}
	}

	public static class Screen {
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public sealed class SleepTimeout {
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo {
		public static string deviceModel => RuntimeInformation.OSDescription + " " + RuntimeInformation.OSArchitecture;
		public static string deviceName => Environment.MachineName;
	}

	public static class PlayerPrefs {
		static readonly Dictionary<string, int> values = new Dictionary<string, int>();
		public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out int v) ? v : defaultValue;
		public static void SetInt(string key, int value) => values[key] = value;
		public static void DeleteAll() => values.Clear();
	}

	public static class Debug {
		public static void Log(object message) => Console.Out.WriteLine(message?.ToString() ?? "Null");
		public static void LogWarning(object message) => Console.Out.WriteLine("[Warning] " + (message ?? "Null"));
		public static void LogError(object message) => Console.Out.WriteLine("[Error] " + (message ?? "Null"));
		public static void LogException(Exception exception) => Console.Out.WriteLine("[Error] " + exception);
	}
}
