/*
 * Models a tree of UI nodes on top of the Transform hierarchy: each node keeps its own position,
 * size, scale, colour, layer and data. Derived values such as frameLayer and framePosition add up
 * the values of the ancestors reached through parent. GetUINode resolves colon-separated paths of
 * names, with "name[i]" selecting the i-th item of a list node.
 */
using UnityEngine;

namespace FC.UI
{
	public class UINode : MonoBehaviour
	{
		/// <summary>
		/// Explicit parent; when it is unset, parent falls back to the nearest UINode above in the
		/// Transform hierarchy.
		/// </summary>
		UINode parent_;
		string id_;

		// the name, or for a list's item its place: the items a list clones share their name
		public string id { get { return id_ ?? gameObject.name; } set { id_ = value; } }
		public object data { get; protected set; }
		public bool click { get; set; } = true;
		public Vector2 position { get; set; }
		public Vector2 unifiedPosition { get; set; }
		public Vector2 size { get; set; }
		public Vector2 scaleSize { get; set; } = new Vector2(1f, 1f);
		public Color color { get; set; } = Color.white;
		public int layer { get; set; }
		public float rotation { get; set; }
		public UINode eventHandler { get; set; }

		public UINode parent
		{
			// Searching from transform.parent keeps GetComponentInParent from returning this node
			// itself.
			get { return parent_ != null ? parent_ : (transform.parent != null ? transform.parent.GetComponentInParent<UINode>() : null); }
			set { parent_ = value; }
		}

		public int frameLayer
		{
			// Example: layer 2 under a parent whose frameLayer is 10 gives 12.
			get { UINode p = parent; return (p != null ? p.frameLayer : 0) + layer; }
		}

		public Vector2 frameSize
		{
			get { return new Vector2(size.x * scaleSize.x, size.y * scaleSize.y); }
		}

		Vector2 framePosition
		{
			// Sums plain positions up the chain; scale and unifiedPosition play no part.
			get { UINode p = parent; return (p != null ? p.framePosition : Vector2.zero) + position; }
		}

		public virtual void SetData(object value)
		{
			data = value;
		}

		public void SetTargetSize(Vector2 target)
		{
			size = target;
		}

		public Vector3 UIToWorldPoint(Vector2 offset, Vector2 anchor)
		{
			Vector2 f = frameSize;
			// Example: anchor (0.5, 0.5) on a 100 x 40 frame adds (50, 20); the result has z 0.
			return framePosition + offset + new Vector2(f.x * anchor.x, f.y * anchor.y);
		}

		public Vector2 WorldToUIPoint(Vector3 world)
		{
			return (Vector2)world - framePosition;
		}

		public T GetUINode<T>(string name) where T : UINode
		{
			return GetUINode(name) as T;
		}

		public UINode GetUINode(string name)
		{
			UINode cur = this;
			// Example: "panel:list[1]:label" finds panel anywhere below this node, then the second
			// counted item of list, then label below that item.
			foreach (string part in name.Split(':'))
			{
				int b = part.IndexOf('[');
				cur = Find(cur.transform, b < 0 ? part : part.Substring(0, b));
				// The text between the brackets must parse as an int, or int.Parse throws.
				if (cur != null && b >= 0) cur = Item(cur, int.Parse(part.Substring(b + 1, part.IndexOf(']') - b - 1)));
				if (cur == null) return null;
			}
			return cur;
		}

		static UINode Find(Transform t, string name)
		{
			for (int i = 0; i < t.childCount; i++)
			{
				Transform c = t.GetChild(i);
				// A matching child without a UINode is searched through rather than returned; the
				// first match in depth-first child order wins.
				UINode node = c.name == name ? c.GetComponent<UINode>() : null;
				if (node == null) node = Find(c, name);
				if (node != null) return node;
			}
			return null;
		}

		static UINode Item(UINode list, int index)
		{
			for (int i = 0; i < list.transform.childCount; i++)
			{
				Transform c = list.transform.GetChild(i);
				UINode node = c.gameObject.activeSelf ? c.GetComponent<UINode>() : null;
				// Only active children that carry a UINode count toward index.
				if (node != null && index-- == 0) return node;
			}
			return null;
		}
	}

	public class UIScreen : UINode
	{
		public static class Layer
		{
			public const int MAIN = UIGroup.Screen;
			public const int DIALOG = UIGroup.Dialog;
		}
	}

	public class UIWidget : UINode
	{
	}

	public class UILabel : UIWidget
	{
		public string text { get; set; } = string.Empty;

		public override void SetData(object value)
		{
			base.SetData(value);
			text = value != null ? value.ToString() : string.Empty;
		}
	}

	public class UIProgressBar : UIWidget
	{
		public float progress { get; private set; }

		public void SetProgress(float value)
		{
			SetData(value);
		}

		public override void SetData(object value)
		{
			base.SetData(value);
			progress = value != null ? System.Convert.ToSingle(value) : 0f;
		}
	}

	public class UIReference : UINode
	{
		UINode refObject_;

		public UINode refObject
		{
			get
			{
				if (refObject_ == null && transform.childCount > 0) refObject_ = transform.GetChild(0).GetComponent<UINode>();
				// A UINode that is found gets cached; otherwise the node stands for itself and the
				// lookup repeats on the next read.
				return refObject_ != null ? refObject_ : this;
			}
			set { refObject_ = value; }
		}
	}

	public static class UIGroup
	{
		public const int Background = 0;
		public const int Screen = 10;
		public const int PopUp = 15;
		public const int Dialog = 17;
		public const int Notification = 18;
		public const int Loading = 25;
		public const int LoadingScreen = 30;
	}

	public static class UILayers
	{
		public const int Screen = UIGroup.Screen;
		public const int PopUp = UIGroup.PopUp;
	}

	public class UITextureAdapter : MonoBehaviour
	{
		public UIWidget widget { get; set; }

		public void Applay()
		{
			if (widget != null) widget.size = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
		}
	}
}
