/*
 * Runs the guild creation form. OnEnter requires a GuildVO, without which the state pops itself.
 * With one, it builds the screen, caches the inputs and join-type checkboxes, and colours the
 * price by whether the player's gold covers it. The create button validates the name and sends a
 * "createGuild" request. A later "getGuild" net event, handled only while the state is shown,
 * moves on to crest editing.
 */
using System;
using UnityEngine;

using FC;
using FC.UI;
using FC.State;
using Newtonsoft.Json.Linq;
using System.Text;

class GameStateGuildCreate : GameState
{
	// Official Implements

	public const string StateName = "GuildCreate";

	public override string id { get { return StateName; } }

	public override void Initialize()
	{
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	private GuildVO guildData;
	UINode createBtn;
	UIInput nameInput;
	UIInput descInput;
	UICheckBox anyCheckBox;
	UICheckBox confirmCheckBox;
	UICheckBox inviteCheckBox;

	/// <summary>
	/// Fields used by the click handlers are cached here; a missing checkbox or input node leaves
	/// its field null.
	/// </summary>
	protected override void OnEnter (object data)
	{
		guildData = data as GuildVO;
		if (guildData == null)
		{
			FC.Debug.LogWarning("The guildData is null! Cann't enter GuildCreate!");
			PopState();
			return;
		}

		UIScreen screen = CreateScreen (StateName);
		anyCheckBox = screen.GetUINode("AnyCheckBox") as UICheckBox;
		confirmCheckBox = screen.GetUINode("ApprovalCheckBox") as UICheckBox;
		inviteCheckBox = screen.GetUINode("InviteCheckBox") as UICheckBox;

		UINode ntextBgNode = screen.GetUINode("NameTextBg");
		nameInput = ntextBgNode.GetComponent<UIInput>();

		UINode dtextBgNode = screen.GetUINode("DescTextBg");
		descInput = dtextBgNode.GetComponent<UIInput>();

		// The gold check only colours the price label red or white; it does not block the create
		// button.
		bool goldEnough = PlayerInfoUtil.gold >= guildData.needGold;

		createBtn = screen.GetUINode("createBtn");
		if (createBtn != null)
		{
			UIEventListener createListener = UIEventListener.Get(createBtn.gameObject);
			createListener.onClick = OnClickCreateBtn;
		}

		UILabel priceLabel = screen.GetUINode ("price") as UILabel;
		if (priceLabel != null)
		{
			priceLabel.SetData (guildData.needGold.ToString ());
			if (goldEnough)
			{
				priceLabel.color = Color.white;
			}
			else
			{
				priceLabel.color = Color.red;
			}
		}

		UINode closeBtn = screen.GetUINode("CloseBtn");
		if (closeBtn != null)
		{
			UIEventListener closeListener = UIEventListener.Get(closeBtn.gameObject);
			closeListener.onClick = OnClickCloseBtn;
		}

		PushScreen (screen);
	}
	
	/// <summary>
	/// Writes a localised string into the label with the given node ID; the node is assumed to be a
	/// UILabel.
	/// </summary>
	void fixHardCodeStr(UIScreen root, string ui_id, string string_id)
	{
		string str = StringUtil.GetString(string_id);
		UILabel lable = root.GetUINode(ui_id) as UILabel;
		lable.SetData(str);
	}

	protected override void OnLeave ()
	{
		PopScreen ();
	}

	/// <summary>
	/// Only "getGuild" is consumed, and only while the screen is shown. Setting the static flag
	/// before GotoState lets the crest editor treat this as the first edit.
	/// </summary>
	public override bool OnNetEvent(string id, JToken data)
	{
		switch (id)
		{
		case "getGuild":
		{
			if (false == isShow)
				return false;

			GuildVO vo = JSON.ParseObject<GuildVO>(data.ToString());

			GameStateGuildEditCrest.bFirstTimeEditCrest = true;
			GameState.GotoState("GuildEditCrest", vo);
		}
			return true;
		default:
			return false;
		}
	}

	#region local event handler

	/// <summary>
	/// The mask screen is created and pushed for true, and removed by its ID "ScreenMask" for
	/// false.
	/// </summary>
	void ShowMask (bool show)
	{
		if (show) {
			backMaskScreen = CreateScreen ("ScreenMask");
			PushScreen (backMaskScreen);
		} else {
			RemoveScreen ("ScreenMask");
		}
	}

	UIScreen backMaskScreen;

	/// <summary>
	/// The join type is read from the checkboxes first. The name is trimmed before checking, so "
	/// abc " passes as "abc". "ab" fails on length, and "my guild" fails on the space. On failure
	/// an OK-only dialog shows and no request is sent.
	/// </summary>
	void OnClickCreateBtn(GameObject obj)
	{
		getJoinType ();
		createInfo.joinType = joinType;
		createInfo.name = nameInput.value.Trim ();
		// The description is neither trimmed nor validated.
		createInfo.desc = descInput.value;

		if ( ! IsValidGuildString(createInfo.name) || createInfo.name.Length<3 || createInfo.name.Length >16)
		{
			string errStr = StringUtil.GetString ("guild.create.nameTip");
			ConfirmDialogeData data = new ConfirmDialogeData (errStr, string.Empty, ConfirmDialogeData.ButtonFlag.OK);
			GameState.PushState ("confirmDialoge", data);
			return;
		}

		FC.Net.Request createGuildRequest = GameState.GetRequest ("createGuild");
		createGuildRequest.AddData ("name", createInfo.name);
		createGuildRequest.AddData ("description", createInfo.desc);
		createGuildRequest.AddData ("type", createInfo.joinType);
		
		GameState.SendRequest (createGuildRequest);
	}
	
	void OnClickCloseBtn(GameObject obj)
	{
		GameState.GotoState ("chrome");
	}

	CreateInfo createInfo = new CreateInfo();
	/// <summary>
	/// Defaults to 1 and keeps its last value when no checkbox is ticked.
	/// </summary>
	int joinType = 1;

	/// <summary>
	/// Accepts letters, digits and '_', using Unicode letter rules, so non-Latin letters pass too.
	/// An empty string returns true, and the caller's length check rejects it.
	/// </summary>
	public static bool IsValidGuildString(string name)
	{
		char[] ca = name.ToCharArray();
		foreach(char c in ca) 
		{
			if (c != '_' && ! Char.IsLetterOrDigit(c))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The checks run in priority order: if several boxes are ticked, the first of any, approval or
	/// invite wins.
	/// </summary>
	void getJoinType()
	{
		if (anyCheckBox.isChecked)
		{
			joinType = 1;
			return;
		}
		if (confirmCheckBox.isChecked)
		{
			joinType = 2;
			return;
		}
		if (inviteCheckBox.isChecked)
		{
			joinType = 3;
			return;
		}
	}

	#endregion
}
