/*
 * InitUI binds the widgets and InitData sets the base values. Refresh runs at init and on every
 * frame, and works out the shown value from the time since lastRestoreTime without changing the
 * stored base.
 */
using FC.UI;
using UnityEngine;

// An AP or BP widget: shows the value refilled in real time ("cur/max"), its bar and the time to the next point.
public class ABP : MonoBehaviour
{
	UILabel value_;
	UITimer countdown_;
	UIProgressBar bar_;
	bool showCountDown_;
	int cur_;
	int max_;
	int restoreTime_;
	int speed_;

	public void InitUI(UILabel value, UITimer countdown, UIProgressBar bar, bool showCountDown)
	{
		value_ = value;
		countdown_ = countdown;
		bar_ = bar;
		showCountDown_ = showCountDown;
	}

	public void InitData(int cur, int max, int lastRestoreTime, int recoverSpeedSec)
	{
		cur_ = cur;
		max_ = max;
		restoreTime_ = lastRestoreTime;
		speed_ = recoverSpeedSec;
		Refresh();
	}

	void Update()
	{
		Refresh();
	}

	void Refresh()
	{
		int passed = FC.Time.Now - restoreTime_;
		int cur = cur_;
		int left = 0;
		if (cur < max_ && speed_ > 0 && passed >= 0)
		{
			// Adds one point per speed_ seconds, capped at max. For example, cur 3, max 10, speed
			// 60 and 150 s passed give 5, with 60 - 30 = 30 s left.
			cur = Mathf.Min(max_, cur_ + passed / speed_);
			left = cur < max_ ? speed_ - passed % speed_ : 0;
		}
		if (value_ != null) value_.SetData(cur + "/" + max_);
		if (bar_ != null) bar_.SetProgress(max_ > 0 ? (float)cur / max_ : 0f);
		if (countdown_ != null)
		{
			countdown_.gameObject.SetActive(showCountDown_ && left > 0);
			countdown_.SetTimerText(left);
		}
	}
}
