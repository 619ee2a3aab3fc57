/*
 * Builds UI node trees from view JSON and keeps the list of shown screens ordered by layer.
 * Screens are loaded from Resources "UI/" and start inactive under a root kept across scenes.
 * PushScreen activates a screen and reorders siblings to match the list, and lookups search from
 * the top down.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace FC.UI
{
	public class ScreensManager
	{
		GameObject root_;
		List<UIScreen> shown_ = new List<UIScreen>();

		/// <summary>
		/// Destroyed screens are pruned each time the list is read.
		/// </summary>
		public IList<UIScreen> shown { get { shown_.RemoveAll(s => s == null); return shown_; } }

		Transform root
		{
			get
			{
				if (root_ == null)
				{
					root_ = new GameObject("UIRoot");
					UnityEngine.Object.DontDestroyOnLoad(root_);
				}
				return root_.transform;
			}
		}

		public UIScreen CreateScreen(string name)
		{
			TextAsset view = Resources.Load<TextAsset>("UI/" + name);
			if (view == null) Debug.LogError("view not found: UI/" + name);
			// A missing view still yields an empty screen, so callers always get one.
			JObject json = view != null ? JObject.Parse(view.text) : new JObject();
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.transform.SetParent(root, false);
			UIScreen screen = go.AddComponent(NodeType(json, typeof(UIScreen))) as UIScreen;
			BuildChildren(screen, json);
			return screen;
		}

		// A node tree from view text (an OTA prefab).
		public static UINode CreateNode(string name, string view)
		{
			JObject json = JObject.Parse(view);
			UINode node = new GameObject(name).AddComponent(NodeType(json, typeof(UINode))) as UINode;
			BuildChildren(node, json);
			return node;
		}

		public void PushScreen(UIScreen screen, int group)
		{
			shown_.Remove(screen);
			screen.layer = group;
			int at = shown_.Count;
			while (at > 0 && shown_[at - 1] != null && shown_[at - 1].layer > group) at--;
			// Inserted after every screen of the same or a lower layer. Example: layers 0, 0, 2
			// plus a new layer-1 screen give 0, 0, 1, 2.
			shown_.Insert(at, screen);
			screen.gameObject.SetActive(true);
			// Moves each shown screen to the end in list order, so transform order matches the
			// list.
			foreach (UIScreen s in shown) s.transform.SetAsLastSibling();
		}

		public void ClearScreenGroup(int group)
		{
			foreach (UIScreen s in new List<UIScreen>(shown))
			{
				if (s.layer == group) DestroyScreen(s);
			}
		}

		public void DestroyScreen(UIScreen screen)
		{
			if (screen == null) return;
			shown_.Remove(screen);
			screen.gameObject.SetActive(false);
			UnityEngine.Object.Destroy(screen.gameObject);
		}

		public UINode GetUINode(string id)
		{
			IList<UIScreen> list = shown;
			for (int i = list.Count - 1; i >= 0; i--)
			{
				// Inactive screens are skipped, and the first hit from the topmost screen down
				// wins.
				UINode node = list[i].gameObject.activeSelf ? list[i].GetUINode(id) : null;
				if (node != null) return node;
			}
			return null;
		}

		static System.Type NodeType(JObject json, System.Type def)
		{
			string name = (string)json["type"];
			if (string.IsNullOrEmpty(name)) return def;
			System.Reflection.Assembly asm = typeof(UINode).Assembly;
			// Tried as FC.UI.<type> first, then as a full name; a type that is unknown or not
			// derived from the default falls back to the default and logs an error.
			System.Type t = asm.GetType("FC.UI." + name) ?? asm.GetType(name);
			if (t == null || !def.IsAssignableFrom(t))
			{
				Debug.LogError("unknown node type " + name);
				return def;
			}
			return t;
		}

		static void BuildChildren(UINode node, JObject json)
		{
			JArray children = json["children"] as JArray;
			if (children != null)
			{
				foreach (JObject c in children)
				{
					GameObject go = new GameObject((string)c["name"] ?? "node");
					go.transform.SetParent(node.transform, false);
					BuildChildren(go.AddComponent(NodeType(c, typeof(UINode))) as UINode, c);
					// Deactivated only after its own subtree is built.
					if ((bool?)c["active"] == false) go.SetActive(false);
				}
			}
			JArray components = json["components"] as JArray;
			if (components != null)
			{
				foreach (JToken c in components)
				{
					// Component names are tried in FC.UI, then as full names, then in UnityEngine.
					System.Type t = typeof(UINode).Assembly.GetType("FC.UI." + c) ?? typeof(UINode).Assembly.GetType((string)c) ?? typeof(Component).Assembly.GetType("UnityEngine." + c);
					if (t != null) node.gameObject.AddComponent(t); else Debug.LogError("unknown component " + c);
				}
			}
			JToken value = json["value"];
			// Data is set last, after the children and components exist; a JValue is unwrapped to
			// its raw value.
			if (value != null) node.SetData(value is JValue v ? v.Value : value);
		}
	}
}
