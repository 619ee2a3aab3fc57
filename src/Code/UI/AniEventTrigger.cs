using UnityEngine;

// receives the animation event of a clip and runs the action set by code
public class AniEventTrigger : MonoBehaviour
{
	System.Action trigger_;

	public void SetTrigger(System.Action trigger)
	{
		trigger_ = trigger;
	}

	public void OnAniEvent()
	{
		if (trigger_ != null)
			trigger_();
	}
}
