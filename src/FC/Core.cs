/*
 * Provides the FC namespace's shared plumbing: its own delegate types, a string-keyed event
 * emitter, and thin wrappers over Unity logging, time, Resources loading and Newtonsoft JSON.
 * EventEmitter stores handlers as plain Delegates per event name. Emit calls a handler directly
 * when it is assignable to the matching FC.Action type, and falls back to reflection otherwise.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FC
{
	public delegate void Action();
	public delegate void Action<in T>(T arg);
	public delegate void Action<in T1, in T2>(T1 arg1, T2 arg2);
	public delegate void Action<in T1, in T2, in T3>(T1 arg1, T2 arg2, T3 arg3);
	public delegate T Function<out T>();

	public class EventEmitter
	{
		Dictionary<string, List<System.Delegate>> handlers_ = new Dictionary<string, List<System.Delegate>>();

		public void On(string evt, Action handler) { Add(evt, handler); }
		public void On<T>(string evt, Action<T> handler) { Add(evt, handler); }
		public void On<T1, T2>(string evt, Action<T1, T2> handler) { Add(evt, handler); }
		public void On<T1, T2, T3>(string evt, Action<T1, T2, T3> handler) { Add(evt, handler); }

		public void Off(string evt, Action handler) { Remove(evt, handler); }
		public void Off<T>(string evt, Action<T> handler) { Remove(evt, handler); }
		public void Off<T1, T2>(string evt, Action<T1, T2> handler) { Remove(evt, handler); }
		public void Off<T1, T2, T3>(string evt, Action<T1, T2, T3> handler) { Remove(evt, handler); }

		public void Emit(string evt)
		{
			foreach (System.Delegate h in Handlers(evt))
			{
				// Handlers of another delegate shape go through DynamicInvoke, which checks the
				// arguments against the handler's parameters at run time.
				if (h is Action f) f(); else Invoke(h);
			}
		}

		public void Emit<T>(string evt, T arg)
		{
			foreach (System.Delegate h in Handlers(evt))
			{
				if (h is Action<T> f) f(arg); else Invoke(h, arg);
			}
		}

		public void Emit<T1, T2>(string evt, T1 arg1, T2 arg2)
		{
			foreach (System.Delegate h in Handlers(evt))
			{
				if (h is Action<T1, T2> f) f(arg1, arg2); else Invoke(h, arg1, arg2);
			}
		}

		public void Emit<T1, T2, T3>(string evt, T1 arg1, T2 arg2, T3 arg3)
		{
			foreach (System.Delegate h in Handlers(evt))
			{
				if (h is Action<T1, T2, T3> f) f(arg1, arg2, arg3); else Invoke(h, arg1, arg2, arg3);
			}
		}

		public void Clear()
		{
			// Removes every handler of every event.
			handlers_.Clear();
		}

		void Add(string evt, System.Delegate handler)
		{
			// Null handlers are ignored. Duplicates are kept, so a handler added twice runs twice
			// and one Off removes one copy.
			if (handler == null) return;
			if (!handlers_.TryGetValue(evt, out List<System.Delegate> list))
			{
				handlers_[evt] = list = new List<System.Delegate>();
			}
			list.Add(handler);
		}

		void Remove(string evt, System.Delegate handler)
		{
			if (handlers_.TryGetValue(evt, out List<System.Delegate> list))
			{
				list.Remove(handler);
			}
		}

		System.Delegate[] Handlers(string evt)
		{
			// Emit iterates a copy, so handlers added or removed during an emit take effect on the
			// next one.
			return handlers_.TryGetValue(evt, out List<System.Delegate> list) ? list.ToArray() : new System.Delegate[0];
		}

		static void Invoke(System.Delegate h, params object[] args)
		{
			try
			{
				h.DynamicInvoke(args);
			}
			catch (TargetInvocationException e)
			{
				// Rethrows the handler's own exception with its original stack instead of the
				// reflection wrapper.
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}

	public static class Debug
	{
		public static void Log(string format, params object[] args)
		{
			// Formatting applies only when arguments are passed, so a bare message containing
			// braces is logged unchanged.
			UnityEngine.Debug.Log(args == null || args.Length == 0 ? format : string.Format(format, args));
		}
		public static void LogWarning(object message) { UnityEngine.Debug.LogWarning(message); }
		public static void LogError(object message) { UnityEngine.Debug.LogError(message); }
	}

	public static class Time
	{
		public static int Now
		{
			// Current UTC time as Unix seconds, truncated to int.
			get { return (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
		}

		public static float realtimeSinceStartup
		{
			get { return UnityEngine.Time.realtimeSinceStartup; }
		}
	}

	public static class JSON
	{
		public static T ParseObject<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}

		public static object ParseObject(string json)
		{
			return JToken.Parse(json);
		}

		public static string SerializeObject(object value)
		{
			return JsonConvert.SerializeObject(value);
		}
	}

	public static class Util
	{
		public static int ParseInt(object value, int def = 0)
		{
			// JValue wrappers are unwrapped first; other tokens such as JObject fail conversion
			// and return def.
			object v = value is JValue jv ? jv.Value : value;
			if (v == null) return def;
			// Strings parse strictly: "12" gives 12, and "abc" gives def.
			if (v is string s) return int.TryParse(s, out int r) ? r : def;
			try
			{
				// Numbers round to the nearest integer, so 3.7 gives 4; out-of-range or
				// unconvertible values return def.
				return System.Convert.ToInt32(v);
			}
			catch (System.Exception)
			{
				return def;
			}
		}

		public static void Parent(UnityEngine.GameObject parent, UnityEngine.GameObject child)
		{
			// worldPositionStays false keeps the child's local position, rotation and scale under
			// the new parent.
			child.transform.SetParent(parent.transform, false);
		}
	}

	public static class Assets
	{
		public static T Load<T>(string path) where T : UnityEngine.Object
		{
			return UnityEngine.Resources.Load<T>(path);
		}
	}
}
