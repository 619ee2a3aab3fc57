/*
 * Draws a tutorial arrow from one UI node to another. The two ends are given as colon-separated
 * node paths. Each is resolved through the screens manager and cached until its path changes.
 * Every frame the arrow is placed at the start node's centre, stretched to the target's centre and
 * rotated to face it, with the hand child flipped when pointing left.
 */
using System;
using UnityEngine;
using FC;
using FC.UI;

public class UIFTEDragArrow : MonoBehaviour 
{
	private UINode selfNode_;
	private UINode hand_;

	void Start()
	{
		selfNode_ = GetComponent<UINode>();
		hand_ = selfNode_.GetUINode("ID_Hand");

		// Calling Update at once places the arrow in the first frame instead of waiting for the
		// next one.
		Update();
	}

	private string fromID_;		
	public string fromID
	{
		get 
		{
			return fromID_;
		}
		set
		{
			// Clearing the cache forces FindFrom to resolve the new path; a null or empty path
			// leaves the end unset.
			fromID_ = value;
			fromNode_ = null;
			FindFrom();
		}
	}
	
	private UINode fromNode_;
	
	private string targetID_;			//绑定对象的UINodeID
	public string targetID
	{
		get 
		{
			return targetID_;
		}
		set
		{
			targetID_ = value;
			targetNode_ = null;
			FindTarget();
		}
	}
	
	private UINode targetNode_;
	
	/// <summary>
	/// Given "A:B:C", it gets "A" from the screens manager and then walks child "B" and then "C".
	/// If any step misses, the result is null, and Update retries every frame until the nodes
	/// exist.
	/// </summary>
	private void FindFrom()
	{
		if (!string.IsNullOrEmpty(fromID_) && fromNode_ == null)
		{
			string[] splits = fromID_.Split(':');
			fromNode_ = Facade.Instance.screensManager.GetUINode(splits[0]);
			for (int i = 1; i < splits.Length; i++)
			{
				if (fromNode_ != null)
				{
					fromNode_ = fromNode_.GetUINode(splits[i]);	
				}
			}
		}
	}

	private void FindTarget()
	{
		if (!string.IsNullOrEmpty(targetID_) && targetNode_ == null)
		{
			string[] splits = targetID_.Split(':');
			targetNode_ = Facade.Instance.screensManager.GetUINode(splits[0]);
			for (int i = 1; i < splits.Length; i++)
			{
				if (targetNode_ != null)
				{
					targetNode_ = targetNode_.GetUINode(splits[i]);	
				}
			}
		}
	}
	
	/// <summary>
	/// Positions are converted into the parent's UI space, so the arrow's origin and length share
	/// one frame. For a delta of (0, 100), the width is 100 and the rotation is 90°. For (-100, 0),
	/// the rotation is 180° and the hand is set to 180.
	/// </summary>
	void Update()
	{
		if (selfNode_ == null)
		{
			return;
		}

		FindFrom ();
		FindTarget();

		// Until both ends resolve, the arrow keeps its last placement.
		if (targetNode_ == null || fromNode_ == null)
			return;

		Vector3 fromworldpos = fromNode_.UIToWorldPoint (Vector2.zero, UIMath.Center);
		Vector2 fromlocalpos = selfNode_.parent.WorldToUIPoint (fromworldpos); 

		Vector3 worldpos = targetNode_.UIToWorldPoint (Vector2.zero, UIMath.Center);
		Vector2 localpos = selfNode_.parent.WorldToUIPoint (worldpos); 
		
		selfNode_.position = fromlocalpos;

		Vector2 selfsize = selfNode_.size;
		Vector2 delta = localpos - fromlocalpos;
		selfsize.x = delta.magnitude;
		selfNode_.size = selfsize;

		selfNode_.rotation = Mathf.Atan2 (delta.y, delta.x) * Mathf.Rad2Deg;
		if (delta.x < 0)
		{
			hand_.rotation = 180;
		}
		else
		{
			hand_.rotation = 0;
		}
	}

}
