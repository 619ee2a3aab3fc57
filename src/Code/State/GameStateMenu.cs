/*
 * A MenuData is passed in as the state's data through ActiveState("menu", ...). OnEnter builds one
 * grid row per item, names the row after the item's id, and routes its click through OnClickItem
 * with that item. The buy-gems button follows bShowBuyGems.
 */
using System.Collections.Generic;
using FC.State;
using FC.UI;
using UnityEngine;

// The side bar ("menu"): one button per MenuData item. A click runs the item's callback, or the method its
// name gives: "PopState", or a "GotoX" that goes to (GotoHelp: pushes) the matching state.
public class GameStateMenu : GameState
{
	public const string StateName = "menu";

	public delegate void MenuCallback(MenuDataItem item);

	public class MenuDataItem
	{
		public string id;
		public string textKey;
		public string methodName;
		public MenuCallback callback;
		public bool disable;
	}

	public class MenuData
	{
		public List<MenuDataItem> items = new List<MenuDataItem>();
		public bool bShowBuyGems;

		/// <summary>
		/// Items appear in the order they are added; methodName is "PopState" or a key of
		/// gotoStates_.
		/// </summary>
		public void AddMenuItem(string id, string textKey, string methodName = null, MenuCallback callback = null, bool disable = false, bool highlight = false)
		{
			items.Add(new MenuDataItem { id = id, textKey = textKey, methodName = methodName, callback = callback, disable = disable });
		}
	}

	/// <summary>
	/// Maps menu method names to the state each goes to; GotoPoints takes its target from
	/// QuestEventMgr.
	/// </summary>
	static readonly Dictionary<string, string> gotoStates_ = new Dictionary<string, string>
	{
		{ "GotoChrome", "chrome" },
		{ "GotoSummon", "summon" },
		{ "GotoQuest", "questmain" },
		{ "GotoParty", "MainParty" },
		{ "GotoShop", "shop" },
		{ "GotoPoints", QuestEventMgr.ApplyPointState },
		{ "GotoHelp", "help" },
		{ "GotoInventory", "inventory" }
	};

	MenuData menu_;

	public override string id { get { return StateName; } }
	public override bool IsStatic { get { return true; } }

	protected override void OnEnter(object data)
	{
		// A null or non-MenuData argument gives an empty menu with zero rows.
		menu_ = data as MenuData ?? new MenuData();
		UIScreen screen = CreateScreen(StateName);
		(screen.GetUINode("Menu_List") as UIGrid).count = menu_.items.Count;
		for (int i = 0; i < menu_.items.Count; i++)
		{
			MenuDataItem item = menu_.items[i];
			UINode node = screen.GetUINode("Menu_List[" + i + "]");
			node.gameObject.name = item.id;
			UIHelper.SetData(node.GetUINode("Label"), StringUtil.GetString(item.textKey));
			node.click = !item.disable;
			UIHelper.SetLabelColor(node, item.disable ? "gray" : "general");
			// item is declared inside the loop, so each row's handler keeps its own item.
			UIEventListener.Get(node.gameObject).onClick = go => OnClickItem(item);
		}
		UINode buyGems = screen.GetUINode("BuyGems");
		buyGems.gameObject.SetActive(menu_.bShowBuyGems);
		UIEventListener.Get(buyGems.gameObject).onClick = OnClickBuyGems;
		PushScreen(screen, UIGroup.PopUp);
	}

	protected override void OnLeave()
	{
		ClearScreensCreated();
		menu_ = null;
	}

	void OnClickItem(MenuDataItem item)
	{
		SoundHelper.PlaySFX("UI/Button/Tap");
		// A callback takes precedence, and methodName is then ignored.
		if (item.callback != null)
		{
			item.callback(item);
			return;
		}
		string state;
		if (item.methodName == "PopState")
		{
			PopState();
		}
		else if (item.methodName == "GotoHelp")
		{
			// GotoHelp is pushed rather than gone to, unlike the other map entries.
			PushState(gotoStates_[item.methodName]);
		}
		else if (item.methodName == "GotoParty")
		{
			// GotoParty needs a quest party parameter, so it is handled before the plain map
			// lookup.
			GotoState(gotoStates_[item.methodName], new GameStateBaseParty.PartyParam(DeckProxy.PartyType.QUEST));
		}
		else if (!string.IsNullOrEmpty(item.methodName) && gotoStates_.TryGetValue(item.methodName, out state))
		{
			GotoState(state);
		}
		else if (!string.IsNullOrEmpty(item.methodName))
		{
			// An unknown name is logged; a null or empty name does nothing.
			FC.Debug.LogError("menu: no method " + item.methodName);
		}
	}

	void OnClickBuyGems(GameObject go)
	{
		SendRequest(GetRequest("payouts"));
		SoundHelper.PlaySFX("UI/BuyGem");
	}
}
