// Stand-in for the Unity player: the host that starts the game's AppMgr, runs frames at 30 a second and takes
// commands (wait, click, type, key, dump, call, send, quit) from standard input or a script. Tests use it as well.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace UnityPlayer
{
	public static class Player
	{
		/// <summary>
		/// Wait and every input command pass this fixed step to Engine.Step, so each frame here
		/// advances exactly 1/30 s. In the Unity player, frame time varies with load and
		/// Application.targetFrameRate.
		/// </summary>
		public const float FrameTime = 1f / 30f;
		/// <summary>Whether frames are paced in real time (the host) or run at once (tests).</summary>
		public static bool paced = true;
		static readonly string[] shown = { "text", "value", "spriteName", "isChecked", "progress", "data" };

		public static GameObject Start()
		{
			var go = new GameObject("AppMgr");
			go.AddComponent<AppMgr>();
			return go;
		}

		public static void Wait(float seconds)
		{
			var clock = Stopwatch.StartNew();
			for (int frame = 1; frame * FrameTime <= seconds + 1e-4f && !Engine.quitRequested; frame++)
			{
				Engine.Step(FrameTime);
				int ahead = (int)(frame * FrameTime * 1000 - clock.ElapsedMilliseconds);
				if (paced && ahead > 0) System.Threading.Thread.Sleep(ahead);
			}
		}

		/// <summary>The active GameObject called NAME: a path a/b/c (each part an ancestor of the next) or NAME[i].</summary>
		public static GameObject Find(string name)
		{
			int index = 0;
			int bracket = name.LastIndexOf('[');
			if (bracket > 0 && name.EndsWith("]"))
			{
				index = int.Parse(name.Substring(bracket + 1, name.Length - bracket - 2));
				name = name.Substring(0, bracket);
			}
			string[] parts = name.Split('/');
			return Engine.AllObjects().Where(go => go.activeInHierarchy && Matches(go.transform, parts, parts.Length - 1)).Skip(index).FirstOrDefault();
		}

		static bool Matches(Transform t, string[] parts, int i)
		{
			if (t.name != parts[i]) return false;
			for (t = t.parent; i > 0 && t != null; t = t.parent)
			{
				if (t.name == parts[i - 1]) i--;
			}
			return i == 0;
		}

		static GameObject Require(string name)
		{
			GameObject go = Find(name);
			if (go == null) throw new ArgumentException("no active GameObject called " + name);
			return go;
		}

		public static void Click(string name)
		{
			Require(name).SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}

		public static void Type(string name, string text)
		{
			GameObject go = Require(name);
			foreach (Component c in go.GetComponents<Component>())
			{
				PropertyInfo p = c.GetType().GetProperty("value");
				if (p != null && p.PropertyType == typeof(string) && p.CanWrite) p.SetValue(c, text);
			}
			go.SendMessage("OnSubmit", SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>The active tree, one line per GameObject, with what its nodes show.</summary>
		public static string Dump(string name = null)
		{
			var sb = new StringBuilder();
			IEnumerable<GameObject> roots = name == null ? Engine.rootObjects : new[] { Require(name) };
			foreach (GameObject go in roots) Dump(go, 0, sb);
			return sb.ToString();
		}

		static void Dump(GameObject go, int depth, StringBuilder sb)
		{
			if (!go.activeInHierarchy) return;
			sb.Append(' ', depth * 2).Append(go.name);
			foreach (Component c in go.GetComponents<Component>())
			{
				if (c is Transform) continue;
				sb.Append(" [").Append(c.GetType().Name).Append(']');
				foreach (string member in shown)
				{
					object value = Read(c, member);
					if (value != null && !(value is string s && s.Length == 0)) sb.Append(' ').Append(member).Append('=').Append(Format(value));
					if (value != null) break;
				}
			}
			sb.Append('\n');
			foreach (Transform child in go.transform) Dump(child.gameObject, depth + 1, sb);
		}

		static object Read(object o, string member)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
			PropertyInfo p = o.GetType().GetProperty(member, flags);
			if (p != null && p.CanRead && p.GetIndexParameters().Length == 0) return p.GetValue(o);
			FieldInfo f = o.GetType().GetField(member, flags);
			return f?.GetValue(o);
		}

		static string Format(object value)
		{
			string s = value is float f ? f.ToString("0.###", CultureInfo.InvariantCulture) : System.Convert.ToString(value, CultureInfo.InvariantCulture);
			s = s.Replace("\r", "").Replace("\n", " ");
			return s.Length > 120 ? s.Substring(0, 117) + "..." : s;
		}

		/// <summary>Calls a static member chain Type.Member[.Member]; a property or field given an argument is set.</summary>
		public static object Call(string chain, params string[] args)
		{
			string[] parts = chain.Split('.');
			int used = parts.Length;
			System.Type type = null;
			for (; used > 0 && type == null; used--) type = FindType(string.Join(".", parts, 0, used));
			if (type == null) throw new ArgumentException("no type in " + chain);
			used++;
			object target = null;
			for (int i = used; i < parts.Length; i++)
			{
				bool last = i == parts.Length - 1;
				System.Type t = target?.GetType() ?? type;
				BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | (target == null ? BindingFlags.Static : BindingFlags.Instance) | BindingFlags.FlattenHierarchy;
				PropertyInfo p = t.GetProperty(parts[i], flags);
				FieldInfo f = p == null ? t.GetField(parts[i], flags) : null;
				if (p != null || f != null)
				{
					System.Type vt = p?.PropertyType ?? f.FieldType;
					if (last && args.Length > 0)
					{
						object v = Convert(args[0], vt);
						if (p != null) p.SetValue(target, v); else f.SetValue(target, v);
						return v;
					}
					target = p != null ? p.GetValue(target) : f.GetValue(target);
				}
				else
				{
					MethodInfo m = t.GetMethods(flags).Where(x => x.Name == parts[i]).OrderBy(x => Math.Abs(x.GetParameters().Length - (last ? args.Length : 0))).FirstOrDefault();
					if (m == null) throw new ArgumentException("no member " + parts[i] + " in " + t.Name);
					target = m.Invoke(target, Arguments(m, last ? args : new string[0]));
				}
				if (target == null && !last) throw new ArgumentException(parts[i] + " is null");
			}
			return target;
		}

		static object[] Arguments(MethodInfo m, string[] args)
		{
			ParameterInfo[] ps = m.GetParameters();
			var values = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				if (ps[i].IsDefined(typeof(ParamArrayAttribute)))
				{
					System.Type et = ps[i].ParameterType.GetElementType();
					string[] rest = args.Skip(i).ToArray();
					Array arr = Array.CreateInstance(et, rest.Length);
					for (int j = 0; j < rest.Length; j++) arr.SetValue(Convert(rest[j], et), j);
					values[i] = arr;
				}
				else if (i < args.Length) values[i] = Convert(args[i], ps[i].ParameterType);
				else if (ps[i].HasDefaultValue) values[i] = ps[i].DefaultValue;
				else throw new ArgumentException(m.Name + " needs " + ps.Length + " arguments");
			}
			return values;
		}

		static object Convert(string s, System.Type t)
		{
			if (t == typeof(string) || t == typeof(object)) return s == "null" ? null : s;
			if (t.IsEnum) return Enum.Parse(t, s, true);
			ConstructorInfo made = t.GetConstructor(new[] { typeof(string) });
			if (made != null) return made.Invoke(new object[] { s });
			return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
		}

		static System.Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				System.Type t = a.GetType(name);
				if (t != null) return t;
			}
			return null;
		}

		/// <summary>Runs one command line. Returns false on quit.</summary>
		public static bool Execute(string line)
		{
			List<string> words = Split(line);
			if (words.Count == 0 || words[0].StartsWith("#")) return true;
			string rest(int i) => string.Join(" ", words.Skip(i));
			try
			{
				switch (words[0])
				{
					case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
					case "click": Click(words[1]); Engine.Step(FrameTime); break;
					case "type": Type(words[1], rest(2)); Engine.Step(FrameTime); break;
					case "key": Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); Engine.Step(FrameTime); break;
					case "dump": Console.Write(Dump(words.Count > 1 ? words[1] : null)); break;
					case "call": Console.WriteLine("=> " + Format(Call(words[1], words.Skip(2).ToArray()) ?? "null")); break;
					case "send": Require(words[1]).SendMessage(words[2], words.Count > 3 ? rest(3) : null); Engine.Step(FrameTime); break;
					case "quit": return false;
					default: Console.WriteLine("unknown command: " + words[0]); break;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + (e is TargetInvocationException t ? t.InnerException : e).Message);
			}
			return !Engine.quitRequested;
		}

		static List<string> Split(string line)
		{
			var words = new List<string>();
			var sb = new StringBuilder();
			bool quoted = false, any = false;
			foreach (char ch in line.Trim())
			{
				if (ch == '"') { quoted = !quoted; any = true; }
				else if (ch == ' ' && !quoted) { if (any) words.Add(sb.ToString()); sb.Clear(); any = false; }
				else { sb.Append(ch); any = true; }
			}
			if (any) words.Add(sb.ToString());
			return words;
		}
	}
}
