using FC;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

// Base of the card picture links: finds the card in the bound data and shows its art path on the node.
public class DataLinkPortraitBase : UIDataLink
{
	public object cardData { get; private set; }

	public override void OnDataChanged(object data)
	{
		cardData = data;
		UINode node = GetComponent<UINode>();
		if (node != null) node.SetData(data != null ? ArtPath(data) : string.Empty);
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

	protected static T Bind<T>(UINode node, string dsID, string path) where T : UIDataLink
	{
		T link = node.GetComponent<T>();
		if (link == null) link = node.gameObject.AddComponent<T>();
		link.dataStoreID = dsID;
		link.dataPath = path;
		return link;
	}
}

public class UIDataLinkPortrait : DataLinkPortraitBase
{
	public int frame = -1;

	public static UIDataLinkPortrait Link(UINode node, string dsID, string path, int frame = -1)
	{
		UIDataLinkPortrait link = Bind<UIDataLinkPortrait>(node, dsID, path);
		link.frame = frame;
		link.Sync();
		return link;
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
		UIDataLinkPortraitAD link = Bind<UIDataLinkPortraitAD>(node, dsID, path);
		link.Sync();
		return link;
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
		UIDataLinkPicture link = Bind<UIDataLinkPicture>(node, dsID, path);
		link.Sync();
		return link;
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
		UIDataLinkFigure link = Bind<UIDataLinkFigure>(node, dsID, path);
		link.actions.Clear();
		link.Sync();
		return link;
	}
}

// A figure drawn at a scale (boss model).
public class UIDataLinkFigureEx : UIDataLinkFigure
{
	public static UIDataLinkFigureEx Link(UINode node, string dsID, string path, float scale)
	{
		UIDataLinkFigureEx link = Bind<UIDataLinkFigureEx>(node, dsID, path);
		node.scaleSize = new Vector2(scale, scale);
		link.actions.Clear();
		link.Sync();
		return link;
	}
}

// A card figure standing in a 3D scene; a click gives the bound data to onClick.
public class BattleFigure : UIDataLink
{
	public Camera sceneCamera;
	public float animSpeed = 1f;
	public bool idle = true;
	public bool shadow;
	public string figurePath { get; private set; }
	public object cardData { get; private set; }
	FC.Action<object> onClick_;

	public override void OnDataChanged(object data)
	{
		cardData = data;
		figurePath = data != null ? "ArtOTA/Figure/" + DataLinkPortraitBase.CardId(data) : string.Empty;
	}

	void OnClick()
	{
		if (onClick_ != null && cardData != null) onClick_(cardData);
	}

	public static BattleFigure Link(GameObject go, string dsID, string path, Camera cam, float scale, float animSpeed, bool idle = true, bool shadow = false, FC.Action<object> onClick = null)
	{
		BattleFigure figure = go.GetComponent<BattleFigure>();
		if (figure == null) figure = go.AddComponent<BattleFigure>();
		figure.sceneCamera = cam;
		figure.animSpeed = animSpeed;
		figure.idle = idle;
		figure.shadow = shadow;
		figure.onClick_ = onClick;
		go.transform.localScale = new Vector3(scale, scale, scale);
		figure.dataStoreID = dsID;
		figure.dataPath = path;
		figure.Sync();
		return figure;
	}
}
