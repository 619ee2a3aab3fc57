/*
 * Binds one row of the mail list to one mail and handles its clicks. The static Link method swaps
 * this component onto a row node and sets its store id, path and index. InitMailItemDataLink then
 * caches the row's child nodes, wires the clicks and sets up the sender picture, and Sync runs
 * last. OnDataChanged fills the labels from a MailItemVO. The checkbox and the row click both go
 * through MailManager.Instance.SelectType to decide which mail folder and which state they act on.
 */
using UnityEngine;
using FC;
using FC.UI;

public class MailItemDataLink : UIDataLink
{
    /// <summary>
    /// Last value received through OnDataChanged; it stays null until data arrives, and both click
    /// handlers depend on it.
    /// </summary>
    private MailItemVO m_MailItem;

    private UINode m_CheckedNode;
    private UILabel m_FromeLabel;
    private UILabel m_SubjectLabel;
    private UILabel m_TimeLabel;
    
    /// <summary>
    /// Position of this row in its list, used for the leader lookup, the picture path and the
    /// parameters of the pushed state.
    /// </summary>
    private int Index = 0;

    public static MailItemDataLink Link(UINode go, string dsID, string path, int nindex)
    {
        
        // Rows are reused across folder types, so the first UIDataLink already on the node is
        // destroyed at once, whatever its subclass, before this one is added.
        UIDataLink oldLink = go.GetComponent<UIDataLink>();
        if (null != oldLink)
        {
            DestroyImmediate(oldLink);
        }
        MailItemDataLink result = go.GetComponent<MailItemDataLink>();
        if (result == null)
        {
            result = go.gameObject.AddComponent<MailItemDataLink>();
        }
        result.dataStoreID = dsID;
        result.dataPath = path;
        // Index must be set before InitMailItemDataLink, which uses it for GetLeader and the
        // picture path; the fields that OnDataChanged reads are filled before Sync.
        result.Index = nindex;
        result.InitMailItemDataLink(go);
        result.Sync();
        return result;
    }
	
    public void InitMailItemDataLink(UINode go)
    {
        this.m_CheckedNode = go.GetUINode("CheckOKSprite");
        this.m_FromeLabel = go.GetUINode("FromeLabel") as UILabel;
        this.m_SubjectLabel = go.GetUINode("SubjectLabel") as UILabel;
        this.m_TimeLabel = go.GetUINode("TimeLabel") as UILabel;
        UIReference uipicnode = go.GetUINode("uipicRef") as UIReference;
        UIReference logonode = go.GetUINode("logoRef") as UIReference;
        UINode clickNode = go.GetUINode("ClickCheckBox");

        UIHelper.Visiable(m_SubjectLabel, true);
        UIHelper.SetClick(clickNode, OnClickCheckBox);
        UIHelper.SetClick(go, OnClickMailItem);

        int leaderid = MailManager.Instance.GetLeader(MailManager.Instance.SelectType, Index);
        string dstype = string.Empty;
        // Picks the data store that the picture link reads from. For example, Index 3 in the Sent
        // folder gives store "ds_mailListSent" and path "mails[3].leader". Any other type leaves
        // the string empty.
        switch (MailManager.Instance.SelectType)
        {
            case GameStateMail.ECheckType.Messages:
                dstype = "ds_mailListRecv";
                break;
            case GameStateMail.ECheckType.Sent:
                dstype = "ds_mailListSent";
                break;
            case GameStateMail.ECheckType.Attachment:
                dstype = "ds_mailAttachments";
                break;
        }

        // A positive leader id shows a picture bound to that mail's leader field; otherwise the
        // logo is shown instead.
        if (leaderid > 0)
        {
            UIHelper.Visiable(logonode, false);
            UIHelper.Visiable(uipicnode, true);

            // Any earlier picture link on the reused node is removed first, so the row ends up
            // with one binding.
            UIDataLinkPicture udp = uipicnode.refObject.GetComponent<UIDataLinkPicture>();
            if (null != udp)
            {
                DestroyImmediate(udp);
            }
            UIDataLinkPicture.Link(uipicnode.refObject, dstype, "mails[" + Index + "].leader");
        }
        else
        {
            UIHelper.Visiable(logonode, true);
            UIHelper.Visiable(uipicnode, false);
        }
    }

    void OnClickCheckBox(GameObject go)
    {
        if (null == m_CheckedNode || m_MailItem == null)
            return;

        // Asks the manager to flip the selection, then reads m_MailItem.select back, so the
        // checkmark reflects the change only if SetSelect updates this same object.
        MailManager.Instance.SetSelect(MailManager.Instance.SelectType, m_MailItem.mailId, !m_MailItem.select);

        UIHelper.Visiable(m_CheckedNode, m_MailItem.select);
        GameStateMail.EmitterUpdateDelete();
    }

    /// <summary>
    /// Opens a detail state that matches the current folder and passes it the mail and its row
    /// index; other folder types open nothing.
    /// </summary>
    void OnClickMailItem(GameObject go)
    {

        switch (MailManager.Instance.SelectType)
        {
            case GameStateMail.ECheckType.Messages:
                Facade.Instance.stateManager.PushState("MailMessageInfo", new ParamObj(m_MailItem, Index));
                break;
            case GameStateMail.ECheckType.Sent:
                Facade.Instance.stateManager.PushState("MailSentInfo", new ParamObj(m_MailItem, Index));
                break;
            case GameStateMail.ECheckType.Attachment:
                Facade.Instance.stateManager.PushState("MailAttachment", new ParamObj(m_MailItem, Index));
                break;

        }

    }
     
    /// <summary>
    /// Plain pair passed to PushState, holding the mail object in param1 and the row index in
    /// param2.
    /// </summary>
    public class ParamObj
    {
        public object param1;
        public object param2;

        public ParamObj(object p1, object p2)
        {
            param1 = p1;
            param2 = p2;
        }
    }

    public override void	OnDataChanged(object data)
    {
        // A null or non-MailItemVO value leaves the labels as they were.
        this.m_MailItem = (data as MailItemVO);
        if (this.m_MailItem == null)
            return;
        
        bool isReaded = MailManager.Instance.IsReaded(MailManager.Instance.SelectType, m_MailItem.mailId);
        // Read mails are drawn with the "gray" label color, unread ones with "general".
        string color = isReaded ? "gray" : "general";

        // Attachment rows show a localized admin sender and a fixed localized subject in place of
        // the mail's own fields.
        if (MailManager.Instance.SelectType != GameStateMail.ECheckType.Attachment)
        {
            UIHelper.SetData(m_FromeLabel, m_MailItem.senderName);
            UIHelper.SetData(m_SubjectLabel, m_MailItem.title);
        }
        else
        {
            string from = StringUtil.GetString("mail.string.senderAdmin");
            UIHelper.SetData(m_FromeLabel, from);
            string title = StringUtil.GetString("mail.full.subject");
            UIHelper.SetData(m_SubjectLabel, title);
        }
        
        UIHelper.SetLabelColor(m_FromeLabel, color);
        UIHelper.SetLabelColor(m_SubjectLabel, color);
        
        UIHelper.SetData(m_TimeLabel, m_MailItem.sendTime);
        UIHelper.SetLabelColor(m_TimeLabel, color);
        UIHelper.Visiable(m_CheckedNode, m_MailItem.select);

        // Once a row is refreshed, the mail state is told to update its delete state, but only
        // while it is shown.
        GameStateMail state = Facade.Instance.stateManager.GetState("mail") as GameStateMail;
        if (state != null && state.isShow)
        {
            state.UpdateDelete();
        }
    }
}
