/*
 * OnEnter computes the shortfall as count minus owned and shows a price only when it is positive.
 * OnOK computes the shortfall again, then takes one of three paths. It uses the item directly,
 * asks for payouts when gems fall short, or buys the shortfall and continues in the reply
 * callback. Use and Done are static and work from the captured data once the prompt has popped.
 */
using FC.Net;
using FC.State;
using FC.UI;
using UnityEngine;

// The item prompt ("UserItemPrompt"): spend count of an item, buying the missing ones with gems first;
// it goes on after the purchase only when the player then owns the count.
// With useNow the prompt uses the item itself.
public class GameStateUserItemPrompt : GameState
{
	public const string StateName = "UserItemPrompt";

	UseItemConfirmingData data_;

	public override string id { get { return StateName; } }
	public override bool HidePrevious { get { return false; } }

	protected override void OnEnter(object data)
	{
		data_ = data as UseItemConfirmingData;
		// For example, count 3 with 1 owned gives lack 2; owning more gives a negative lack, which
		// is treated like 0.
		int lack = data_.count - PropertyUtil.GetItemCount(data_.itemId);
		ItemData item = ItemUtil.GetItemData(data_.itemId);
		UIScreen mask = CreateScreen("ScreenMask");
		PushScreen(mask, UIGroup.Dialog);
		UIScreen screen = CreateScreen(StateName);
		string icon = null, name = null, desc = null;
		ResourcePathConfig.ItemPathConfig(PropertyUtil.TypeItem, data_.itemId, ref name, ref desc, ref icon);
		screen.GetUINode("ItemIcon").SetData(icon);
		screen.GetUINode("ItemName").SetData(name);
		screen.GetUINode("ItemDesc").SetData(string.IsNullOrEmpty(data_.description) ? desc : data_.description);
		screen.GetUINode("ItemOwned").SetData(PropertyUtil.GetItemCount(data_.itemId) + "/" + data_.count);
		UINode price = screen.GetUINode("ItemPrice");
		price.SetData(Price(item, lack));
		price.gameObject.SetActive(lack > 0);
		screen.GetUINode("OKLabel").SetData(StringUtil.GetString(lack > 0 ? "common.buy" : "sidebar.inventory.use"));
		UIEventListener.Get(screen.GetUINode("OKBtn").gameObject).onClick = OnOK;
		UIEventListener.Get(screen.GetUINode("CancelBtn").gameObject).onClick = OnCancel;
		PushScreen(screen, UIGroup.Dialog);
	}

	protected override void OnLeave()
	{
		ClearScreensCreated();
	}

	/// <summary>
	/// baseGem is a string, and an unparsable value leaves gem at 0, making the price 0; for
	/// example, "5" with lack 2 costs 10.
	/// </summary>
	static int Price(ItemData item, int lack)
	{
		int gem;
		int.TryParse(item.baseGem, out gem);
		return gem * lack;
	}

	void OnOK(GameObject go)
	{
		// The prompt pops before acting, so the follow-up steps run from the captured d.
		UseItemConfirmingData d = data_;
		if (isShow && isMyInTop()) PopState();
		int lack = d.count - PropertyUtil.GetItemCount(d.itemId);
		if (lack <= 0)
		{
			Use(d);
			return;
		}
		// When gems fall short, it only requests payouts, and the caller's callback is not called.
		if (PlayerInfoUtil.gems < Price(ItemUtil.GetItemData(d.itemId), lack))
		{
			SendRequest(GetRequest("payouts"));
			SoundHelper.PlaySFX("UI/BuyGem");
			return;
		}
		Request request = GetRequest("itemBuy");
		request.AddData("itemId", d.itemId);
		request.AddData("count", lack);
		// Goes on only if the reply left enough items; otherwise no callback runs.
		SendRequest(request, r => { if (PropertyUtil.GetItemCount(d.itemId) >= d.count) Use(d); });
	}

	void OnCancel(GameObject go)
	{
		PopState();
		// Cancel reports false to the caller after the prompt closes.
		if (data_.confirmCallBack != null) data_.confirmCallBack(false);
	}

	static void Use(UseItemConfirmingData d)
	{
		if (d.useNow)
		{
			ItemUtil.UseItem(d.itemId, r => Done(d));
		}
		else
		{
			Done(d);
		}
	}

	static void Done(UseItemConfirmingData d)
	{
		if (d.confirmCallBack != null) d.confirmCallBack(true);
	}
}
