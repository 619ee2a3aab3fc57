/*
 * Overlays a highlight frame on a target UI node during tutorials and forwards input on the frame
 * to that target. Update resolves the target by colon path, shows or hides the frame with it, and
 * lifts an ancestor of the target onto a layer just under the frame. It also sizes the frame to
 * the target plus a border and centres it there. Clicks emit Event_Click before forwarding and
 * Event_Post_Logic after. OnDestroy restores the lifted node's layer.
 */
using UnityEngine;
using FC;
using FC.UI;

public class UINodeLockTarget : MonoBehaviour
{
	public const string Event_Click = "Event_Click";
	public const string Event_Post_Logic = "Event_Post_Logic";
	public EventEmitter emmitter = new EventEmitter();
	
	private UINode selfNode_;
	private UINode arrowL;
	private UINode arrowR;

	/// <summary>
	/// Everything starts hidden so nothing shows before a target is found; the frame's layer is
	/// fixed at 10.
	/// </summary>
	void Awake()
	{
		selfNode_ = GetComponent<UINode>();
		arrowL = selfNode_.GetUINode("ID_ArrowL");
		arrowR = selfNode_.GetUINode("ID_ArrowR");

		selfNode_.enabled = false;
		arrowL.enabled = false;
		arrowR.enabled = false;

		selfNode_.layer = 10;
	}

	/// <summary>
	/// This is the number of parent steps from the target to the node that gets lifted; 0 lifts the
	/// target itself.
	/// </summary>
	[HideInInspector] public int highlightParent = 0;
	private int originLayer = 1;
	private UINode hightlightNode;
	/// <summary>
	/// Restores the layer saved when the highlight node was first chosen; if none was chosen,
	/// nothing changes.
	/// </summary>
	void OnDestroy()
	{
		if (hightlightNode != null)
		{
			hightlightNode.layer = originLayer;
		}
	}

	
	public bool enableClick = true;
	public bool enableDrag = true; 
	public bool draglist=true;


	private UINode targetNode_;
	public UINode targetNode
	{
		get
		{
			return targetNode_;
		}
		set
		{
			targetNode_ = value;
		}
	}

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

	/// <summary>
	/// Only -1 shows the left arrow and only 1 shows the right one; any other value hides both.
	/// </summary>
	private int arrowPos_ = -1;			//箭头位置，-1为左，1为右
	public int arrowPos
	{
		set
		{
			arrowPos_ = value;
		}
	}

	Vector2 sizeOffset_ = Vector2.zero;
	public Vector2 sizeOffset
	{
		set 
		{
			sizeOffset_ = value;
		}
	}

	/// <summary>
	/// Added to the target's size so the frame surrounds it with 25 units of margin on each side.
	/// </summary>
	Vector2 borderSize = new Vector2(50, 50);

	private void FindTarget()
	{
		if (!string.IsNullOrEmpty(targetID_) && targetNode_ == null)
		{
			string[] splits = targetID_.Split(':');
			targetNode_ = Facade.Instance.screensManager.GetUINode(splits[0]);
			// With draglist off, the event handler is cleared on the node at the path's first
			// segment, before descending to the child.
			if (!draglist && null!=targetNode_)
			{
				targetNode_.eventHandler=null;
			}
			for (int i = 1; i < splits.Length; i++)
			{
				if (targetNode_ != null)
				{
					targetNode_ = targetNode_.GetUINode(splits[i]);	
				}
			}
		}
	}

	void Update()
	{
		if (selfNode_ == null)
		{
			return;
		}

		FindTarget();

		// An inactive target hides the frame just as a missing one does, so the frame follows the
		// target's visibility.
		if (targetNode_ == null || targetNode_.gameObject.activeInHierarchy == false)
		{
			selfNode_.enabled = false;
			return;
		}
		else
		{
			selfNode_.enabled = true;
		}

		arrowL.enabled = arrowPos_ == -1;
		arrowR.enabled = arrowPos_ == 1;

		// The highlight node and its original layer are captured once; later target changes keep
		// the first node.
		if (hightlightNode == null)
		{
			hightlightNode = targetNode_;

			if (hightlightNode != null)
			{
				for(int i=0;i<highlightParent;++i)
				{
					hightlightNode = hightlightNode.parent;
				}
				originLayer = hightlightNode.layer;
			}
		}
		
		// The layer is set from frameLayer values. For example, a frame frameLayer of 50 and a
		// parent frameLayer of 20 give a layer of 20.
		if (hightlightNode.frameLayer != selfNode_.frameLayer - 10)
		{
			hightlightNode.layer = selfNode_.frameLayer - hightlightNode.parent.frameLayer - 10;
		}

		Vector2 targetsize = targetNode_.frameSize;
		
		// A 100×40 target with a zero offset gives a 150×90 frame.
		selfNode_.SetTargetSize(targetsize + borderSize + sizeOffset_);
		
		Vector3 worldpos = targetNode_.UIToWorldPoint(Vector2.zero, UIMath.Center);
		// The target's centre is converted into the parent's UI space so the frame sits over it.
		selfNode_.position = selfNode_.parent.WorldToUIPoint(worldpos);
	}
	
	#region EVENTS
	
	/// <summary>
	/// Each handler passes the event on to the target with SendMessage, so a target without a
	/// matching method ignores it.
	/// </summary>
	protected void OnPress( bool pressed )
	{
		if (targetNode_ != null)
		{
			targetNode_.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Listeners can act before and after the target's own click handling; enableClick off
	/// suppresses both the events and the forwarding.
	/// </summary>
	protected void OnClick()
	{
		if (targetNode_ != null && enableClick)
		{
			emmitter.Emit(Event_Click);
			targetNode_.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			emmitter.Emit(Event_Post_Logic);
		}
	}
	
	protected void OnDoubleClick()
	{
		if (targetNode_ != null)
		{
			targetNode_.SendMessage("OnDoubleClick", null, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	protected void OnSelect( bool selected )
	{
		if (targetNode_ != null)
		{
			targetNode_.SendMessage("OnSelect", selected, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	protected void OnDrag( Vector2 delta )
	{
		if (targetNode_ != null && enableDrag)
		{
			targetNode_.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	protected void OnDrop( GameObject go )
	{
		if (targetNode_ != null)
		{
			targetNode_.SendMessage("OnDrop", go, SendMessageOptions.DontRequireReceiver);
		}
	}
	#endregion
}
