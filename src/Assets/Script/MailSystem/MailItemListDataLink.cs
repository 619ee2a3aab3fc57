/*
 * Binds a list node to a mail data store path and creates one row link per item, chosen by the
 * folder currently selected in MailManager. Blacklist, message, sent, attachment and notification
 * rows each get their own link type. Both after linking and on every data change, the mail state
 * is told to refresh its no-mail display.
 */
using UnityEngine;
using FC;
using FC.UI;

public class MailItemListDataLink : UIDataListLink
{
    UINode node_;
	public static MailItemListDataLink Link(UINode go, string dsID, string path)
	{
		// The existing component is reused if present; otherwise one is added. Store id and path
		// are set before Sync.
		MailItemListDataLink result = go.GetComponent<MailItemListDataLink>();
		if (null == result)
		{
			result = go.gameObject.AddComponent<MailItemListDataLink>();
		}
		result.dataStoreID = dsID;
		result.dataPath = path;
		result.Sync();
        GameStateMail.EmitterUpdateNoMail();
		return result;
	}
	
	/// <summary>
	/// Builds each item's path from the list path and its index. For example, "mails" and index 2
	/// give "mails[2]". The index is also passed on for picture and leader lookups. A folder type
	/// that has no case here leaves the row unlinked.
	/// </summary>
	public override void LinkListItem(UINode go, int index)
	{
        switch (MailManager.Instance.SelectType)
        {
            case GameStateMail.ECheckType.Blacklist:
                var blackItemLink = BlockItemDataLink.Link(go, dataStoreID, dataPath + "[" + index + "]", index);
                break;
            case GameStateMail.ECheckType.Messages:
            case GameStateMail.ECheckType.Sent:
            case GameStateMail.ECheckType.Attachment:
                var mailItemDataLink = MailItemDataLink.Link(go, dataStoreID, dataPath + "[" + index + "]", index);
                break;
            case GameStateMail.ECheckType.Notifications:
                var notificationItemDataLink = NotificationItemDataLink.Link(go, dataStoreID, dataPath + "[" + index + "]", index);
                break;
        }
	}

    public override void OnDataChanged(object data)
    {
        // The node is looked up once and cached. If the object has no UINode, the data is dropped
        // and no no-mail update is sent.
        if (node_ == null)
            node_ = gameObject.GetComponent<UINode>();

        if (node_ == null)
            return;

        node_.SetData(data);
        GameStateMail.EmitterUpdateNoMail();
    }
}
