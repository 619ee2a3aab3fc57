/*
 * Five tabs relink the same list widget to different stores and fields. MailManager.SelectType
 * records the current tab for deletion, counting and selection resets. This state owns the
 * blacklist store, creates it once in Initialize, and refills it through getBlackList each time
 * that tab opens. The static Emitter methods let other code refresh the delete button and the
 * empty notice, but only while this screen is shown.
 */
using FC;
using FC.State;
using FC.UI;
using FC.Net;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class GameStateMail : GameState
{
	public const string StateName = "mail";
	public const string DataStore_Blacklist = "ds_mailBlacklist";

	public enum ECheckType
	{
		Messages,
		Sent,
		Attachment,
		Blacklist,
		Notifications
	}

	UINode m_List;
	UINode m_NoMail;
	UINode m_Delete;

	public override string id { get { return StateName; } }

	public override void Initialize()
	{
		CreateDataStoreJson(DataStore_Blacklist);
	}

	public static void EmitterUpdateDelete()
	{
		GameStateMail state = GetState(StateName) as GameStateMail;
		if (state != null && state.isShow)
			state.UpdateDelete();
	}

	public static void EmitterUpdateNoMail()
	{
		GameStateMail state = GetState(StateName) as GameStateMail;
		if (state != null && state.isShow)
			state.UpdateNoMail();
	}

	public void UpdateDelete()
	{
		// The delete button is shown only while the current tab has at least one selected item.
		if (m_Delete != null)
			m_Delete.gameObject.SetActive(MailManager.Instance.GetSelectCount(MailManager.Instance.SelectType) > 0);
	}

	void UpdateNoMail()
	{
		if (m_NoMail == null)
			return;
		int count = MailManager.Instance.GetMailCount(MailManager.Instance.SelectType);
		// The blacklist count comes from this state's own store and replaces MailManager's count;
		// a missing or non-array value counts as 0.
		if (MailManager.Instance.SelectType == ECheckType.Blacklist)
		{
			JArray list = GetDataStore(DataStore_Blacklist).GetValue("blacklist") as JArray;
			count = list != null ? list.Count : 0;
		}
		m_NoMail.gameObject.SetActive(count == 0);
	}

	protected override void OnEnter(object data)
	{
		UIScreen screen = CreateScreen(StateName);
		m_List = screen.GetUINode("MailList");
		m_NoMail = screen.GetUINode("NoMail");
		m_Delete = screen.GetUINode("DeleteBtn");
		UIEventListener.Get(m_Delete.gameObject).onClick = OnDelete;
		foreach (ECheckType type in System.Enum.GetValues(typeof(ECheckType)))
		{
			// Each tab handler captures t, the tab it selects. Tab nodes are named after the enum
			// value plus "Tab", for example "SentTab".
			ECheckType t = type;
			UIEventListener.Get(screen.GetUINode(t + "Tab").gameObject).onClick = go => SelectTab(t);
		}
		PushScreen(screen);
		SelectTab(ECheckType.Messages);
	}

	protected override void OnShow()
	{
		GameStateMenu.MenuData menu = new GameStateMenu.MenuData();
		menu.AddMenuItem("back", "sidebar.common.back", "GotoChrome");
		ActiveState("menu", menu);
		ActiveState("Background", "Art/Common/background/common_bg");
	}

	protected override void OnLeave()
	{
		// Clears the open tab's selection before the screen is popped.
		MailBase mail = MailManager.Instance.GetMail(MailManager.Instance.SelectType);
		if (mail != null)
			mail.ResetSelect();
		PopScreen();
		DisableState("menu");
	}

	public override bool OnNetEvent(string id, JToken data)
	{
		// The seed is applied and the unread count refreshed, but false is returned, so the event
		// is not marked as handled here.
		if (id == "updateSeed")
		{
			MailManager.Instance.AppendSeed(data);
			GameStateChrome.EmitAllUnreadCound();
		}
		return false;
	}

	void SelectTab(ECheckType type)
	{
		// The old tab's selection must be reset before SelectType changes, because afterwards
		// GetMail would return the new tab's mail.
		MailBase old = MailManager.Instance.GetMail(MailManager.Instance.SelectType);
		if (old != null)
			old.ResetSelect();
		MailManager.Instance.SelectType = type;
		switch (type)
		{
			case ECheckType.Messages:
				MailItemListDataLink.Link(m_List, MailManager.DataStore_MailRecv, "mails");
				break;
			case ECheckType.Sent:
				MailItemListDataLink.Link(m_List, SentMail.DataStore_MailSent, "mails");
				break;
			case ECheckType.Attachment:
				MailItemListDataLink.Link(m_List, MailManager.DataStore_MailAttachments, "mails");
				break;
			case ECheckType.Notifications:
				MailItemListDataLink.Link(m_List, NotificationMail.DataStore_MailNotifications, "notifiactions");
				break;
			case ECheckType.Blacklist:
				MailItemListDataLink.Link(m_List, DataStore_Blacklist, "blacklist");
				SendRequest(GetRequest("getBlackList"));
				break;
		}
		UpdateDelete();
	}

	void OnDelete(GameObject go)
	{
		// Deleting changes both the selection and the count, so both the button and the empty
		// notice are refreshed.
		MailManager.Instance.DeleteSelected(MailManager.Instance.SelectType);
		UpdateDelete();
		UpdateNoMail();
	}
}
