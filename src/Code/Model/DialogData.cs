// Data of the "confirmDialoge" message box.
public class ConfirmDialogeData
{
	public delegate void ConfirmCallBack(bool yes);

	public enum ButtonFlag
	{
		None,
		OK,
		Cancel,
		Both,
		Buy
	}

	public string description;
	public ButtonFlag buttonFlag;
	public ConfirmCallBack confirmCallBack;
	public bool locked;
	public int prices;

	public ConfirmDialogeData(string description, string title = "", ButtonFlag buttonFlag = ButtonFlag.OK, ConfirmCallBack confirmCallBack = null, bool locked = false, int prices = 0)
	{
		this.description = description;
		this.buttonFlag = buttonFlag;
		this.confirmCallBack = confirmCallBack;
		this.locked = locked;
		this.prices = prices;
	}

	// A locked box stays open on a click (its callback decides) and is not replaced by the next one.
	public bool ShouldPop(ButtonFlag clicked)
	{
		return !locked;
	}
}

// Data of the "UserItemPrompt": use (or first buy with gems) count of item itemId, then call back.
public class UseItemConfirmingData
{
	public delegate void ConfirmCallBack(bool ok);

	public enum UserItemType
	{
		NormalType
	}

	public int itemId;
	public string description;
	public int count;
	public bool useNow;
	public ConfirmCallBack confirmCallBack;
	public bool bForceConfirm;

	// useNow: the prompt uses the item itself (a refill); otherwise the caller's own request spends it.
	public UseItemConfirmingData(int itemId, string description = "", int count = 1, bool useNow = true, ConfirmCallBack confirmCallBack = null, UserItemType type = UserItemType.NormalType)
	{
		this.itemId = itemId;
		this.description = description;
		this.count = count;
		this.useNow = useNow;
		this.confirmCallBack = confirmCallBack;
	}
}
