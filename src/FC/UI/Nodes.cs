/*
 * Concrete UI node types built from view JSON. Most are thin markers over UINode or UIWidget. The
 * ones with behaviour keep it in SetData, Update or a click handler. Checkboxes act as radio
 * buttons among sibling checkboxes, inputs filter their text, and timers count down in real time.
 * Grids clone a template child per item and bind list links, and a print writer feeds text into
 * its node a little at a time.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace FC.UI
{
	public delegate void OnTimerEnd_();

	public static class UIMath
	{
		public static readonly Vector2 Center = new Vector2(0.5f, 0.5f);
	}

	public class UIPanel : UINode
	{
	}

	public class UIAnimation : UINode
	{
	}

	public class UISprite : UIWidget
	{
		public string spriteName { get; set; }

		public override void SetData(object value)
		{
			base.SetData(value);
			// Any value is shown by its string form; null clears the name.
			spriteName = value != null ? value.ToString() : null;
		}
	}

	public class UISpriteAtlas : UISprite
	{
	}

	public class UISpriteAtlasGroup : UISpriteAtlas
	{
	}

	public class UISpriteSliced : UISprite
	{
	}

	public class UISliceData
	{
	}

	// The look (slice data) is not drawn, so only lockDisable is kept.
	public class UIButtonSliced : UISpriteSliced
	{
		public UISliceData normalSliceData { get; set; }
		public UISliceData pressSliceData { get; set; }
		public UISliceData disableSliceData { get; set; }
		public UISliceData slicedData { get; set; }
		public bool lockDisable { get; set; }

		public void SetChecked(bool check)
		{
		}
	}

	public class UICheckBox : UIWidget
	{
		public bool isChecked { get; set; }

		void OnClick()
		{
			if (!click) return;
			bool radio = false;
			// Every other checkbox under the same parent is cleared.
			foreach (Transform t in transform.parent)
			{
				UICheckBox other = t.GetComponent<UICheckBox>();
				if (other == null || other == this) continue;
				other.isChecked = false;
				radio = true;
			}
			// With a sibling checkbox present, this one always ends checked; on its own it
			// toggles.
			isChecked = radio || !isChecked;
		}
	}

	public class UIInput : UILabel
	{
		public delegate char Validator(string text, int charIndex, char addedChar);

		public Validator onValidate;

		public string value
		{
			get { return text; }
			set
			{
				string s = value ?? string.Empty;
				if (onValidate != null)
				{
					System.Text.StringBuilder sb = new System.Text.StringBuilder();
					foreach (char c in s)
					{
						char r = onValidate(sb.ToString(), sb.Length, c);
						// The validator returns char.MinValue to drop a character; it sees the
						// text accepted so far and the index the character would take.
						if (r != char.MinValue) sb.Append(r);
					}
					s = sb.ToString();
				}
				text = s;
			}
		}
	}

	public class UITimer : UILabel
	{
		float end_ = -1f;

		public OnTimerEnd_ timeEndEvent;

		public override void SetData(object value)
		{
			// New data stops any running countdown.
			end_ = -1f;
			base.SetData(value);
		}

		public void SetTimer(int seconds)
		{
			end_ = UnityEngine.Time.realtimeSinceStartup + seconds;
			SetTimerText(seconds);
		}

		public void SetTimerText(int seconds)
		{
			// Example: 3725 seconds shows "01:02:05".
			text = string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
		}

		void Update()
		{
			if (end_ < 0f) return;
			// Rounded up, so the display reads 1 until the last fraction of a second is gone; the
			// end event fires once, when left reaches 0 or below.
			int left = Mathf.CeilToInt(end_ - UnityEngine.Time.realtimeSinceStartup);
			SetTimerText(Mathf.Max(0, left));
			if (left > 0) return;
			end_ = -1f;
			if (timeEndEvent != null) timeEndEvent();
		}
	}

	// A list node: its first child is the item template; it shows count clones of it (SetData: an int or a collection).
	public class UIGrid : UIWidget
	{
		GameObject template_;
		List<UINode> items_ = new List<UINode>();

		public int count
		{
			get { items_.RemoveAll(i => i == null); return items_.Count; }
			set { SetCount(value); }
		}

		public override void SetData(object value)
		{
			base.SetData(value);
			// A JValue is unwrapped; a collection gives its element count, and anything else goes
			// to Util.ParseInt.
			object v = value is JValue jv ? jv.Value : value;
			SetCount(v is ICollection c ? c.Count : Util.ParseInt(v));
		}

		void SetCount(int n)
		{
			if (template_ == null)
			{
				if (transform.childCount == 0)
				{
					if (n > 0) Debug.LogError("list node without item template: " + name);
					return;
				}
				template_ = transform.GetChild(0).gameObject;
				// The template stays inactive, so it is never shown as an item itself.
				template_.SetActive(false);
			}
			items_.RemoveAll(i => i == null);
			// Extra items are removed from the end and deactivated at once, because Destroy only
			// takes effect later in the frame.
			while (items_.Count > n)
			{
				GameObject last = items_[items_.Count - 1].gameObject;
				items_.RemoveAt(items_.Count - 1);
				last.SetActive(false);
				Destroy(last);
			}
			while (items_.Count < n)
			{
				GameObject go = Instantiate(template_, transform);
				go.SetActive(true);
				items_.Add(go.GetComponent<UINode>());
				// Clones get ids after the grid, such as "list[0]" and "list[1]".
				items_[items_.Count - 1].id = name + "[" + (items_.Count - 1) + "]";
			}
			UIDataListLink link = GetComponent<UIDataListLink>();
			if (link == null) return;
			// Every item is rebound on each change, not just the new ones.
			for (int i = 0; i < n; i++) link.LinkListItem(items_[i], i);
		}
	}

	public class UIScrollGrid : UIGrid
	{
		int focus_;

		public Action<int> OnFocus;

		public int focus
		{
			get { return focus_; }
			set
			{
				focus_ = value;
				if (OnFocus != null) OnFocus(value);
			}
		}

		void Start()
		{
			// Focuses the first item once at start, if something listens and the grid has items.
			if (OnFocus != null && count > 0) focus = 0;
		}
	}

	public class UIScrollList : UIScrollGrid
	{
	}

	public class UIScrollBar : UIWidget
	{
		public void SetDocumentTarget(UINode node)
		{
		}
	}

	public class UICamera : MonoBehaviour
	{
		public enum EventType { World_3D }

		public EventType eventType { get; set; }
		public static GameObject selectedObject { get; set; }
	}

	// Types a label's text out a few characters a frame.
	public class UIPrintWriter : MonoBehaviour
	{
		public float charsPerSecond = 30f;
		string text_ = string.Empty;
		float shown_;

		public void SetText(string text)
		{
			text_ = text ?? string.Empty;
			shown_ = 0f;
			Show();
		}

		public bool IsFinished()
		{
			return shown_ >= text_.Length;
		}

		public void Finish()
		{
			shown_ = text_.Length;
			Show();
		}

		void Update()
		{
			if (IsFinished()) return;
			// Example: at 30 characters per second and 60 frames a second, half a character is
			// added per frame; the cast truncates, so a new character appears every other frame.
			shown_ = Mathf.Min(text_.Length, shown_ + charsPerSecond * UnityEngine.Time.deltaTime);
			Show();
		}

		void Show()
		{
			UINode node = GetComponent<UINode>();
			if (node != null) node.SetData(text_.Substring(0, (int)shown_));
		}
	}
}
