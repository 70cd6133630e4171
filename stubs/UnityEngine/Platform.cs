// Stand-in for Unity's platform services (the engine is not here): application, screen, device, prefs file, resources, log, input, time, yields, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isEditor => false;
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Only records and prints the URL, unlike Unity, which hands it to the platform to open.
		/// </summary>
		public static void OpenURL(string url) { Engine.opened_urls.Add(url); Console.WriteLine("open url: " + url); }
		public static void Quit() => Engine.quit_requested = true;
		/// <summary>
		/// Only prints the name and writes no file, unlike Unity, which saves an image.
		/// </summary>
		public static void CaptureScreenshot(string filename) => Console.WriteLine("screenshot: " + filename);
	}

	public struct Resolution
	{
		public int width, height;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; } = true;
		public static Resolution currentResolution => new Resolution { width = width, height = height };
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
		internal static void Reset() => SetResolution(1280, 720, true);
	}

	public static class SystemInfo
	{
		public static bool supportsVibration => true;
		public static string deviceModel => "Stand-in device";
	}

	public static class QualitySettings
	{
		public static int level = 1;
		public static int GetQualityLevel() => level;
	}

	public static class PlayerPrefs
	{
		public static string file_path = "playerprefs.json";
		internal static bool loaded;
		class Data { public Dictionary<string, int> ints { get; set; } = new(); public Dictionary<string, string> strings { get; set; } = new(); }
		static Data data;

		static Data D
		{
			get
			{
				if (loaded) return data;
				loaded = true;
				data = File.Exists(file_path) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(file_path)) ?? new Data() : new Data();
				return data;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) => D.ints.TryGetValue(key, out int v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue = "") => D.strings.TryGetValue(key, out string v) ? v : defaultValue;
		public static void SetInt(string key, int value) { DeleteKey(key); D.ints[key] = value; }
		public static void SetString(string key, string value) { DeleteKey(key); D.strings[key] = value; }
		public static bool HasKey(string key) => D.ints.ContainsKey(key) || D.strings.ContainsKey(key);
		public static void DeleteKey(string key) { D.ints.Remove(key); D.strings.Remove(key); }
		public static void DeleteAll() { D.ints.Clear(); D.strings.Clear(); }
		public static void Save() => File.WriteAllText(file_path, JsonSerializer.Serialize(D, new JsonSerializerOptions { WriteIndented = true }));
	}

	public static class Resources
	{
		public static Object Load(string path) => Engine.LoadPrefab(path);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
		public static void LogException(Exception exception) => Console.Error.WriteLine("EXCEPTION: " + exception);
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, RightShift = 303, LeftShift = 304,
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		public static bool GetKey(KeyCode key) => Engine.keys.Contains(key);
		/// <summary>
		/// True for as long as the key is held, unlike Unity, where GetKeyDown is true only in the
		/// frame the key went down.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
		public static int touchCount => Engine.touch.HasValue ? 1 : 0;
		public static Touch GetTouch(int index) => index == 0 && Engine.touch is Touch t ? t : throw new ArgumentException("Index out of bounds.");
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup => (float)Engine.realtime;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class SpaceAttribute : Attribute { public readonly float height; public SpaceAttribute() : this(8f) { } public SpaceAttribute(float height) { this.height = height; } }
}
