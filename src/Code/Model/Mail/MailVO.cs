/*
 * These are mail and notification list types. Their static helpers do nothing, or return 0, when
 * given a null list or a null mails field.
 */
using System.Collections.Generic;

public class MailItemVO
{
	public int mailId;
	public bool select;
	public int status;
	public string senderName;
	public string title;
	public string sendTime;
	public int leader;
	public string sendToName;
	public int sendToUid;
}

public class MailListVO
{
	public List<MailItemVO> mails = new List<MailItemVO>();

	public static void Sort(MailListVO list)
	{
		if (list == null || list.mails == null)
			return;
		// Null entries are removed first because the comparison reads mailId. Then the list is
		// sorted by mailId, highest first; for example, ids 3, 9, 5 become 9, 5, 3.
		list.mails.RemoveAll(x => x == null);
		list.mails.Sort((a, b) => b.mailId.CompareTo(a.mailId));
	}

	public static int GetSelectCount(MailListVO list)
	{
		if (list == null || list.mails == null)
			return 0;
		return list.mails.FindAll(x => x != null && x.select).Count;
	}
}

public class NotificationItemVO
{
	public int nid;
	public bool select;
	public int status;
	public string action;
	public string sender;
	public string subject;
	public string[] actors;
	public int timestamp;
	public int leader;
}

public class NotificationListVO
{
	public List<NotificationItemVO> notifiactions = new List<NotificationItemVO>();

	public static void ConvertActionString(NotificationItemVO vo)
	{
		if (vo == null)
			return;
		// Fills blanks in place: an empty subject becomes a key built from the action, so action
		// "gift" gives "mail.notification.gift".
		if (string.IsNullOrEmpty(vo.sender))
			vo.sender = "mail.string.senderAdmin";
		if (string.IsNullOrEmpty(vo.subject))
			vo.subject = "mail.notification." + vo.action;
		if (vo.actors == null)
			vo.actors = new string[0];
	}
}
