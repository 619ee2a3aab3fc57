/*
 * Runs coroutines on one hidden runner object kept across scene loads. Optional tags let a
 * coroutine be stopped by name, and helpers run one-shot delayed actions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FC.UI
{
	public static class Coroutines
	{
		class Runner : MonoBehaviour
		{
		}

		static Runner runner_;
		static Dictionary<string, Coroutine> tagged_ = new Dictionary<string, Coroutine>();

		static Runner runner
		{
			get
			{
				if (runner_ == null)
				{
					GameObject go = new GameObject("Coroutines");
					UnityEngine.Object.DontDestroyOnLoad(go);
					runner_ = go.AddComponent<Runner>();
					// A recreated runner has lost its coroutines, so the old tags are dropped.
					tagged_.Clear();
				}
				return runner_;
			}
		}

		public static Coroutine Run(IEnumerator routine)
		{
			return runner.StartCoroutine(routine);
		}

		public static Coroutine Run(IEnumerator routine, string tag)
		{
			Coroutine c = Run(routine);
			// A reused tag is overwritten; its earlier coroutine keeps running but can no longer
			// be stopped by tag.
			tagged_[tag] = c;
			return c;
		}

		public static void Stop(string tag)
		{
			if (tagged_.TryGetValue(tag, out Coroutine c) && c != null) runner.StopCoroutine(c);
			tagged_.Remove(tag);
		}

		public static void NextFrame(System.Action action)
		{
			Run(Delay(null, action));
		}

		public static void SetTimeout(System.Action action, int ms)
		{
			// Example: 1500 ms waits 1.5 seconds of scaled game time.
			Run(Delay(new WaitForSeconds(ms / 1000f), action));
		}

		static IEnumerator Delay(object wait, System.Action action)
		{
			yield return wait;
			action();
		}
	}
}
