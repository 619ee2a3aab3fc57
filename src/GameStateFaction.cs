/*
 * Runs the faction selection screen. Initialize registers a data store for a list of FactionInfo.
 * Each OnEnter rebuilds four entries and publishes them to that store, then binds the four faction
 * nodes to list indexes. Whichever node raises "selectFaction" pushes the "CardDesc" state with
 * that entry. OnShow sets the background and disables the menu state.
 */
using System;
using System.Collections.Generic;
using FC;
using FC.UI;
using FC.State;
using Newtonsoft.Json.Linq;
using System.Text;

public class GameStateFaction : GameState
{
	// Official Implements

	public const string StateName = "FactionSelect";

	public override string id { get { return StateName; } }

	public virtual bool IsStatic { get { return false; } }

	public override void Initialize()
	{
		// The store must exist before OnEnter writes to it and the links bind to it under the same
		// DataStoreFactions key.
		CreateDataStoreClass<List<FactionInfo>>(DataStoreFactions);
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public override bool OnNetEvent(string id, JToken data)
	{
		return false;
	}

	
	/// <summary>
	/// The list order decides which node shows which faction. Index 0 holds faction 3 and binds to
	/// "Human", then factions 1, 2 and 4 bind to "Dwarf", "Hobbit" and "Elf".
	/// </summary>
	protected override void OnEnter (object data)
	{
		//prepare data
		dsFactions.Clear ();

		DeckItemVO cardData = GDSUtil.GetCard ("14005");
		FactionInfo info = new FactionInfo(cardData, StringUtil.GetString("faction.name.3"), 3);
		dsFactions.Add(info);

		cardData = GDSUtil.GetCard("24005");
		info = new FactionInfo(cardData, StringUtil.GetString("faction.name.1"), 1);
		dsFactions.Add(info);

		cardData = GDSUtil.GetCard("14004");
		info = new FactionInfo(cardData, StringUtil.GetString("faction.name.2"), 2);
		dsFactions.Add(info);

		cardData = GDSUtil.GetCard ("24004");
		info = new FactionInfo(cardData, StringUtil.GetString("faction.name.4"), 4);
		dsFactions.Add(info);

		// An empty path writes the whole list as the store's value; the "[n]" paths below then
		// read single entries from it.
		GetDataStore(DataStoreFactions).SetValue(string.Empty, dsFactions);

		//create the UI
		UIScreen screen = CreateScreen (StateName);
		PushScreen (screen);

		humanNode = screen.GetUINode ("Human");
		dwarfNode = screen.GetUINode ("Dwarf");
		hobbitNode = screen.GetUINode ("Hobbit");
		elfNode = screen.GetUINode ("Elf");

		// Each link listens on its own actions emitter, so the handler has to be attached once per
		// node.
		DataLinkFaction link = DataLinkFaction.Link (humanNode, DataStoreFactions, "[0]");
		link.actions.On<FactionInfo>("selectFaction", OnSelect);

		link = DataLinkFaction.Link (dwarfNode, DataStoreFactions, "[1]");
		link.actions.On<FactionInfo>("selectFaction", OnSelect);

		link = DataLinkFaction.Link (hobbitNode, DataStoreFactions, "[2]");
		link.actions.On<FactionInfo>("selectFaction", OnSelect);

		link = DataLinkFaction.Link (elfNode, DataStoreFactions, "[3]");
		link.actions.On<FactionInfo>("selectFaction", OnSelect);
	}

	/// <summary>
	/// The chosen FactionInfo is passed as the pushed state's data, so "CardDesc" receives the
	/// faction name, ID and card.
	/// </summary>
	void OnSelect(FactionInfo info)
	{
		GameState.PushState ("CardDesc", info);
	}

	protected override void OnLeave ()
	{
		base.PopScreen ();
	}

	protected override void OnShow()
	{
		GameState.ActiveState ("Background", "Art/Common/background/common_bg");
		GameState.DisableState ("menu");
	}
	
	private UINode humanNode;
	private UINode dwarfNode;
	private UINode hobbitNode;
	private UINode elfNode;

	//local data
	[System.Serializable]
	public class FactionInfo
	{
		public FactionInfo(DeckItemVO data, string name, int faction)
		{
			factionName = name;
			factionID = faction;
			card = data;
		}
		public FactionInfo()
		{}

		public string factionName;
		public int factionID;
		public DeckItemVO card;
	}
	/// <summary>
	/// Each entry is rebuilt on every OnEnter; the field is public but only this state writes it
	/// here.
	/// </summary>
	public List<FactionInfo> dsFactions = new List<FactionInfo>();
	public const string DataStoreFactions = "DataStoreFactions";
}
