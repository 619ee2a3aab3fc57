/*
 * Keeps the player's sent mails in memory, publishes them to the "ds_mailListSent" data store and
 * saves them as JSON in PlayerPrefs under a key tied to the player's uid. Init must run first: it
 * registers the store and loads the saved list. Most changes then re-sort the list, push it to the
 * store and write it back to prefs. Selection flags live on the mail objects themselves. Sent mail
 * always counts as read, with no unread count.
 */
using UnityEngine;
using FC;
using FC.DS;
using System.Collections.Generic;

public class SentMail : MailBase 
{
	public const string DataStore_MailSent = "ds_mailListSent";
	
	private DataStoreClass<MailListVO> m_sentMailListDataStore;
	private MailListVO m_SentMailList = new MailListVO();
	
	/// <summary>
	/// Built when the object is created, so the key uses the uid at that moment; one uid of 42
	/// gives "42_SentMailListPref".
	/// </summary>
	public readonly string Pref_MailSent = PlayerInfoUtil.uid.ToString() + "_SentMailListPref";
	
	public override void	Init()
	{
		m_sentMailListDataStore = new DataStoreClass<MailListVO>(SentMail.DataStore_MailSent, null);
        Facade.Instance.dataStoreManager.Register(m_sentMailListDataStore);
		
		string jsonStr = PlayerPrefs.GetString(Pref_MailSent);
		
		// The store gets the parsed object here and gets it again on each RefreshDataStore call.
		m_SentMailList = JSON.ParseObject<MailListVO>(jsonStr);
		
		m_sentMailListDataStore.SetValue(string.Empty, m_SentMailList);
        MailListVO.Sort(m_SentMailList);
	}
	
    /// <summary>
    /// Marks the matching mails with status 1 in memory only; the store is not refreshed and prefs
    /// are not written here.
    /// </summary>
    public override void SetReaded(int id)
    {
        if (m_SentMailList == null || m_SentMailList.mails == null)
            return;
        foreach (MailItemVO item in m_SentMailList.mails)
        {
            if (item == null)
                continue;
            if (item.mailId == id)
            {
                item.status = 1;
            }
        }
    }
    
    public override void	AddData(object data)
    {
		MailItemVO vo = data as MailItemVO;
		if (vo == null)
			return;
		
		if (m_SentMailList == null)
			m_SentMailList = new MailListVO();
		
		if (m_SentMailList.mails == null)
			m_SentMailList.mails = new List<MailItemVO>();
		
		//如果有重复ID的邮件，删除
		m_SentMailList.mails.RemoveAll( x=> x.mailId == vo.mailId);
		
		m_SentMailList.mails.Add(vo);
		MailListVO.Sort(m_SentMailList);
		
		RefreshDataStore();
		WritePref();
	}
	
	public override bool	IsExistData(int id)
	{
		if (m_SentMailList == null || m_SentMailList.mails == null)
			return false;
		
		return  m_SentMailList.mails.Exists(x=> x.mailId == id);
	}
	
	public override List<int>	GetSelectIds()
	{
		// Returns null when no list exists, but an empty list when there are mails and none is
		// selected.
		if (m_SentMailList == null || m_SentMailList.mails == null)
			return null;
		
		List<int> lstIds = new List<int>();
		
        foreach (MailItemVO mail in m_SentMailList.mails )
		{
			if(mail == null)
				continue;

			if(mail.select)
			{
				lstIds.Add(mail.mailId);
			}
		}
		return lstIds;
	}
	
	public override void	Delete(List<int> lstIds)
	{
		if(lstIds == null)
			return;
		
		// Nothing is refreshed or saved for an empty id list; ids that are not present are simply
		// skipped.
		if (lstIds.Count >0 && m_SentMailList != null && m_SentMailList.mails != null)
		{

			foreach (int id in lstIds)
			{
				m_SentMailList.mails.RemoveAll(x=>x.mailId == id);
			}
			
            RefreshDataStore();
			WritePref();
		}
	}
	
    public override void AppendDataList(object list)
    {
        MailListVO ml = list as MailListVO;

        if(ml == null || ml.mails == null || ml.mails.Count <= 0)
            return;

		if (m_SentMailList == null)
			m_SentMailList = new MailListVO();

		if (m_SentMailList.mails == null)
			m_SentMailList.mails = new List<MailItemVO>();
			
		// Keeps the list to at most 100 mails: when it is already at 100, the list is sorted and
		// its last entry dropped before each add. For example, 100 stored mails plus 3 appended
		// still leaves 100. Appended mails are not checked for duplicate ids, unlike AddData.
		foreach(MailItemVO vo in ml.mails)
		{
            if (m_SentMailList.mails.Count >= 100)
            {
                MailListVO.Sort(m_SentMailList);
                m_SentMailList.mails.RemoveAt(m_SentMailList.mails.Count-1);
            }
			m_SentMailList.mails.Add(vo);
		}
		
		MailListVO.Sort(m_SentMailList);
		
		RefreshDataStore();
		WritePref();
	}
	
	/// <summary>
	/// Wraps the single id in a list so the same removal, refresh and save path is used.
	/// </summary>
	public override void Delete(int nID)
	{
		List<int> lstIds = new List<int>();
		lstIds.Add(nID);
		Delete(lstIds);
	}
	
	public override int	GetLeader(int nIndex)
	{
		int id = 0;
		
		// Out-of-range or null entries give 0, which the row links treat as having no leader. A
		// negative index is not guarded against.
		if(m_SentMailList != null && m_SentMailList.mails != null && nIndex < m_SentMailList.mails.Count)
		{
			MailItemVO vo = m_SentMailList.mails[nIndex];
			if(vo != null)
			{
				id = vo.leader;
			}
		}
		return id;
	}
	
	public override int	GetMailCount()
	{
		int count = 0;
		
		if(m_SentMailList != null && m_SentMailList.mails != null)
		{
			count = m_SentMailList.mails.Count;
		}
		
		return count;
	}
	
	public override int	GetMaxID()
	{
		int nMaxID = 0;
		if (m_SentMailList != null && m_SentMailList.mails != null)
		{
			// Takes the id of the first mail, so it depends on the order left by MailListVO.Sort;
			// an empty or missing list gives 0.
			if (m_SentMailList.mails.Count > 0)
				nMaxID = m_SentMailList.mails[0].mailId;
		}
		return nMaxID;
	}
	
	public override int	GetSelectCount()
	{
        return MailListVO.GetSelectCount(m_SentMailList);
	}
	
	/// <summary>
	/// Sent mail never counts as unread.
	/// </summary>
	public override int	GetUnreadCount()
	{
		return 0;
	}
	
	public override void   RefreshDataStore()
	{
		if (m_SentMailList == null || m_sentMailListDataStore == null)
            return;
        m_sentMailListDataStore.SetValue(string.Empty, m_SentMailList);
	}
	
    public override void	ResetSelect()
    {
        if (m_SentMailList == null || m_SentMailList.mails == null)
            return;

        for (int i = 0; i < m_SentMailList.mails.Count; i++)
        {
            if(m_SentMailList.mails[i] == null)
                continue;

            m_SentMailList.mails[i].select = false;
        }

        RefreshDataStore();
		WritePref();
    }
    
    /// <summary>
    /// Replaces the whole list with the given object rather than merging, then sorts, publishes and
    /// saves it.
    /// </summary>
    public override void UpdateData(object data)
    {
        MailListVO ml = data as MailListVO;
        if (ml == null)
			return;

        m_SentMailList = ml;
        MailListVO.Sort(m_SentMailList);
		
        RefreshDataStore();
        WritePref();
    }
    
    public override void WritePref()
    {
        if (m_SentMailList == null)
            return;
        string jsonStr = JSON.SerializeObject(m_SentMailList);
        PlayerPrefs.SetString(Pref_MailSent, jsonStr);
        
    }
    
    public override bool IsRead(int id)
    {
        return true;
    }
    
    /// <summary>
    /// Changes the flag on every mail with this id and saves to prefs, but does not refresh the
    /// data store.
    /// </summary>
    public override void SetSelect(int id, bool bSelect)
    {
        if (m_SentMailList == null || m_SentMailList.mails == null)
            return;
        for (int i = 0; i < m_SentMailList.mails.Count; i++)
        {
            if(m_SentMailList.mails[i] == null)
                continue;

            if (id == m_SentMailList.mails[i].mailId)
            {
                m_SentMailList.mails[i].select = bSelect;
            }
        }

		WritePref();
	}
}
