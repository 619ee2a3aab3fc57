// Stand-in for Unity's run-time services: Time, Input, Application, PlayerPrefs, Resources, Debug, Screen,
// assets (text is read from the Resources folder; textures, prefabs and clips are blank placeholders),
// Camera and Animator (they keep their values and do nothing else), and the editor attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float dt)
		{
			deltaTime = dt * timeScale;
			realtimeSinceStartup += dt;
			time += deltaTime;
		}
		internal static void Reset() { deltaTime = time = realtimeSinceStartup = 0f; timeScale = 1f; }
	}

	public enum KeyCode { Escape }

	public static class Input
	{
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		/// <summary>Host side: the key is down and up within the next frame.</summary>
		public static void Press(KeyCode key) { pressed.Add(key); }
		internal static void EndFrame() { pressed.Clear(); }
		public static bool GetKeyUp(KeyCode key) { return pressed.Contains(key); }
	}

	public static class Application
	{
		public static string persistentDataPath { get { Directory.CreateDirectory(Engine.persistentDataPath); return Engine.persistentDataPath; } }
		/// <summary>
		/// Only logs and sets a flag for the host to read; Unity closes the player here.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); Engine.quitRequested = true; }
		/// <summary>
		/// Only logs the address; Unity hands the URL to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> all
		{
			get
			{
				if (values == null)
				{
					values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) : null;
					values = values ?? new Dictionary<string, object>();
				}
				return values;
			}
		}
		internal static void Reload() { values = null; }
		/// <summary>
		/// Every set writes the whole JSON file straight away, whereas Unity keeps changes in
		/// memory until Save or quit.
		/// </summary>
		static void Set(string key, object value) { all[key] = value; Save(); }
		static T Get<T>(string key, T def) { return all.TryGetValue(key, out object v) ? (T)Convert.ChangeType(v, typeof(T)) : def; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int def = 0) { return Get(key, def); }
		public static string GetString(string key, string def = "") { return Get(key, def); }
		public static void Save() { File.WriteAllText(file, JsonConvert.SerializeObject(all)); }
	}

	public enum LogType { Error, Warning, Log, Exception }

	public static class Debug
	{
		public static event Action<LogType, string> onLog;
		public static bool toConsole = true;

		static void Write(LogType type, string text)
		{
			if (toConsole) Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			onLog?.Invoke(type, text);
		}
		public static void Log(object message) { Write(LogType.Log, message?.ToString() ?? "Null"); }
		public static void LogWarning(object message) { Write(LogType.Warning, message?.ToString()); }
		public static void LogError(object message) { Write(LogType.Error, message?.ToString()); }
		public static void LogException(Exception e) { Write(LogType.Exception, e.ToString()); }
	}

	public static class Screen
	{
		/// <summary>
		/// The size is a fixed default here; Unity reports the real screen size.
		/// </summary>
		public static int width { get; set; } = 1136;
		public static int height { get; set; } = 640;
	}

	public static class Resources
	{
		/// <summary>Loads a text file under the Resources folder as a TextAsset; other assets are blank placeholders.</summary>
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				string dir = Path.Combine(Engine.resourcesPath, Path.GetDirectoryName(path) ?? "");
				string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
				if (file != null) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
				if (type == typeof(TextAsset)) return null;
			}
			// Unity returns null for a path with no asset; this stub instead makes a blank object
			// of the asked type named after the path.
			return Placeholder(path, type);
		}
		internal static Object Placeholder(string path, Type type)
		{
			if (type == typeof(GameObject) || type == typeof(Object)) return new GameObject(path, true);
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = path;
			return o;
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	public class Texture2D : Object { }

	public class AudioClip : Object { }

	public class Camera : Behaviour { }

	public class Animator : Behaviour
	{
		public float speed { get; set; } = 1f;
		float playTime_;
		public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { playTime_ = Time.time - normalizedTime; }
		public void Rebind() { playTime_ = Time.time; }
		/// <summary>Every clip lasts 1 second: normalizedTime is the time since Play times speed.</summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo((Time.time - playTime_) * speed); }
	}

	public struct AnimatorStateInfo
	{
		public AnimatorStateInfo(float normalizedTime) { this.normalizedTime = normalizedTime; }
		public float normalizedTime { get; }
	}

	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
}
