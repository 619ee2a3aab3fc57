// One entry of store "item", as ItemUtil reads it.
public class ItemData
{
	public int itemID;
	public string itemName;
	public string description;
	public int itemCount;
	public string baseGem;
	public int discount;
	public int discountCountdown;
	public int downCount;
	public int enable;
	public int points;

	public void FixData()
	{
		string icon = null;
		ResourcePathConfig.ItemPathConfig(PropertyUtil.TypeItem, itemID, ref itemName, ref description, ref icon);
	}
}
