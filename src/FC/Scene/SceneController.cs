/*
 * Load destroys any scene already loaded under the same name and registers the new one. It then
 * waits a frame before handing the scene to onStart. The camera and mount points are created on
 * first request as children of the scene object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FC.Scene
{
	// An engine scene stands in as one object: a camera, mount points made on request, animations that only take time.
	public class SceneController : MonoBehaviour
	{
		static Dictionary<string, SceneController> loaded_ = new Dictionary<string, SceneController>();
		Camera camera_;

		public Camera camera
		{
			get
			{
				if (camera_ == null)
				{
					GameObject go = new GameObject("Camera");
					go.transform.SetParent(transform, false);
					camera_ = go.AddComponent<Camera>();
				}
				return camera_;
			}
		}

		public GameObject GetMountPoint(string name)
		{
			Transform t = transform.Find(name);
			if (t != null) return t.gameObject;
			GameObject go = new GameObject(name);
			go.transform.SetParent(transform, false);
			return go;
		}

		public IEnumerator PlayAnimation(string clip, float startTime = 0f, Action onEnd = null, float endTime = 1f)
		{
			// With the defaults the wait is 1 s; a negative span waits 0 s.
			yield return new WaitForSeconds(Mathf.Max(0f, endTime - startTime));
			if (onEnd != null) onEnd();
		}

		public static IEnumerator Load(string name, Action<SceneController> onStart)
		{
			Unload(name);
			GameObject go = new GameObject(name);
			SceneController sc = go.AddComponent<SceneController>();
			loaded_[name] = sc;
			// Reading the property is what creates the camera before onStart runs.
			_ = sc.camera;
			yield return null;
			// If the scene was unloaded during the frame, the destroyed component compares equal
			// to null and onStart is skipped.
			if (sc != null && onStart != null) onStart(sc);
		}

		public static void Unload(string name)
		{
			if (loaded_.TryGetValue(name, out SceneController sc) && sc != null) Destroy(sc.gameObject);
			loaded_.Remove(name);
		}
	}

	public class ScreenLayerSwing : MonoBehaviour
	{
	}
}
