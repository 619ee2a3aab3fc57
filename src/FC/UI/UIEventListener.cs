/*
 * Turns input messages the GameObject receives into calls on assignable delegates, each passing
 * the GameObject. Get reuses the listener already on the object or adds one, so all callers share
 * a single component.
 */
using UnityEngine;

namespace FC.UI
{
	public class UIEventListener : MonoBehaviour
	{
		public delegate void VoidDelegate(GameObject go);
		public delegate void BoolDelegate(GameObject go, bool state);
		public delegate void VectorDelegate(GameObject go, Vector2 delta);
		public delegate void StringDelegate(string name);

		public object parameter;
		public VoidDelegate onClick;
		public BoolDelegate onPress;
		public VoidDelegate onSubmit;
		public VectorDelegate onDrag;
		public StringDelegate onAnimationEnd;

		public static UIEventListener Get(GameObject go)
		{
			UIEventListener l = go.GetComponent<UIEventListener>();
			return l != null ? l : go.AddComponent<UIEventListener>();
		}

		void OnClick()
		{
			UINode node = GetComponent<UINode>();
			// A UINode with click switched off swallows the click; without any UINode, clicks
			// always pass.
			if (node != null && !node.click) return;
			if (onClick != null) onClick(gameObject);
		}

		void OnPress(bool pressed)
		{
			if (onPress != null) onPress(gameObject, pressed);
		}

		void OnSubmit()
		{
			if (onSubmit != null) onSubmit(gameObject);
		}

		void OnDrag(Vector2 delta)
		{
			if (onDrag != null) onDrag(gameObject, delta);
		}

		void OnAnimationEnd(string name)
		{
			if (onAnimationEnd != null) onAnimationEnd(name);
		}
	}
}
