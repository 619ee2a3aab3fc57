// Stand-in for Unity's run-time services: Time, Input, Application, PlayerPrefs, Resources, Debug, Screen,
// assets (text is read from the Resources folder; textures, prefabs and clips are blank placeholders),
// Camera and Animator (they keep their values and do nothing else), and the editor attributes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			unscaledTime += dt;
			time += deltaTime;
			frameCount++;
		}
		internal static void Reset() { deltaTime = unscaledDeltaTime = time = unscaledTime = 0f; frameCount = 0; timeScale = 1f; }
	}

	public enum KeyCode { None, Backspace, Tab, Return, Escape, Space, Menu, Home }

	public static class Input
	{
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		/// <summary>Host side: the key is down and up within the next frame.</summary>
		public static void Press(KeyCode key) { pressed.Add(key); }
		internal static void EndFrame() { pressed.Clear(); }
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return pressed.Contains(key); }
		public static bool GetKey(KeyCode key) { return pressed.Contains(key); }
	}

	public enum RuntimePlatform { LinuxPlayer, IPhonePlayer, Android, WindowsEditor, OSXEditor }

	public static class Application
	{
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string persistentDataPath { get { Directory.CreateDirectory(Engine.persistentDataPath); return Engine.persistentDataPath; } }
		public static string version { get { return "1.0"; } }
		public static void Quit() { Debug.Log("Application.Quit"); Engine.Quit(); }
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
		static void Set(string key, object value) { all[key] = value; Save(); }
		static T Get<T>(string key, T def) { return all.TryGetValue(key, out object v) ? (T)Convert.ChangeType(v, typeof(T)) : def; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int def = 0) { return Get(key, def); }
		public static float GetFloat(string key, float def = 0f) { return Get(key, def); }
		public static string GetString(string key, string def = "") { return Get(key, def); }
		public static bool HasKey(string key) { return all.ContainsKey(key); }
		public static void DeleteKey(string key) { all.Remove(key); Save(); }
		public static void DeleteAll() { all.Clear(); Save(); }
		public static void Save() { File.WriteAllText(file, JsonConvert.SerializeObject(all)); }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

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
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, message?.ToString()); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Write(LogType.Error, message?.ToString()); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception e) { Write(LogType.Exception, e.ToString()); }
		[Conditional("UNITY_ASSERTIONS")] public static void Assert(bool condition) { }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1136;
		public static int height { get; set; } = 640;
	}

	public static class Resources
	{
		/// <summary>Loads a text file under the Resources folder as a TextAsset; other assets are blank placeholders.</summary>
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				string dir = Path.Combine(Engine.resourcesPath, Path.GetDirectoryName(path) ?? "");
				string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
				if (file != null) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
				if (type == typeof(TextAsset)) return null;
			}
			return Placeholder(path, type);
		}
		internal static Object Placeholder(string path, Type type)
		{
			if (type == typeof(GameObject) || type == typeof(Object)) return new GameObject(path, true);
			if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(2, 2) { name = path };
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = path;
			return o;
		}
		public static void UnloadUnusedAssets() { }
		public static void UnloadAsset(Object o) { }
	}

	public class TextAsset : Object
	{
		public TextAsset() : this("") { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object { }

	public class AudioClip : Object
	{
		public float length { get { return 0f; } }
	}

	public class Camera : Behaviour
	{
		public static Camera main { get { return FindObjectOfType<Camera>(); } }
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public Color backgroundColor { get; set; }
		public Vector3 WorldToScreenPoint(Vector3 p) { return p; }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public float speed { get; set; } = 1f;
		public string currentState { get; private set; }
		float playTime_;
		public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { currentState = stateName; playTime_ = Time.time - normalizedTime; }
		public void Rebind() { playTime_ = Time.time; }
		/// <summary>Every clip lasts 1 second: normalizedTime is the time since Play times speed.</summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(currentState, (Time.time - playTime_) * speed); }
		public void SetTrigger(string name) { parameters[name] = true; }
		public void ResetTrigger(string name) { parameters.Remove(name); }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
	}

	public struct AnimatorStateInfo
	{
		readonly string name_;
		public AnimatorStateInfo(string name, float normalizedTime) { name_ = name; this.normalizedTime = normalizedTime; }
		public float normalizedTime { get; }
		public bool IsName(string name) { return name == name_; }
	}

	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
