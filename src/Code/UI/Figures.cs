using FC;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

// Base of the card picture links: finds the card in the bound data and shows its art path on the node.
public class DataLinkPortraitBase : UIDataLink
{
	public override void OnDataChanged(object data)
	{
		GetComponent<UINode>().SetData(data != null ? ArtPath(data) : string.Empty);
	}

	protected virtual string ArtPath(object data)
	{
		return "ArtOTA/Portrait/" + CardId(data);
	}

	// A DeckItemVO, a card or asset JObject ({extra:card}), or a plain card id.
	public static int CardId(object data)
	{
		DeckItemVO vo = data as DeckItemVO;
		if (vo != null) return vo.baseId;
		JObject o = data as JObject;
		if (o == null) return Util.ParseInt(data);
		if (o["extra"] is JObject) o = (JObject)o["extra"];
		return Util.ParseInt(o["baseId"] ?? o["cardId"] ?? o["id"]);
	}
}

public class UIDataLinkPortrait : DataLinkPortraitBase
{
	public static UIDataLinkPortrait Link(UINode node, string dsID, string path, int frame = -1)
	{
		return Bind<UIDataLinkPortrait>(node, dsID, path, l => { });
	}
}

// Banner portrait: the data's imgID, or the card's id.
public class UIDataLinkPortraitAD : DataLinkPortraitBase
{
	protected override string ArtPath(object data)
	{
		JObject o = data as JObject;
		return "ArtOTA/PortraitAD/" + (o != null && o["imgID"] != null ? o["imgID"].ToString() : CardId(data).ToString());
	}

	public static UIDataLinkPortraitAD Link(UINode node, string dsID, string path)
	{
		return Bind<UIDataLinkPortraitAD>(node, dsID, path, l => { });
	}
}

// Small card icon.
public class UIDataLinkPicture : DataLinkPortraitBase
{
	protected override string ArtPath(object data)
	{
		string name = null, desc = null, icon = null;
		ResourcePathConfig.ItemPathConfig(PropertyUtil.TypeCard, CardId(data), ref name, ref desc, ref icon);
		return icon;
	}

	public static UIDataLinkPicture Link(UINode node, string dsID, string path)
	{
		return Bind<UIDataLinkPicture>(node, dsID, path, l => { });
	}
}

// Full card figure; a click emits "Event_OnClickCard"(GameObject) with the bound data as the listener's parameter.
public class UIDataLinkFigure : DataLinkPortraitBase
{
	public const string Event_OnClickCard = "Event_OnClickCard";

	protected override string ArtPath(object data)
	{
		return "ArtOTA/Figure/" + CardId(data);
	}

	public override void OnDataChanged(object data)
	{
		base.OnDataChanged(data);
		UIEventListener listener = UIEventListener.Get(gameObject);
		listener.parameter = data;
		listener.onClick = OnClickCard;
	}

	void OnClickCard(GameObject go)
	{
		actions.Emit<GameObject>(Event_OnClickCard, go);
	}

	public static UIDataLinkFigure Link(UINode node, string dsID, string path)
	{
		return Bind<UIDataLinkFigure>(node, dsID, path, l => l.actions.Clear());
	}
}

// A figure drawn at a scale (boss model).
public class UIDataLinkFigureEx : UIDataLinkFigure
{
	public static UIDataLinkFigureEx Link(UINode node, string dsID, string path, float scale)
	{
		node.scaleSize = new Vector2(scale, scale);
		return Bind<UIDataLinkFigureEx>(node, dsID, path, l => l.actions.Clear());
	}
}

// A card figure standing in a 3D scene; a click gives the bound data to onClick.
public class BattleFigure : UIDataLink
{
	object cardData_;
	FC.Action<object> onClick_;

	public override void OnDataChanged(object data)
	{
		cardData_ = data;
	}

	void OnClick()
	{
		if (onClick_ != null && cardData_ != null) onClick_(cardData_);
	}

	public static BattleFigure Link(GameObject go, string dsID, string path, Camera cam, float scale, float animSpeed, bool idle = true, bool shadow = false, FC.Action<object> onClick = null)
	{
		BattleFigure figure = go.GetComponent<BattleFigure>();
		if (figure == null) figure = go.AddComponent<BattleFigure>();
		figure.onClick_ = onClick;
		go.transform.localScale = new Vector3(scale, scale, scale);
		figure.dataStoreID = dsID;
		figure.dataPath = path;
		figure.Sync();
		return figure;
	}
}
