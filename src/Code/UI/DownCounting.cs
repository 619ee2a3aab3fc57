/*
 * A MonoBehaviour countdown that Unity ticks each frame, plus static hh:mm:ss formatting of any
 * seconds value.
 */
using UnityEngine;

// Counts timeSecs down once a second and tells updateHandler at each tick (the last one at 0).
public class DownCounting : MonoBehaviour
{
	public delegate void UpdateHandler(object sender, SimpleEventArgs e);
	public event UpdateHandler updateHandler;

	int timeSecs_;
	float elapsed_;

	public int timeSecs
	{
		get { return timeSecs_; }
		set
		{
			// Negative values clamp to 0 and the partial second restarts, so a new count starts
			// fresh.
			timeSecs_ = Mathf.Max(0, value);
			elapsed_ = 0f;
		}
	}

	void Update()
	{
		if (timeSecs_ <= 0) return;
		elapsed_ += Time.deltaTime;
		// After a long frame the loop catches up, firing once per second consumed.
		while (elapsed_ >= 1f && timeSecs_ > 0)
		{
			elapsed_ -= 1f;
			timeSecs_--;
			if (updateHandler != null) updateHandler(this, new SimpleEventArgs());
		}
	}

	public string GetFormatTimer()
	{
		return FormatDowncount(timeSecs_, false);
	}

	public string GetFormatTimerWithDay()
	{
		return FormatDowncount(timeSecs_, true);
	}

	// "hh:mm:ss", or "Nd hh:mm:ss" with days.
	public static string FormatDowncount(int secs, bool withDay)
	{
		int days = withDay ? secs / 86400 : 0;
		// Without days the hours are uncapped: 90061 gives "25:01:01", and with days "1d
		// 01:01:01".
		int hours = (secs - days * 86400) / 3600;
		string time = string.Format("{0:00}:{1:00}:{2:00}", hours, secs / 60 % 60, secs % 60);
		return days > 0 ? days + "d " + time : time;
	}
}

public class SimpleEventArgs : System.EventArgs
{
}
