using FC;
using FC.UI;
using Newtonsoft.Json.Linq;

// One combo (ComboItemVO or its JSON): shows the combo's name on the node; canClick lets it take clicks.
public class ComboItemDatalink : UIDataLink
{
	public bool canClick = true;

	public override void OnDataChanged(object data)
	{
		UINode node = GetComponent<UINode>();
		node.click = canClick;
		ComboItemVO combo = data as ComboItemVO;
		JObject o = data as JObject;
		int id = combo != null ? combo.comboId : (o != null ? Util.ParseInt(o["comboId"] ?? o["id"]) : Util.ParseInt(data));
		node.SetData(data != null ? StringUtil.GetString("combo.name." + id) : string.Empty);
	}
}
