/*
 * Binds one notification row to a NotificationItemVO and follows the same pattern as the mail row
 * link. Link replaces any existing data link on the node, sets the index, caches the child nodes
 * and wires the clicks before Sync. It differs in a few ways: the picture always reads from the
 * notifications store, selection always targets the Notifications folder, and the texts are
 * localized keys filled with the notification's actors.
 */
using UnityEngine;
using FC;
using FC.UI;

public class NotificationItemDataLink : UIDataLink
{
    private NotificationItemVO m_MailItem;

    private UINode m_CheckedNode;
    private UILabel m_FromeLabel;
    private UILabel m_SubjectLabel;
    private UILabel m_TimeLabel;
    
    private int Index = 0;

    public static NotificationItemDataLink Link(UINode go, string dsID, string path, int nindex)
    {
        
        // Removes whichever UIDataLink the reused row carried, even one of another row type, so
        // that only this link drives the node.
        UIDataLink oldLink = go.GetComponent<UIDataLink>();
        if (null != oldLink)
        {
            DestroyImmediate(oldLink);
        }
        NotificationItemDataLink result = go.GetComponent<NotificationItemDataLink>();
        if (result == null)
        {
            result = go.gameObject.AddComponent<NotificationItemDataLink>();
        }
        result.dataStoreID = dsID;
        result.dataPath = path;
        // Set before initialization, because the leader lookup and the picture path both use it.
        result.Index = nindex;
        result.InitNotificationItemDataLink(go);
        result.Sync();
        return result;
    }
	
    public void InitNotificationItemDataLink(UINode go)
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

        // The leader is looked up for the currently selected folder, but the picture path below is
        // fixed to "ds_mailNotifications" and "notifiactions[i].leader"; for Index 0 that is
        // "notifiactions[0].leader".
        int leaderid = MailManager.Instance.GetLeader(MailManager.Instance.SelectType, Index);
        if (leaderid > 0)
        {
            UIHelper.Visiable(logonode, false);
            UIHelper.Visiable(uipicnode, true);

            UIDataLinkPicture udp = uipicnode.refObject.GetComponent<UIDataLinkPicture>();
            if (null != udp)
            {
                DestroyImmediate(udp);
            }
            UIDataLinkPicture.Link(uipicnode.refObject, "ds_mailNotifications", "notifiactions[" + Index + "].leader");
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

        // Selection is stored under the Notifications folder by nid, whatever SelectType is. The
        // checkmark then reads select back from the same object.
        MailManager.Instance.SetSelect(GameStateMail.ECheckType.Notifications, m_MailItem.nid, !m_MailItem.select);

        UIHelper.Visiable(m_CheckedNode, m_MailItem.select);
        GameStateMail.EmitterUpdateDelete();
    }

    /// <summary>
    /// Every row opens "MailNotificationInfo" with the notification and its index, whatever folder
    /// is selected.
    /// </summary>
    void OnClickMailItem(GameObject go)
    {
        Facade.Instance.stateManager.PushState("MailNotificationInfo", new ParamObj(m_MailItem, Index));
    }
     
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
        this.m_MailItem = (data as NotificationItemVO);
        if (this.m_MailItem == null)
            return;

        // Runs before the labels are filled, on the same object, so that the subject formatting
        // below sees the converted actions.
        NotificationListVO.ConvertActionString(m_MailItem);

        bool isReaded = MailManager.Instance.IsReaded(MailManager.Instance.SelectType, m_MailItem.nid);
        string color = isReaded ? "gray" : "general";

        // sender and subject are localization keys; the subject is formatted with the
        // notification's actors.
        UIHelper.SetData(m_FromeLabel, StringUtil.GetString(m_MailItem.sender));
        UIHelper.SetData(m_SubjectLabel, StringUtil.GetString(m_MailItem.subject, m_MailItem.actors));

        UIHelper.SetLabelColor(m_FromeLabel, color);
        UIHelper.SetLabelColor(m_SubjectLabel, color);
        
        // timestamp is read as Unix time, converted to local time and shown in its default string
        // form.
        UIHelper.SetData(m_TimeLabel, PrivetorLab.Core.KTime.FromUnixTime(m_MailItem.timestamp).ToLocalTime().ToString());
        UIHelper.SetLabelColor(m_TimeLabel, color);
        UIHelper.Visiable(m_CheckedNode, m_MailItem.select);

        // Lets a visible mail state refresh its delete state after each row update.
        GameStateMail state = Facade.Instance.stateManager.GetState("mail") as GameStateMail;
        if (state != null && state.isShow)
        {
            state.UpdateDelete();
        }
    }
}
