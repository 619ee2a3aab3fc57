/*
 * Keeps four in-memory mailboxes (received messages, sent, attachments and notifications) behind
 * one MailBase interface, each publishing its list to a registered data store. MailManager builds
 * and initialises all four in its constructor, routes per-type queries to them with null-safe
 * defaults, and merges the updateSeed reply into three of them. In RecvMail and NotificationMail,
 * methods that add, remove, replace or mark mails end with RefreshDataStore so bound UI sees the
 * current list. SetSelect changes a flag without refreshing. MailManager instances are rebuilt
 * whenever Facade.Instance changes.
 */
using System.Collections.Generic;
using FC;
using FC.DS;
using Newtonsoft.Json.Linq;

/// <summary>
/// Common contract of a mailbox; ids are mail or notification ids, and indexes are positions in the
/// sorted list.
/// </summary>
public abstract class MailBase
{
	public abstract void Init();
	public abstract void SetReaded(int id);
	public abstract void AddData(object data);
	public abstract bool IsExistData(int id);
	public abstract List<int> GetSelectIds();
	public abstract void Delete(List<int> lstIds);
	public abstract void Delete(int nID);
	public abstract void AppendDataList(object list);
	public abstract int GetLeader(int nIndex);
	public abstract int GetMailCount();
	public abstract int GetMaxID();
	public abstract int GetSelectCount();
	public abstract int GetUnreadCount();
	public abstract void RefreshDataStore();
	public abstract void ResetSelect();
	public abstract void UpdateData(object data);
	public abstract void WritePref();
	public abstract bool IsRead(int id);
	public abstract void SetSelect(int id, bool bSelect);
}

// received mails and attachments: kept for the session, newest first
public class RecvMail : MailBase
{
	readonly string dsId_;
	DataStoreClass<MailListVO> ds_;
	/// <summary>
	/// Starts empty; Init hands this list to the store, and UpdateData may later swap in another.
	/// </summary>
	MailListVO list_ = new MailListVO();

	public RecvMail(string dsId) { dsId_ = dsId; }

	public override void Init()
	{
		// Until Init runs, ds_ is null and RefreshDataStore does nothing.
		ds_ = new DataStoreClass<MailListVO>(dsId_, list_);
		Facade.Instance.dataStoreManager.Register(ds_);
	}

	MailItemVO Find(int id) { return list_.mails.Find(x => x.mailId == id); }

	/// <summary>
	/// Status 1 marks a mail read; status 0 is counted as unread.
	/// </summary>
	public override void SetReaded(int id) { MailItemVO vo = Find(id); if (vo != null) vo.status = 1; RefreshDataStore(); }
	/// <summary>
	/// Replaces any mail with the same id, so re-adding a mail updates it rather than duplicating
	/// it; the list is then re-sorted.
	/// </summary>
	public override void AddData(object data) { MailItemVO vo = data as MailItemVO; if (vo == null) return; list_.mails.RemoveAll(x => x.mailId == vo.mailId); list_.mails.Add(vo); MailListVO.Sort(list_); RefreshDataStore(); }
	public override bool IsExistData(int id) { return Find(id) != null; }
	public override List<int> GetSelectIds() { return list_.mails.FindAll(x => x.select).ConvertAll(x => x.mailId); }
	public override void Delete(List<int> lstIds) { if (lstIds == null) return; list_.mails.RemoveAll(x => lstIds.Contains(x.mailId)); RefreshDataStore(); }
	public override void Delete(int nID) { Delete(new List<int> { nID }); }

	public override void AppendDataList(object list)
	{
		MailListVO ml = list as MailListVO;
		if (ml == null || ml.mails == null) return;
		foreach (MailItemVO vo in ml.mails)
		{
			// Null entries are skipped, and each id keeps only its latest copy.
			if (vo != null) { list_.mails.RemoveAll(x => x.mailId == vo.mailId); list_.mails.Add(vo); }
		}
		MailListVO.Sort(list_);
		RefreshDataStore();
	}

	/// <summary>
	/// Out-of-range indexes give 0 rather than throwing.
	/// </summary>
	public override int GetLeader(int nIndex) { return nIndex >= 0 && nIndex < list_.mails.Count ? list_.mails[nIndex].leader : 0; }
	public override int GetMailCount() { return list_.mails.Count; }
	/// <summary>
	/// The id of the first mail in sorted order, or 0 when the list is empty.
	/// </summary>
	public override int GetMaxID() { return list_.mails.Count > 0 ? list_.mails[0].mailId : 0; }
	public override int GetSelectCount() { return MailListVO.GetSelectCount(list_); }
	public override int GetUnreadCount() { return list_.mails.FindAll(x => x.status == 0).Count; }
	/// <summary>
	/// Sets the store's root to the current list_ object, which is needed after UpdateData swaps
	/// list_ for a new instance.
	/// </summary>
	public override void RefreshDataStore() { if (ds_ != null) ds_.SetValue(string.Empty, list_); }
	public override void ResetSelect() { list_.mails.ForEach(x => x.select = false); RefreshDataStore(); }
	/// <summary>
	/// Replaces the whole list rather than merging; null or wrong-typed data is ignored.
	/// </summary>
	public override void UpdateData(object data) { MailListVO ml = data as MailListVO; if (ml == null) return; list_ = ml; MailListVO.Sort(list_); RefreshDataStore(); }
	public override void WritePref() { }
	/// <summary>
	/// An unknown id counts as read.
	/// </summary>
	public override bool IsRead(int id) { MailItemVO vo = Find(id); return vo == null || vo.status != 0; }
	/// <summary>
	/// Changes only the flag; the store is not refreshed until another call refreshes it.
	/// </summary>
	public override void SetSelect(int id, bool bSelect) { MailItemVO vo = Find(id); if (vo != null) vo.select = bSelect; }
}

public class NotificationMail : MailBase
{
	public const string DataStore_MailNotifications = "ds_mailNotifications";
	DataStoreClass<NotificationListVO> ds_;
	NotificationListVO list_ = new NotificationListVO();

	public override void Init()
	{
		ds_ = new DataStoreClass<NotificationListVO>(DataStore_MailNotifications, list_);
		Facade.Instance.dataStoreManager.Register(ds_);
	}

	List<NotificationItemVO> items { get { return list_.notifiactions; } }
	NotificationItemVO Find(int id) { return items.Find(x => x.nid == id); }
	/// <summary>
	/// Drops null entries, then orders by nid, highest first, so items[0] holds the largest nid.
	/// </summary>
	void Sort() { items.RemoveAll(x => x == null); items.Sort((a, b) => b.nid.CompareTo(a.nid)); }

	public override void SetReaded(int id) { NotificationItemVO vo = Find(id); if (vo != null) vo.status = 1; RefreshDataStore(); }
	/// <summary>
	/// Wraps the single item in a list so it goes through the same replace-by-nid merge; a
	/// wrong-typed argument becomes a null entry that the merge skips.
	/// </summary>
	public override void AddData(object data) { AppendDataList(new NotificationListVO { notifiactions = new List<NotificationItemVO> { data as NotificationItemVO } }); }
	public override bool IsExistData(int id) { return Find(id) != null; }
	public override List<int> GetSelectIds() { return items.FindAll(x => x.select).ConvertAll(x => x.nid); }
	public override void Delete(List<int> lstIds) { if (lstIds == null) return; items.RemoveAll(x => lstIds.Contains(x.nid)); RefreshDataStore(); }
	public override void Delete(int nID) { Delete(new List<int> { nID }); }

	public override void AppendDataList(object list)
	{
		NotificationListVO nl = list as NotificationListVO;
		if (nl == null || nl.notifiactions == null) return;
		foreach (NotificationItemVO vo in nl.notifiactions)
		{
			if (vo != null) { items.RemoveAll(x => x.nid == vo.nid); items.Add(vo); }
		}
		Sort();
		RefreshDataStore();
	}

	public override int GetLeader(int nIndex) { return nIndex >= 0 && nIndex < items.Count ? items[nIndex].leader : 0; }
	public override int GetMailCount() { return items.Count; }
	/// <summary>
	/// The highest nid because of Sort, or 0 when empty.
	/// </summary>
	public override int GetMaxID() { return items.Count > 0 ? items[0].nid : 0; }
	public override int GetSelectCount() { return items.FindAll(x => x.select).Count; }
	public override int GetUnreadCount() { return items.FindAll(x => x.status == 0).Count; }
	public override void RefreshDataStore() { if (ds_ != null) ds_.SetValue(string.Empty, list_); }
	public override void ResetSelect() { items.ForEach(x => x.select = false); RefreshDataStore(); }
	public override void UpdateData(object data) { NotificationListVO nl = data as NotificationListVO; if (nl == null) return; list_ = nl; Sort(); RefreshDataStore(); }
	public override void WritePref() { }
	public override bool IsRead(int id) { NotificationItemVO vo = Find(id); return vo == null || vo.status != 0; }
	public override void SetSelect(int id, bool bSelect) { NotificationItemVO vo = Find(id); if (vo != null) vo.select = bSelect; }
}

public class MailManager
{
	public const string DataStore_MailRecv = "ds_mailListRecv";
	public const string DataStore_MailAttachments = "ds_mailAttachments";

	static MailManager instance_;
	static Facade facade_;

	// one set of mail stores per Facade (a new login makes a new Facade)
	public static MailManager Instance
	{
		get
		{
			// Rebuilt when the Facade differs, so the new instance registers fresh stores with the
			// new Facade's data store manager.
			if (instance_ == null || facade_ != Facade.Instance)
			{
				facade_ = Facade.Instance;
				instance_ = new MailManager();
			}
			return instance_;
		}
	}

	/// <summary>
	/// Holds exactly four entries, fixed in the constructor.
	/// </summary>
	Dictionary<GameStateMail.ECheckType, MailBase> mails_ = new Dictionary<GameStateMail.ECheckType, MailBase>();

	public GameStateMail.ECheckType SelectType { get; set; }

	MailManager()
	{
		mails_[GameStateMail.ECheckType.Messages] = new RecvMail(DataStore_MailRecv);
		mails_[GameStateMail.ECheckType.Sent] = new SentMail();
		mails_[GameStateMail.ECheckType.Attachment] = new RecvMail(DataStore_MailAttachments);
		mails_[GameStateMail.ECheckType.Notifications] = new NotificationMail();
		// Init registers each store, which must happen before any refresh can publish.
		foreach (MailBase m in mails_.Values) m.Init();
	}

	public MailBase GetMail(GameStateMail.ECheckType type)
	{
		MailBase m;
		// Returns null for a type outside the four set up in the constructor.
		return mails_.TryGetValue(type, out m) ? m : null;
	}

	public int GetLeader(GameStateMail.ECheckType type, int index) { MailBase m = GetMail(type); return m != null ? m.GetLeader(index) : 0; }
	public void SetSelect(GameStateMail.ECheckType type, int id, bool select) { MailBase m = GetMail(type); if (m != null) m.SetSelect(id, select); }
	/// <summary>
	/// No mailbox means read.
	/// </summary>
	public bool IsReaded(GameStateMail.ECheckType type, int id) { MailBase m = GetMail(type); return m == null || m.IsRead(id); }
	public int GetMaxID(GameStateMail.ECheckType type) { MailBase m = GetMail(type); return m != null ? m.GetMaxID() : 0; }
	public int GetMailCount(GameStateMail.ECheckType type) { MailBase m = GetMail(type); return m != null ? m.GetMailCount() : 0; }
	public int GetSelectCount(GameStateMail.ECheckType type) { MailBase m = GetMail(type); return m != null ? m.GetSelectCount() : 0; }

	public int GetAllUnreadCount()
	{
		int count = 0;
		// Sums all four mailboxes, the sent one included.
		foreach (MailBase m in mails_.Values) count += m.GetUnreadCount();
		return count;
	}

	public void DeleteSelected(GameStateMail.ECheckType type)
	{
		MailBase m = GetMail(type);
		// Deletes the ids whose select flag is set in that mailbox.
		if (m != null) m.Delete(m.GetSelectIds());
	}

	// the updateSeed reply: {mails:[...], attachments:[...], notifiactions:[...]}, each newer than the max ids sent
	public void AppendSeed(JToken data)
	{
		// Non-object replies are ignored; absent or non-array keys skip that mailbox.
		if (data == null || data.Type != JTokenType.Object) return;
		// Each array is deserialized into VOs and merged, not replaced, through AppendDataList.
		if (data["mails"] is JArray recv) GetMail(GameStateMail.ECheckType.Messages).AppendDataList(new MailListVO { mails = recv.ToObject<List<MailItemVO>>() });
		if (data["attachments"] is JArray att) GetMail(GameStateMail.ECheckType.Attachment).AppendDataList(new MailListVO { mails = att.ToObject<List<MailItemVO>>() });
		if (data["notifiactions"] is JArray ntf) GetMail(GameStateMail.ECheckType.Notifications).AppendDataList(new NotificationListVO { notifiactions = ntf.ToObject<List<NotificationItemVO>>() });
	}
}
