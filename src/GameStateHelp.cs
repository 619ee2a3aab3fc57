/*
 * Builds a help screen from the help table: each section becomes a heading node followed by one
 * button per item (items with button id 100 get none), stacked vertically. Clicking a button shows
 * that item's title and content in two shared labels. OnEnter grabs the template nodes and stores
 * the heading template's y as the starting offset; CreateMenus then copies the templates into
 * m_lstNode with a BtnMenu wrapper per button in m_lstMenus, and Sort lays the nodes out. A click
 * resets every button's look through m_lstMenus before marking the clicked one, and the first
 * button is selected automatically one frame after creation.
 */
using UnityEngine;
using System.Collections.Generic;
using FC;
using FC.State;
using FC.UI;

// GameStateHelp
public class GameStateHelp : GameState
{
	public const string StateName = "help";
	
	const float BTN_HEIGHT = 72;
	const float LABEL_HEIGHT = 45;

	/// <summary>
	/// Running y position for layout; OnEnter seeds it from the heading template and Sort advances
	/// it node by node.
	/// </summary>
	float m_fOffset = 0;
	
	/// <summary>
	/// Section key (looked up as a string-table key for the heading) mapped to that section's help
	/// items.
	/// </summary>
	System.Collections.Generic.Dictionary<string, GDS_HelpItem[]> m_dicHelp = null;
	UINode m_btnClone = null;
	UINode m_TitleClone = null;
	
	UINode m_ContentInfo = null;
	UINode m_ContentTitle = null;
	
	UINode m_Parent = null;


	
	/// <summary>
	/// Headings and buttons in creation order, which is also the top-to-bottom order Sort uses.
	/// </summary>
	List<UINode> m_lstNode = new List<UINode>();
	List<BtnMenu> m_lstMenus = new List<BtnMenu>();
	
	/// <summary>
	/// Wraps one instantiated button node and binds it to a single help item and the owning state.
	/// </summary>
	public class BtnMenu
	{
		GameStateHelp m_gs = null;
		GDS_HelpItem m_HelpItem = null;
		
		UIButtonSliced m_btnNode = null;
		
		public BtnMenu()
		{}
		
		public void Init(GameStateHelp gs, UINode node, GDS_HelpItem item, UINode parent)
		{
			m_gs = gs;
			m_HelpItem = item;
			
			
			UINode uiLabel = node.GetUINode("Message");
			uiLabel.SetData(StringUtil.GetString(item.button));
			
			m_btnNode = node.GetUINode("Btn") as UIButtonSliced;
			// Routes the button's events to the shared parent node, the same handler CreateMenus
			// assigns to the node itself.
			m_btnNode.eventHandler = parent;
			
			UIEventListener evListener = UIEventListener.Get(m_btnNode.gameObject);
			evListener.onClick = OnClick;			
		}
		
		public void OnClick(GameObject obj)
		{			
			if(null == m_gs || null == m_HelpItem)
				return;

			// Button id 99 calls out to the SDK instead of showing content, so the selection look
			// is not changed.
			if(m_HelpItem.buttonId == 99)
			{
				KSDK.OpenSaleForce();
				return;
			}
			
			if(m_HelpItem.buttonId == 100)	// Submit a Problem
			{
				int playerId = PlayerInfoUtil.uid;
				// The name passed on is built as player name, underscore, world.
				string playerName = PlayerInfoUtil.name + "_" + GameStateLogin.world;

				PrivetorLab.ADS.KADS.OpenUserVoice(playerId, playerName);
				
				return;
			}


			m_gs.SetContentInfo(m_HelpItem.title, m_HelpItem.content);
			// Order matters: all buttons are set to the unselected look first, then this one is
			// marked; swapping the two calls would leave no button marked.
			m_gs.ResetBtnState();
			SetBtnState(true);

		}
		
		public void SetBtnState(bool bSelect)
		{
			// Both slice fields are assigned so the button's resting state keeps the pressed
			// (selected) or disabled (unselected) look.
			if(bSelect)
			{
				m_btnNode.slicedData = m_btnNode.pressSliceData;
				m_btnNode.normalSliceData = m_btnNode.pressSliceData;
			}
			else
			{
				m_btnNode.slicedData = m_btnNode.disableSliceData;
				m_btnNode.normalSliceData = m_btnNode.disableSliceData;
			}
			
		}
	}

	#region GameState Members
	
	public GameStateHelp() { }
	
	/// <summary>
	/// Gets the Id of the state.
	/// </summary>
	public override string id { get { return GameStateHelp.StateName; } }
	
	public override void Initialize()
	{

	}
	
	public override void Dispose()
	{
		base.Dispose();
	}

	/// <summary>
	/// Returning to this state re-activates the back-button menu and the background, which other
	/// states may have replaced.
	/// </summary>
	protected override void OnContinued(string prevID)
	{
		SetMenuAndBackground();
	}
	
	protected override void OnEnter(System.Object data)
	{
		m_dicHelp = GDSUtil.gdsVO.help;
		UIScreen screen = CreateScreen("Help");
		
		m_ContentTitle = screen.GetUINode("TitleLabel");
		m_ContentInfo = screen.GetUINode("ContentLabel");
		m_btnClone = screen.GetUINode("BtnClone");
		m_TitleClone = screen.GetUINode("TitleClone");
		
		m_Parent = screen.GetUINode("Parent");
		
		// Must run before CreateMenus, because Sort (called from it) starts placing nodes at this
		// offset.
		m_fOffset = m_TitleClone.position.y;
		
		UINode closeNode = screen.GetUINode("close");
		UIEventListener evListener = UIEventListener.Get(closeNode.gameObject);
		evListener.onClick = this.OnClose;
		
		CreateMenus();
		
		UINode whole = screen.GetUINode("WholePanel");
		
		// The templates are moved out of the list parent and hidden only after CreateMenus has
		// copied them, so the copies stay active.
		m_btnClone.parent = whole;
		m_btnClone.transform.parent = whole.transform;
		
		m_TitleClone.parent = whole;
		m_TitleClone.transform.parent = whole.transform;
		
		m_btnClone.gameObject.SetActive(false);
		m_TitleClone.gameObject.SetActive(false);

		SetMenuAndBackground();
		
		PushScreen(screen);
	}

	void SetMenuAndBackground()
	{
		// Set menu
		GameStateMenu.MenuData menu = new GameStateMenu.MenuData();
		
		menu.AddMenuItem("back", "sidebar.common.back", "PopState", null, false, false);
		ActiveState(GameStateMenu.StateName, menu);

		// set background
		ActiveState(GameStateBackground.StateName, "Art/Common/background/common_bg");
	}

	/// <summary>
	/// Both lists are cleared first, so calling it again rebuilds from scratch instead of
	/// appending.
	/// </summary>
	void CreateMenus()
	{
		m_lstNode.Clear();
		m_lstMenus.Clear();

		if(null == m_dicHelp || null == m_btnClone || null == m_TitleClone)
			return;
		
		// Headings appear in the dictionary's enumeration order.
		foreach(KeyValuePair<string, GDS_HelpItem[]> section in m_dicHelp)
		{
			//CREATE TITLE!!!!!!!
			UINode title = UnityEngine.Object.Instantiate(m_TitleClone);
			CreateLabel(title, section.Key);
			
			for(int i = 0; i < section.Value.Length ; i++)
			{
				if(section.Value[i].buttonId == 100)
					continue;

				UINode newNode = UnityEngine.Object.Instantiate(m_btnClone);
				newNode.parent = m_Parent;
				newNode.transform.parent = m_Parent.transform;
				newNode.eventHandler = m_Parent;
				
				BtnMenu btnMenu = new BtnMenu();
				btnMenu.Init(this, newNode, section.Value[i], m_Parent);
				
				m_lstNode.Add(newNode);
				m_lstMenus.Add(btnMenu);
			}
		}
		
		// Deferred by one frame, then the first button is clicked to show its content; with no
		// buttons nothing is selected.
		Coroutines.NextFrame(()=>{
			if(m_lstMenus.Count > 0)
			{
				m_lstMenus[0].OnClick(null);
			}
		});
		
		Sort();
		
	}
	
	void ResetBtnState()
	{
		foreach(BtnMenu btnMenu in m_lstMenus)
		{
			btnMenu.SetBtnState(false);
		}
	}
	
	/// <summary>
	/// Headings (ids containing "Title") advance the offset by 45, buttons by 72, and a button
	/// directly followed by a heading takes back 14. Example from offset 0: heading at 0, button at
	/// 45, button at 117, next heading at 175 (189 - 14).
	/// </summary>
	void Sort()
	{
		for(int i = 0; i < m_lstNode.Count; i++)
		{
			if(null == m_lstNode[i])
				continue;
		
			m_lstNode[i].position = new Vector2(m_lstNode[i].position.x, m_fOffset);
			if(m_lstNode[i].id.Contains("Title"))
			{
				m_fOffset += LABEL_HEIGHT;
			}
			else
			{
				m_fOffset += BTN_HEIGHT;
				
				int nextNodeIndex = i+1;
				if(nextNodeIndex < m_lstNode.Count && m_lstNode[nextNodeIndex].id.Contains("Title"))
					m_fOffset -= 14;
			}
		}
	}
	
	void CreateLabel(UINode node, string name)
	{
		if(null != node)
		{
			node.parent = m_Parent;
			node.transform.parent = m_Parent.transform;
			node.SetData(StringUtil.GetString(name));
		
			m_lstNode.Add(node);
		}
	}
	
	void SetContentInfo(string title, string info)
	{
		if(null != m_ContentTitle)
			m_ContentTitle.SetData(StringUtil.GetString(title));
		if(null != m_ContentInfo)
			m_ContentInfo.SetData(StringUtil.GetString(info));
	}

	protected override void OnLeave()
	{
		m_lstNode.Clear();
		m_lstMenus.Clear();
		PopScreen();
	}

	bool IsOldDevice()
	{
		return false;
	}

	void OnClose(GameObject obj)
	{	
		// The help state is popped before moving on to the chrome state.
		PopState();
		GotoState(GameStateChrome.StateName);
	}
	#endregion	
}
