/*
 * Downloads named files over HTTP into a per-instance cache folder and later loads them as Unity
 * assets through coroutines that hand the result back in a Node. DownLoadOTA must have finished
 * before Load can use the cached file. Load turns plain text into a TextAsset and JSON view text
 * into a prefab kept under a hidden holder. Anything else falls back to Resources.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace FC
{
	public class Node<T>
	{
		/// <summary>
		/// Filled in by a coroutine, since an iterator cannot return a value to its caller.
		/// </summary>
		public T data;
	}
}

namespace FC.DownLoad
{
	// Over-the-air assets: fetched from config "otaUrl" + name into a cache folder under persistentDataPath.
	public class CoreOTA
	{
		static Dictionary<string, CoreOTA> instances_ = new Dictionary<string, CoreOTA>();
		static HttpClient http_ = new HttpClient();
		string name_;

		CoreOTA(string name)
		{
			name_ = name;
		}

		public static CoreOTA GetInstance(string name)
		{
			if (!instances_.TryGetValue(name, out CoreOTA ota)) instances_[name] = ota = new CoreOTA(name);
			return ota;
		}

		string CachePath(string name, string variant)
		{
			// Example: instance "main", name "shop" and variant "hd" give
			// persistentDataPath/OTA/main/shop.hd; an empty variant drops the suffix.
			return Path.Combine(Application.persistentDataPath, "OTA", name_, name + (string.IsNullOrEmpty(variant) ? "" : "." + variant));
		}

		public bool ExistBundle(string name, string variant)
		{
			return File.Exists(CachePath(name, variant));
		}

		public IEnumerator DownLoadOTA(string name, string variant)
		{
			string url = AppMgr.Instance.config.Value<string>("otaUrl") + name;
			// The task is polled once a frame, so the download does not block the main thread; on
			// failure nothing is written.
			Task<byte[]> task = http_.GetByteArrayAsync(url);
			while (!task.IsCompleted) yield return null;
			if (task.IsFaulted || task.IsCanceled)
			{
				Debug.LogError("OTA download failed: " + url + " " + task.Exception?.GetBaseException().Message);
				yield break;
			}
			string path = CachePath(name, variant);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, task.Result);
		}

		static GameObject prefabs_;

		// A cached view JSON is a prefab: its node tree, kept under an inactive holder like an asset.
		static GameObject Prefab(string name, string view)
		{
			// The holder is made once, inactive so its children neither show nor update, and is
			// kept across scene loads.
			if (prefabs_ == null)
			{
				prefabs_ = new GameObject("OTAPrefabs");
				prefabs_.SetActive(false);
				Object.DontDestroyOnLoad(prefabs_);
			}
			GameObject go = UI.ScreensManager.CreateNode(name, view).gameObject;
			go.transform.SetParent(prefabs_.transform, false);
			return go;
		}

		public IEnumerator Load<T>(string name, string variant, Node<T> result)
		{
			yield return null;
			string path = CachePath(name, variant);
			if (!File.Exists(path))
			{
				Debug.LogWarning("OTA not cached: " + name);
				yield break;
			}
			object asset;
			if (typeof(T) == typeof(TextAsset)) asset = new TextAsset(File.ReadAllText(path)) { name = name };
			else if (typeof(T) == typeof(GameObject) && File.ReadAllText(path).TrimStart().StartsWith("{")) asset = Prefab(name, File.ReadAllText(path));
			else asset = Resources.Load(name, typeof(T) == typeof(object) ? typeof(UnityEngine.Object) : typeof(T));
			if (asset is GameObject go && go.GetComponent<UI.UINode>() == null) go.AddComponent<UI.UINode>();
			// When the loaded asset is not a T, result.data keeps whatever value it had.
			if (asset is T t) result.data = t;
		}
	}
}
