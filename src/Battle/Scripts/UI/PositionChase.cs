/*
 * Makes an object follow a target smoothly while keeping the offset it had when the chase began.
 * BeginChase records that offset on enable, or when a target is set while the object is active.
 * LateUpdate SmoothDamps toward target plus offset each frame, and OnDisable snaps straight to
 * that spot.
 */
using UnityEngine;

public class PositionChase : MonoBehaviour 
{
	public GameObject target
	{
		set
		{
			target_ = value; 
			if(enabled && this.gameObject.activeInHierarchy)
				BeginChase();
		}
	}
	public float smooth
	{
		set{smooth_=value;}
	}

	GameObject target_;
	Vector3 offset_;
	Vector3 currPos_;
	float smooth_ = 1f;
	Vector3 velocity=Vector3.zero;

	void OnEnable()
	{
		BeginChase();
	}

	void OnDisable()
	{
		if(target_!=null)
			this.gameObject.transform.position = target_.transform.position + offset_;
	}
	
	void BeginChase()
	{
		if(target_!=null)
		{
			currPos_ = this.gameObject.transform.position;
			offset_ = currPos_ - target_.transform.position;
		}
	}

	void LateUpdate()
	{
		if(target_==null)
			return;

		Vector3 newPos = target_.transform.position + offset_;
		currPos_ = Vector3.SmoothDamp(currPos_,newPos,ref velocity,smooth_);
		this.gameObject.transform.position = currPos_;
	}
}
