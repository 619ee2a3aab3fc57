/*
 * Holds the guild-screen data types and the list-row bindings that display them. CrestSetting
 * stores five crest ids, and GuildCrestUtil turns them into sprite names and table-driven tint
 * colors on a preview node. The UIDataLink subclasses receive row data through OnDataChanged, fill
 * labels on their own node, and report clicks through actions.Emit with constant event names.
 * GuildEventItemDataLink formats a feed event into one localized line prefixed by its age, and
 * GuildMemberItemDataLink shows a member's title and last-login age. The plain list classes wrap a
 * List so a set of rows can be passed around as one object.
 */
using System.Collections.Generic;
using UnityEngine;
using FC.UI;

/// <summary>
/// Crest made of a shape, a style, an emblem and two color ids; the ids are used both as sprite
/// names and as keys into the crest color table.
/// </summary>
public class CrestSetting
{
    public int crestShapeID;
    public int crestStyleID;
    public int crestEmblemID;
    public int crestBaseColorID;
    public int crestPrimaryColorID;

    public CrestSetting(int shape, int style, int emblem, int baseColor, int primaryColor)
    {
        this.crestShapeID = shape;
        this.crestStyleID = style;
        this.crestEmblemID = emblem;
        this.crestBaseColorID = baseColor;
        this.crestPrimaryColorID = primaryColor;
    }

    public CrestSetting() 
    {
        this.crestShapeID = 0;
        this.crestStyleID = 0;
        this.crestEmblemID = 0;
        this.crestBaseColorID = 0;
        this.crestPrimaryColorID = 0;
    }

    /// <summary>
    /// Value comparison of all five ids, not reference equality; other must not be null.
    /// </summary>
    public bool IsEqual(CrestSetting other)
    {
        return this.crestShapeID == other.crestShapeID && this.crestStyleID == other.crestStyleID
            && this.crestEmblemID == other.crestEmblemID &&  this.crestBaseColorID == other.crestBaseColorID
            && this.crestPrimaryColorID == other.crestPrimaryColorID;
    }

    /// <summary>
    /// Copies other's ids into this instance instead of returning a new object, so existing
    /// references see the change.
    /// </summary>
    public void Clone(CrestSetting other){
        this.crestShapeID = other.crestShapeID;
        this.crestStyleID = other.crestStyleID;
        this.crestEmblemID = other.crestEmblemID;
        this.crestBaseColorID = other.crestBaseColorID;
        this.crestPrimaryColorID = other.crestPrimaryColorID;

    }

}

public class CrestColorList{
    public List<GDS_CrestColor> list = new List<GDS_CrestColor>();

    public CrestColorList()
    {
    }

}
public static class GuildCrestUtil{
 

    /// <summary>
    /// Scans the crest color table and uses the first entry whose id matches. The 0-255 channels
    /// are scaled to 0-1, e.g. R 128 becomes about 0.502, with alpha 1. An unknown id logs an error
    /// and returns white.
    /// </summary>
    public static Color GetColorByCrestID(int id){
        foreach (GDS_CrestColor item in GDSUtil.gdsVO.CrestColor)
        {
            if (item.CrestColorID == id)
            {
                float R = item.CrestColorR / 255f;
                float G = item.CrestColorG / 255f;
                float B = item.CrestColorB / 255f;
                return new Color(R,G,B,1);
            }
        }
        FC.Debug.LogError("CrestColor does not exist!");
        return new Color(1,1,1,1);
    }

    /// <summary>
    /// A null preview or setting leaves the preview unchanged.
    /// </summary>
    public static void UpdateCrestPreview(UINode crestPreview, CrestSetting data)
    {
        if (crestPreview == null || data == null)
        {
            return;
        }

        UIReference shape = crestPreview.GetUINode("cp_shape") as UIReference;
        UIReference style = crestPreview.GetUINode("cp_style") as UIReference;
        UIReference emblem = crestPreview.GetUINode("cp_emblem") as UIReference;

        UISpriteAtlas shapeAtlas = shape.GetUINode("shapeAtlas") as UISpriteAtlas;
        UISpriteAtlas styleAtlas = style.GetUINode("styleAtlas") as UISpriteAtlas;
        UISpriteAtlas emblemAtlas = emblem.GetUINode("emblemAtlas") as UISpriteAtlas;

        // Sprite names are the ids in decimal, e.g. shape id 3 selects sprite "3".
        shapeAtlas.spriteName = data.crestShapeID.ToString();

        styleAtlas.spriteName = data.crestStyleID.ToString();
        emblemAtlas.spriteName = data.crestEmblemID.ToString();

        // Only the style and emblem layers are tinted (base and primary color); the shape keeps
        // its sprite's colors.
        styleAtlas.color = GetColorByCrestID(data.crestBaseColorID);
        emblemAtlas.color = GetColorByCrestID(data.crestPrimaryColorID);
    }

}

/// <summary>
/// Turns a GuildEvent into one localized feed line with its age in front and writes it to the
/// "eventValue" label.
/// </summary>
public class GuildEventItemDataLink : UIDataLink
{
    public enum ForwardType {
        Card,
        TypeCount
    }

    GuildEvent eventData;

    /// <summary>
    /// Set to Card with the card key in keyData for summon, find and boss-start events.
    /// </summary>
    private ForwardType eType;
    private string keyData;
    public override void OnDataChanged(System.Object data)
    {
        // Data that is not a GuildEvent becomes null, and setContent then leaves the label as it
        // was.
        eventData = data as GuildEvent;
        UINode root = this.GetComponent<UINode>();
        UILabel label = root.GetUINode("eventValue") as UILabel;
        setContent(label);
    }

    void setContent(UILabel label)
    {
        if (eventData == null) return;
        // Works on a copy with a cloned actor array, so the localized replacements below do not
        // alter the caller's event.
        eventData = new GuildEvent { type = eventData.type, actor = eventData.actor == null ? null : (string[])eventData.actor.Clone(), create = eventData.create };

        string key = string.Empty;

        // The type picks the string key, and some actor entries are swapped for localized text
        // before they fill the key's placeholders. Example: type 5 with actor[2] "2" shows the
        // officer title.
        switch(eventData.type)
        {
        case 1:
            key = "guild.feeds.create";
            break;
        case 2:
            key = "guild.feeds.join";
            break;
        case 3:
            key = "guild.feeds.left";
            break;
        case 4:
            key = "guild.feeds.kick";
            break;
        case 5:
            key = "guild.feeds.promote";
            eventData.actor[2] = GetTitleByType(eventData.actor[2]);			
            break;
        case 6:
            key = "guild.feeds.demote";
            eventData.actor[2] = GetTitleByType(eventData.actor[2]);
            break;
        case 7:
            key = "guild.feeds.joinRuleChange";
            eventData.actor[1] = GetJoinRuleByType(eventData.actor[1]);
            break;
        // Type 8 returns before formatting, so the label keeps its previous text.
        case 8:
            return;
        case 9:
            // The card key is saved before actor[1] is replaced by the card's display name.
            if (eventData.actor[1] != null && eventData.actor[1].Length > 0)
            {
                eType = ForwardType.Card;
                keyData = eventData.actor[1];
            }
            key = "guild.feeds.summon";
            eventData.actor[1] = StringUtil.GetString("card.name." + eventData.actor[1]);
            break;
        case 11:
            key = "guild.feeds.disband";
            break;
        case 12:
            key = "guild.feeds.unDisband";
            break;
        // Unlike type 9, the card key is stored without an emptiness check.
        case 10:
            key = "guild.feeds.find";
            eType = ForwardType.Card;
            keyData = eventData.actor[1];
            eventData.actor[1] = StringUtil.GetString("card.name." + eventData.actor[1]);
            break;
        case 13:
            key = "guild.feeds.scrollFound";
            eventData.actor[1] = StringUtil.GetString("item.name." + eventData.actor[1]);
            break;
        case 14:
            key = "guild.feeds.bossStart";
            if (eventData.actor[2] != null && eventData.actor[2].Length > 0)
            {
                eType = ForwardType.Card;
                keyData = eventData.actor[2];
            }
            eventData.actor[1] = StringUtil.GetString("boss.name." + eventData.actor[1]);
            break;   
        case 15:
            // Uses a mail text key, and rewrites actor[0] and actor[1] rather than later entries.
            key = "mail.bossEnd.body";
            eventData.actor[0] = StringUtil.GetString("boss.name." + eventData.actor[0]);
            eventData.actor[1] = StringUtil.GetString("guild.boss.result_" + eventData.actor[1]);
			break;
        case 16:
            key = "guild.feeds.editDescriptions";
            break;        
        default:
            // Unknown types are only logged; key stays empty and the line is still formatted
            // below.
            FC.Debug.Log("type:" + eventData.type);
            
            break;
        }

		// The actor array supplies the format arguments; the age and two spaces are then put in
		// front.
		string text = StringUtil.GetString(key, eventData.actor);
		text = GetDateSpan(eventData.create) + "  " + text;

        label.SetData(text);
	}


	/// <summary>
	/// An age of at least one day shows the floored day count, e.g. 2.7 days gives 2. Anything
	/// younger shows the creation time as a local short time.
	/// </summary>
	public string GetDateSpan(int create)
	{	
		System.DateTime DTimeUtC = System.DateTime.UtcNow;
		System.DateTime dtTime = fromUnixTime_UTC(create);

        System.TimeSpan span = DTimeUtC - dtTime;		
        int value = 0;
		string day_ago = string.Empty;
		if(span.TotalDays >= 1)
		{
            value = Mathf.FloorToInt((float)span.TotalDays);
			day_ago = StringUtil.GetString("guild.members.lastLogin_ago", value);
        }
        else
        {
			day_ago = PrivetorLab.Core.KTime.FromUnixTime(create).ToLocalTime().ToShortTimeString();
        }

		return day_ago;
    }

    /// <summary>
    /// Adds the second count to the Unix epoch, e.g. 86400 gives one day after it. Callers subtract
    /// the result from UtcNow, so it is treated as UTC.
    /// </summary>
    public static System.DateTime fromUnixTime_UTC(int d)
    {
        return new System.DateTime(1970,1,1).AddSeconds(d);
    }

	/// <summary>
	/// "1", "2" and "3" map to leader, officer and elite; any other string, including null, maps to
	/// member.
	/// </summary>
	public static string GetTitleByType(string type)
	{
		if(type == "1")
		{
			return StringUtil.GetString("guild.title.leader");
		}
		else if(type == "2")
		{
			return StringUtil.GetString("guild.title.officer");
		}
		else if(type == "3")
		{
			return StringUtil.GetString("guild.title.elite");
		}
		return StringUtil.GetString("guild.title.member");
	}

	/// <summary>
	/// "1" means anyone may join and "2" means approval; every other value, including null, falls
	/// back to invite.
	/// </summary>
	public static string GetJoinRuleByType(string type)
	{
		if(type == "1")
		{
			return StringUtil.GetString("guild.rule.anyone");
		}
		else if(type == "2")
		{
			return StringUtil.GetString("guild.rule.approval");
		}
		return StringUtil.GetString("guild.rule.invite");
	}

}

public class GuildItemData
{
    public GuildItem item;
    /// <summary>
    /// When true the row is a "show more" entry rather than a guild, and item is not displayed.
    /// </summary>
    public bool showMore;
    public GuildItemData()
    {

    }
}

public class GuildItemDataList
{
    public List<GuildItemData> list = new List<GuildItemData>();

    public GuildItemDataList()
    {

    }
}

public class GuildEventItemList
{
    public List<GuildEvent> list = new List<GuildEvent>();
    public GuildEventItemList() {
    
    }

}

public class GuildMemberItemData
{
    public GuildMemberVO member;

    public string leaderAlias;
    public string officerAlias;
    public string eliteAlias;
    public string memberAlias;

}

public class GuildMemberItemList
{

    public List<GuildMemberItemData> list = new List<GuildMemberItemData>();
    public GuildMemberItemList()
    {

    }



}
/// <summary>
/// Binds a guild search row, either a guild summary or a "show more" entry, and emits the matching
/// click event.
/// </summary>
public class GuildItemDataLink : UIDataLink
{
    public const string Event_ClickNormalPal = "ClickNormalPal";
    public const string Event_ClickShowMore = "ClickShowMore";

    private GuildItemData guildItemData;

    

    public override void OnDataChanged(System.Object data)
    {
        guildItemData = data as GuildItemData;
        // Null data returns before any listener is bound or any pad is toggled.
        if (guildItemData == null)
        {
            return;
        }
        UINode root = this.GetComponent<UINode>();

        if (!guildItemData.showMore)
        {
            setContent(root);
        }

        UINode normalPadNode = root.GetUINode("NormalPal");


        // onClick is assigned, not added to, so binding the same row again replaces the handler
        // instead of stacking it.
        UIEventListener normalListener = UIEventListener.Get(normalPadNode.gameObject);
        normalListener.onClick = OnClickNormalPadNode;
      

        UINode showmorePadNode = root.GetUINode("Showmore");
        normalListener = UIEventListener.Get(showmorePadNode.gameObject);
        normalListener.onClick = OnClickShowMoreNode;


        // Exactly one of the two pads is visible, chosen by showMore.
        normalPadNode.gameObject.SetActive(!guildItemData.showMore);
        showmorePadNode.gameObject.SetActive(guildItemData.showMore);

    }

    void setContent(UINode root)
    {
        if (guildItemData.item == null)
        {
            return;
        }

        UILabel indexLabel = root.GetUINode("index") as UILabel;
        indexLabel.SetData(guildItemData.item.rank);

        UILabel nameLabel = root.GetUINode("name") as UILabel;
        nameLabel.SetData(guildItemData.item.name);

        UILabel membersLabel = root.GetUINode("members") as UILabel;
        // Shown as current over maximum, e.g. "12/30".
        string members = guildItemData.item.members.ToString() + "/" + guildItemData.item.maxMember.ToString();
        membersLabel.SetData(members);

        UILabel mightLabel = root.GetUINode("might") as UILabel;
        mightLabel.SetData(guildItemData.item.mights.ToString());

        UILabel ruleLabel = root.GetUINode("rule") as UILabel;
        // Join types 1-3 use the same rule keys as GetJoinRuleByType; any other value logs an
        // error and leaves the label unchanged.
        switch (guildItemData.item.joinType)
        {
            case 1:
                ruleLabel.SetData(StringUtil.GetString("guild.rule.anyone"));
                break;
            case 2:
                ruleLabel.SetData(StringUtil.GetString("guild.rule.approval"));
                break;
            case 3:
                ruleLabel.SetData(StringUtil.GetString("guild.rule.invite"));
                break;
            default:
                FC.Debug.LogError("error join type! value: " + guildItemData.item.joinType.ToString());
                break;
        }
    }


    private void OnClickNormalPadNode(GameObject obj)
    {
        if (guildItemData == null)
        {
            return;
        }
        actions.Emit(Event_ClickNormalPal, guildItemData.item);
    }

    private void OnClickShowMoreNode(GameObject obj)
    {

        // Sent with no payload, unlike the leaderboard row, which also sends the item.
        actions.Emit(Event_ClickShowMore);

    }


}
/// <summary>
/// Leaderboard version of GuildItemDataLink: the rank is shown as text, there is no join-rule
/// label, and only the visible pad gets a click handler.
/// </summary>
public class GuildLeaderBoardItemDataLink : UIDataLink
{
    public const string Event_ClickNormalPal = "ClickNormalPal";
    public const string Event_ClickShowMore = "ClickShowMore";

    private GuildItemData guildItemData;



    public override void OnDataChanged(System.Object data)
    {
        guildItemData = data as GuildItemData;
        if (guildItemData == null)
        {
            // Null data logs a warning and leaves the row untouched.
            FC.Debug.LogWarning("Fuck!! The data is null..From GuildLeaderBoardItemDataLink");
            return;
        }
        UINode root = this.GetComponent<UINode>();

        UINode showmorePadNode = root.GetUINode("Showmore");
        UINode normalPadNode = root.GetUINode("NormalPal");

        if(guildItemData.showMore == true){
            showmorePadNode.gameObject.SetActive(true);
            normalPadNode.gameObject.SetActive(false);
            UIEventListener showMoreListener = UIEventListener.Get(showmorePadNode.gameObject);
            showMoreListener.onClick = OnClickShowMoreNode;
        }else{
            showmorePadNode.gameObject.SetActive(false);
            normalPadNode.gameObject.SetActive(true);

            UILabel indexLabel = root.GetUINode("index") as UILabel;
            indexLabel.SetData(guildItemData.item.rank.ToString());

            UILabel nameLabel = root.GetUINode("name") as UILabel;
            nameLabel.SetData(guildItemData.item.name);

            UILabel membersLabel = root.GetUINode("members") as UILabel;
            membersLabel.SetData(guildItemData.item.members.ToString() + "/" + guildItemData.item.maxMember.ToString());

            UILabel mightLabel = root.GetUINode("might") as UILabel;
            mightLabel.SetData(guildItemData.item.mights.ToString());

            UIEventListener normalListener = UIEventListener.Get(normalPadNode.gameObject);
            normalListener.onClick = OnClickNormalPadNode;
        }

    }
    
    private void OnClickNormalPadNode(GameObject obj)
    {
        if (guildItemData == null)
        {
            return;
        }
        actions.Emit(Event_ClickNormalPal, guildItemData.item);
    }

    private void OnClickShowMoreNode(GameObject obj)
    {

        actions.Emit(Event_ClickShowMore, guildItemData.item);

    }


}
/// <summary>
/// Binds one member row; clicking the row emits the member's uid, type and name.
/// </summary>
public class GuildMemberItemDataLink : UIDataLink
{
    public const string Event_ClickGuildMember = "ClickGuildMember";

    GuildMemberItemData memberData;

    UINode selectedMask;
    public int member_uid;
	int member_type;
	string member_name = string.Empty;

    public override void OnDataChanged(System.Object data)
    {
        this.memberData = data as GuildMemberItemData;

        if (this.memberData == null)
        {
            return;
        }
        // Cached so the click handler can emit them without reading memberData again.
        member_uid = memberData.member.uid;
		member_type = memberData.member.memberType;
		member_name = memberData.member.name;

        UINode root = this.GetComponent<UINode>();

        // Kept so EnableSelectedMask can toggle the highlight later.
        selectedMask = root.GetUINode("SelectedMask");

        UILabel playerName = root.GetUINode("PlayerName") as UILabel;
        playerName.SetData(memberData.member.name);

        UILabel titleValue = root.GetUINode("titleValue") as UILabel;
        setTitle(titleValue);

        UILabel levels = root.GetUINode("Levels") as UILabel;
        levels.SetData(memberData.member.level);

        UILabel might = root.GetUINode("might") as UILabel;
        might.SetData(memberData.member.mights);

        UILabel lastLogin = root.GetUINode("lastLogin") as UILabel;
        setLastLogin(lastLogin);

        UIEventListener normalListener = UIEventListener.Get(root.gameObject);
        normalListener.onClick = OnClickGuildMember;

    }

    /// <summary>
    /// A non-empty alias for the member's rank wins over the default localized title, e.g. type 2
    /// with an empty officerAlias shows the default officer title. Types other than 1-3 use the
    /// member alias or default.
    /// </summary>
    void setTitle(UILabel label)
    {
        switch(memberData.member.memberType)
        {
            case 1:
                string leaderTitle = (memberData.leaderAlias!= null && memberData.leaderAlias.Length > 0) ? memberData.leaderAlias : StringUtil.GetString("guild.title.leader");
                label.SetData(leaderTitle);
                break;
            case 2:
                string officerTitle = (memberData.officerAlias != null && memberData.officerAlias.Length > 0) ? memberData.officerAlias : StringUtil.GetString("guild.title.officer");
                label.SetData(officerTitle);
                break;
            case 3:
                string eliteTitle = (memberData.eliteAlias != null && memberData.eliteAlias.Length > 0) ? memberData.eliteAlias : StringUtil.GetString("guild.title.elite");
                label.SetData(eliteTitle);
                break;
            case 4:
                string memberTitle = (memberData.memberAlias != null && memberData.memberAlias.Length > 0) ? memberData.memberAlias : StringUtil.GetString("guild.title.member");
                label.SetData(memberTitle);
                break;
            default:
                string defaultTitle = (memberData.memberAlias != null && memberData.memberAlias.Length > 0) ? memberData.memberAlias : StringUtil.GetString("guild.title.member");
                label.SetData(defaultTitle);
                break;

        }
    }

    void setLastLogin(UILabel label)
    {
        System.DateTime DTimeUtC = System.DateTime.UtcNow;
        System.DateTime dtTime = GuildEventItemDataLink.fromUnixTime_UTC(memberData.member.lastLogin);

        System.TimeSpan span = DTimeUtC - dtTime;
        int value = 0;

        // Older than 9 days shows a fixed text; 1 to 9 days shows floored days (exactly 9.0 still
        // counts as days); at least an hour shows floored hours, e.g. 3.5 hours gives 3; otherwise
        // the "just now" key.
        if (span.TotalDays > 9)
        {
            label.SetData(StringUtil.GetString("guild.members.lastLogin_ago3"));

        }
        else if (span.TotalDays >= 1)
        {
            value = Mathf.FloorToInt((float)span.TotalDays);
            label.SetData(StringUtil.GetString("guild.members.lastLogin_ago", value));
        }
        else if (span.TotalHours >= 1)
        {
            value = Mathf.FloorToInt((float)span.TotalHours);
            label.SetData(StringUtil.GetString("guild.members.lastLogin_ago2", value));
        }
        else
        {
            label.SetData(StringUtil.GetString("guild.members.lastLogin_0"));
        }
    }

    public void EnableSelectedMask(bool flag)
    {
        // Does nothing before OnDataChanged has found the mask; Unity's bool check also treats a
        // destroyed mask as missing.
        if (selectedMask)
        {
            selectedMask.gameObject.SetActive(flag);
        }
    }

    public void OnClickGuildMember(GameObject obj){
		actions.Emit(Event_ClickGuildMember, member_uid, member_type, member_name);
    }

}

/// <summary>
/// Shop row with a purchase count adjusted by plus and minus buttons.
/// </summary>
public class GuildShopItemDataLink : UIDataLink
{
    //event name
    public const string Event_ClickGuildItemBuy = "EventClickGuildItemBuy";
    
	private UILabel buyCountLabel;
	private int _curBuyItemCount = 1;
	
	public override void OnDataChanged(System.Object data){
	
		UINode root = GetComponent<UINode>();
	
		buyCountLabel = root.GetUINode("buyItemCount") as UILabel;
		// The count goes back to 1 whenever the row is bound to new data.
		_curBuyItemCount = 1;
		buyCountLabel.SetData(1);
	
		UINode buyItemBtn = root.GetUINode("BuyItem");
		UIEventListener.Get(buyItemBtn.gameObject).onClick = onBuyItems;
	
		UINode plus = root.GetUINode("Amount_Plus_Button");
		UIEventListener.Get(plus.gameObject).onClick = onPlusBtnClick; 
	
		UINode minus = root.GetUINode("Amount_Minus_Button");
		UIEventListener.Get(minus.gameObject).onClick = onMinusBtnClick;
		
	}

	private void onMinusBtnClick(GameObject obj){
		// The count never drops below 1: at 3 a press gives 2, and at 1 it stays 1.
		if(_curBuyItemCount <= 1){
			_curBuyItemCount = 1;
		}else{
			_curBuyItemCount--;
		}
		buyCountLabel.SetData(_curBuyItemCount.ToString());
	}
	
	private void onPlusBtnClick(GameObject obj){
		// No upper limit is applied here.
		_curBuyItemCount++;
		buyCountLabel.SetData(_curBuyItemCount.ToString());
	}
	
	private void onBuyItems(GameObject obj){
	
	}
}
