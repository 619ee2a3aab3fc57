// Stand-in for the Unity player loop: one Step() per frame runs Start, Update, coroutines, Invoke, LateUpdate
// and pending Destroy calls. The host (stubs/UnityPlayer) and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		/// <summary>The folder Resources.Load reads.</summary>
		public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>The folder PlayerPrefs and Application.persistentDataPath use.</summary>
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "UnityPlayer");
		public static bool quitRequested;

		internal class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float time, repeat;
		}

		public static IEnumerable<GameObject> AllObjects()
		{
			var stack = new Stack<GameObject>(roots.AsEnumerable().Reverse());
			while (stack.Count > 0)
			{
				GameObject go = stack.Pop();
				if (go.destroyed) continue;
				yield return go;
				for (int i = go.transform.children.Count - 1; i >= 0; i--) stack.Push(go.transform.children[i].gameObject);
			}
		}

		public static IEnumerable<GameObject> rootObjects { get { return roots.Where(g => !g.destroyed).ToList(); } }

		/// <summary>
		/// Time moves by dt on each Step, 1/30 s by default, whereas Unity measures the real frame
		/// time.
		/// </summary>
		public static void Step(float dt = 1f / 30f)
		{
			Time.Advance(dt);
			List<MonoBehaviour> live = Behaviours();
			foreach (MonoBehaviour mb in live)
			{
				if (mb.started || !Runs(mb)) continue;
				mb.started = true;
				Invoke(mb, "Start", null, false);
			}
			foreach (MonoBehaviour mb in live) if (mb.started && Runs(mb)) Invoke(mb, "Update", null, false);
			foreach (Coroutine co in coroutines.ToArray()) Advance(co);
			coroutines.RemoveAll(c => c.done || c.stopped);
			foreach (InvokeEntry e in invokes.ToArray())
			{
				if (e.time > Time.time || !invokes.Contains(e)) continue;
				e.time += e.repeat;
				if (e.owner) Invoke(e.owner, e.method, null, false);
			}
			foreach (MonoBehaviour mb in Behaviours()) if (mb.started && Runs(mb)) Invoke(mb, "LateUpdate", null, false);
			foreach (Object o in pendingDestroy.ToArray()) DestroyNow(o);
			pendingDestroy.Clear();
			Input.EndFrame();
		}

		/// <summary>Destroys every object and clears the loop's state (used between tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in roots.ToArray()) DestroyNow(go);
			roots.Clear();
			pendingDestroy.Clear();
			coroutines.Clear();
			invokes.Clear();
			quitRequested = false;
			Time.Reset();
			PlayerPrefs.Reload();
		}

		static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.enabledSelf && mb.gameObject.activeInHierarchy; }

		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components) if (c is MonoBehaviour mb) list.Add(mb);
			}
			return list;
		}

		internal static void Awaken(Component c)
		{
			if (!(c is Behaviour b)) return;
			if (!b.awoken)
			{
				b.awoken = true;
				if (b is MonoBehaviour mb) Invoke(mb, "Awake", null, false);
			}
			if (b.enabledSelf && !b.destroyed && b.gameObject.activeInHierarchy && b is MonoBehaviour m) Invoke(m, "OnEnable", null, false);
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			var all = new List<GameObject>();
			Gather(go, all);
			foreach (GameObject g in all)
			{
				foreach (Component c in g.components.ToArray())
				{
					if (!(c is Behaviour b) || c.destroyed) continue;
					if (active) Awaken(b);
					else if (b.enabledSelf && b is MonoBehaviour mb)
					{
						Invoke(mb, "OnDisable", null, false);
						StopCoroutines(mb);
					}
				}
			}
		}

		static void Gather(GameObject go, List<GameObject> all)
		{
			if (!go.activeSelf) return;
			all.Add(go);
			foreach (Transform child in go.transform.children.ToArray()) Gather(child.gameObject, all);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) ActivationChanged(go, false);
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c);
				if (go.transform.parent_ != null) go.transform.parent_.children.Remove(go.transform);
				roots.Remove(go);
				go.destroyed = true;
			}
			else if (obj is Transform t) DestroyNow(t.gameObject);
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb && mb.enabledSelf && mb.gameObject.activeInHierarchy) Invoke(mb, "OnDisable", null, false);
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(mb);
				invokes.RemoveAll(i => i.owner == mb);
				if (mb.awoken) Invoke(mb, "OnDestroy", null, false);
			}
			c.destroyed = true;
		}

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			string key = type.FullName + "." + name + "/" + args;
			if (methods.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
			}
			methods[key] = m;
			return m;
		}

		/// <summary>Calls a message method by name, with the value if it takes one. Returns whether one was found.</summary>
		internal static bool Invoke(MonoBehaviour mb, string name, object value, bool withValue)
		{
			MethodInfo m = withValue ? FindMethod(mb.GetType(), name, 1) : null;
			object[] args = null;
			if (m != null) args = new[] { value };
			else m = FindMethod(mb.GetType(), name, 0);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(mb, args);
				if (result is IEnumerator routine && (name == "Start" || m.ReturnType == typeof(IEnumerator))) StartCoroutine(mb, routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines)
			{
				if (co.owner == owner) co.stopped = true;
			}
		}

		static void Advance(Coroutine co)
		{
			while (!co.done && !co.stopped)
			{
				if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.stopped = true; return; }
				object wait = co.waitFor;
				if (wait is WaitForSeconds)
				{
					if (co.until > Time.time) return;
				}
				else if (wait is Coroutine inner)
				{
					if (!inner.done && !inner.stopped) return;
				}
				co.waitFor = null;
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.stopped = true; return; }
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) co.done = true;
					continue;
				}
				object current = top.Current;
				// until is now plus the wait, and the check above resumes once Time.time reaches
				// it. A zero wait therefore continues within the same Step, where Unity resumes a
				// yield no sooner than the next frame.
				if (current is WaitForSeconds w) co.until = Time.time + w.seconds;
				if (current is Coroutine || current is WaitForSeconds) { co.waitFor = current; continue; }
				if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
				return;
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat });
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitFor;
		internal float until;
		internal bool done, stopped;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
