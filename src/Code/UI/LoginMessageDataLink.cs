using FC.UI;
using Newtonsoft.Json.Linq;

// The login notice panel: the system messages of the last "getMsg" event, most important first.
public class LoginMessageDataLink : UIDataLink
{
	static SystemMsgListVO sysMsg_ = new SystemMsgListVO();

	public static LoginMessageDataLink Link(UINode node)
	{
		LoginMessageDataLink link = node.GetComponent<LoginMessageDataLink>();
		if (link == null) link = node.gameObject.AddComponent<LoginMessageDataLink>();
		link.RefreshInfo();
		return link;
	}

	public static void UpdateSysMsg(JToken data)
	{
		SystemMsgListVO vo = data != null ? data.ToObject<SystemMsgListVO>() : null;
		sysMsg_ = vo != null && vo.msg != null ? vo : new SystemMsgListVO();
		sysMsg_.msg.Sort((a, b) => a.important != b.important ? b.important - a.important : b.priorit - a.priorit);
	}

	// Lists the messages (title and body); the panel shows when there is one.
	public void RefreshInfo()
	{
		UINode node = GetComponent<UINode>();
		UIGrid list = node.GetUINode("MsgList") as UIGrid;
		if (list != null)
		{
			list.count = sysMsg_.msg.Count;
			for (int i = 0; i < sysMsg_.msg.Count; i++)
			{
				UINode item = node.GetUINode("MsgList[" + i + "]");
				UIHelper.SetData(item.GetUINode("Title"), sysMsg_.msg[i].title);
				UIHelper.SetData(item.GetUINode("Body"), sysMsg_.msg[i].body);
			}
		}
		gameObject.SetActive(sysMsg_.msg.Count > 0);
	}

	// The NOTICE button: shows or hides the panel.
	public void UpdateVisiable()
	{
		gameObject.SetActive(!gameObject.activeSelf);
	}
}
