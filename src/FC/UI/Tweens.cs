/*
 * Animates UI values: while a tween component is enabled, Update advances a factor by deltaTime /
 * duration each frame and passes it to the subclass's Apply. Apply lerps a UINode property between
 * from and to; for scale without a UINode it sets the Transform instead. The Begin helpers reuse
 * or add the component and start a forward Once run, taking from as the node's current value when
 * there is a node. Once tweens stop at an end, disable themselves and call finishedFunction;
 * PingPong tweens bounce until disabled.
 */
using UnityEngine;

namespace FC.UI
{
	// A tween runs while enabled: it moves its value from "from" to "to" over duration, then calls finishedFunction.
	public abstract class UITweener : MonoBehaviour
	{
		public enum Style { Once, PingPong }

		public Style style = Style.Once;
		public float duration = 1f;
		public Action finishedFunction;
		float factor_;
		int direction_ = 1;

		/// <summary>
		/// Looked up on every access; it is null when the GameObject has no UINode, which each
		/// Apply checks.
		/// </summary>
		protected UINode node { get { return GetComponent<UINode>(); } }

		protected abstract void Apply(float t);

		public void Play(bool forward)
		{
			direction_ = forward ? 1 : -1;
			enabled = true;
		}

		public void PlayForward()
		{
			Play(true);
		}

		public void ResetToBeginning()
		{
			factor_ = direction_ > 0 ? 0f : 1f;
			Apply(factor_);
		}

		protected static T Begin<T>(GameObject go, float duration) where T : UITweener
		{
			T tween = go.GetComponent<T>();
			if (tween == null) tween = go.AddComponent<T>();
			tween.duration = duration;
			tween.style = Style.Once;
			// Forcing Once and factor 0 restarts a reused tween from the beginning, even if it was
			// mid-run or ping-ponging.
			tween.factor_ = 0f;
			tween.Play(true);
			return tween;
		}

		void Update()
		{
			// Example: duration 0.5 at 60 fps adds about 0.033 a frame and reaches 1 after 30
			// frames; a duration of 0 or less moves the whole way in one frame.
			factor_ += direction_ * (duration > 0f ? UnityEngine.Time.deltaTime / duration : 1f);
			if (style == Style.PingPong && (factor_ > 1f || factor_ < 0f))
			{
				// Overshoot is mirrored back: 1.1 becomes 0.9 and -0.05 becomes 0.05.
				factor_ = factor_ > 1f ? 2f - factor_ : -factor_;
				direction_ = -direction_;
			}
			// A Once tween that lands exactly on 0 or 1 also finishes here.
			if (style != Style.Once || (factor_ > 0f && factor_ < 1f))
			{
				Apply(factor_);
				return;
			}
			factor_ = Mathf.Clamp01(factor_);
			Apply(factor_);
			enabled = false;
			if (finishedFunction != null) finishedFunction();
		}
	}

	public class UITweenScale : UITweener
	{
		public Vector2 from = new Vector2(1f, 1f);
		public Vector2 to = new Vector2(1f, 1f);

		public static UITweenScale Begin(GameObject go, float duration, Vector2 scale)
		{
			UITweenScale tween = Begin<UITweenScale>(go, duration);
			UINode n = tween.node;
			tween.from = n != null ? n.scaleSize : (Vector2)go.transform.localScale;
			tween.to = scale;
			return tween;
		}

		protected override void Apply(float t)
		{
			Vector2 v = Vector2.Lerp(from, to, t);
			if (node != null) node.scaleSize = v;
			else transform.localScale = new Vector3(v.x, v.y, 1f);
		}
	}

	// x, y: position; z, w: unifiedPosition.
	public class UITweenPosition : UITweener
	{
		public Vector4 from;
		public Vector4 to;

		public static UITweenPosition Begin(GameObject go, float duration, Vector4 pos)
		{
			UITweenPosition tween = Begin<UITweenPosition>(go, duration);
			UINode n = tween.node;
			tween.from = n != null ? new Vector4(n.position.x, n.position.y, n.unifiedPosition.x, n.unifiedPosition.y) : pos;
			tween.to = pos;
			return tween;
		}

		protected override void Apply(float t)
		{
			UINode n = node;
			if (n == null) return;
			n.position = Vector2.Lerp(new Vector2(from.x, from.y), new Vector2(to.x, to.y), t);
			n.unifiedPosition = Vector2.Lerp(new Vector2(from.z, from.w), new Vector2(to.z, to.w), t);
		}
	}

	public class UITweenRotation : UITweener
	{
		public float from;
		public float to;

		protected override void Apply(float t)
		{
			UINode n = node;
			if (n != null) n.rotation = Mathf.Lerp(from, to, t);
		}
	}

	public class UITweenColor : UITweener
	{
		public Color from = Color.white;
		public Color to = Color.white;

		public static UITweenColor Begin(GameObject go, float duration, Color color)
		{
			UITweenColor tween = Begin<UITweenColor>(go, duration);
			UINode n = tween.node;
			tween.from = n != null ? n.color : color;
			tween.to = color;
			return tween;
		}

		protected override void Apply(float t)
		{
			UINode n = node;
			if (n != null) n.color = new Color(Mathf.Lerp(from.r, to.r, t), Mathf.Lerp(from.g, to.g, t), Mathf.Lerp(from.b, to.b, t), Mathf.Lerp(from.a, to.a, t));
		}
	}
}
