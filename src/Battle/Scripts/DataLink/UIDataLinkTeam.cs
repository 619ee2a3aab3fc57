/*
 * Drives one team panel in battle from a data store. OnEnable caches the panel's UINode and a
 * position tween. The store-level OnDataChanged binds the buff and combo child lists under the
 * same data path. The object-level overload fills HP, team number and level, and for the head
 * panel the lead portrait. Link attaches or reuses the component, sets store, path, head flag and
 * team number, then calls Sync; SetActive plays the tween and greys the panel when inactive.
 */
using FC;
using FC.DS;
using FC.UI;
using FC.Net;

using Newtonsoft.Json.Linq;

public class UIDataLinkTeam : DataLinkPortraitBase 
{
	UINode node_;
	public bool head_ = false;
	UITweenPosition tweenP_;

	public int teamID_=1;

	void OnEnable()
	{
		node_ = gameObject.GetComponent<UINode>();
		if(node_!=null)
		{
			tweenP_ = node_.GetComponent<UITweenPosition>();
			if( tweenP_ == null)
				tweenP_ = node_.GetComponentInChildren<UITweenPosition>();
		}
	}

	public override void OnDataChanged(DataStore ds)
	{
		// Every handler here returns early until OnEnable has found a UINode on this object.
		if(node_==null)
			return;

		base.OnDataChanged(ds);
		
		UINode buffContain = node_.GetUINode("ID_Buff");
		UICustomListLink.Link<UIDataLinkBattleBuff>(buffContain, ds.id, dataPath_ + ".buffList");

		UINode comboContain = node_.GetUINode("ID_Combo");
		
		UIDataLinkBattleComboList.Link<ComboItemDatalink>(comboContain, ds.id, dataPath_ + ".combo");
	}

	public override void OnDataChanged(object data)
	{
		if(node_==null)
			return;

		JObject cardsData = data as JObject;
		// A missing or empty cards array hides the whole panel, and any data with cards shows it
		// again.
		if((cardsData == null) || cardsData["cards"]==null ||
		   ((cardsData["cards"] as JArray).Count==0))
		{
			node_.gameObject.SetActive(false);
			return;
		}
		else
		{
			if(!node_.gameObject.activeSelf)
				node_.gameObject.SetActive(true);
		}

		
		UIProgressBar hpProgress = node_.GetUINode("ID_HpProgress") as UIProgressBar;
		UILabel hpLabel = node_.GetUINode("ID_HpNum") as UILabel;
		
		float hp = cardsData.Value<float>("HP");
		float maxHp = cardsData.Value<float>("maxHP");
		// The bar gets the HP ratio, so 30 HP of 120 maxHP fills a quarter of it, while the label
		// shows the raw 30.
		hpProgress.SetData(hp/maxHp);
		hpLabel.SetData(hp);

		UINode num = node_.GetUINode("ID_TeamID");
		if(num!=null)
		{
			num.SetData(teamID_);
		}

		// Only the head panel binds a portrait, and it is always bound to the first card.
		if(head_)
		{
			JArray cards = cardsData["cards"] as JArray;
			if((cards!=null)&&(cards.Count>0))
			{
				UIDataLinkPortrait.Link(node_,dataStoreID_,dataPath_+".cards[0]");
			}
		}

		UINode lv = node_.GetUINode("ID_Level");
		if(lv!=null && cardsData.Property("level")!=null)
		{
			lv.SetData(Util.ParseInt(cardsData["level"]));
		}
	}

	public void SetActive(bool active)
	{
		if(node_==null)
			return;
		
		if((tweenP_!=null))
			tweenP_.Play(active);

		node_.color = active ? UnityEngine.Color.white : UnityEngine.Color.grey;
	}
	
	public static UIDataLinkTeam Link(UINode go, string dsID, string path,int teamID,bool head = false)
	{
		UIDataLinkTeam link = go.GetComponent<UIDataLinkTeam>();

		if (link == null)
		{
			link = go.gameObject.AddComponent<UIDataLinkTeam>();
		}

		link.dataStoreID = dsID;
		link.dataPath = path;
		link.head_ = head;
		link.teamID_ = teamID;
		link.Sync();
		return link;
	}
	
}
