/*
 * Binds a scrollable list node to a data store path and creates one item link per row, passing
 * clicks and drags on to the owning GameInventoryState. The row count normally follows the data
 * store. When useDataStoreCount is false, the count last given to SetDataCount drives the list
 * instead, which lets the card tab show a fixed number of slots. Each row asks the parent for its
 * current selection to decide whether to show its ring.
 */
using UnityEngine;
using FC.UI;

public class InventoryDataListLink : UIGeneralListLink
{
    /// <summary>
    /// A value of -1 means no count has been set. SetDataCount stores negative counts but skips
    /// SetData for them.
    /// </summary>
    private int mItemCount = -1;
	private bool mUseDataStoreCount = true;
    public bool useDataStoreCount { set { mUseDataStoreCount = value; } get { return mUseDataStoreCount; } }

    private GameInventoryState mParent;
	public GameInventoryState parent
	{
	    set { mParent = value; }
    }

    public int currentSelect
    {
        get { return (mParent != null) ? mParent.currentSelect : 0; }
    }

	/// <summary>
	/// In explicit-count mode, a data change calls SetDataCount with the stored count. That call
	/// does nothing, because the count has not changed.
	/// </summary>
	public override void OnDataChanged(FC.DS.DataStore ds)
	{
	    if(mUseDataStoreCount)
            base.OnDataChanged(ds);
        else
            SetDataCount(mItemCount);
	}

    /// <summary>
    /// Passing force re-applies an unchanged count. For example, OnTabCard calls SetDataCount(0)
    /// and then SetDataCount(max, true), so the slot count is pushed even when it matches the last
    /// value.
    /// </summary>
    public void SetDataCount(int count, bool force = false)
    {
        if(mItemCount != count || force)
        {
            if(node_ == null)
                node_ = gameObject.GetComponent<UINode>();
            if(node_ == null)
                return;

            mItemCount = count;
            if(count >= 0)
                node_.SetData(count);
        }
    }

	/// <summary>
	/// Reuses the node's existing component when there is one. Relinking the same node therefore
	/// only switches the store and path, then resyncs.
	/// </summary>
	public static InventoryDataListLink Link(UINode go, string dsID, string path)
	{
		var link = go.GetComponent<InventoryDataListLink>();
		if (link == null)
			link = go.gameObject.AddComponent<InventoryDataListLink>();
		link.dataStoreID = dsID;
		link.dataPath = path;
		link.Sync();
		return link;
	}

	public override void LinkListItem(UINode go, int index)
	{
		// Each row binds to one element of the list path, for example items[3] for index 3.
		var link = InventoryItemDataLink.LinkMe(go, dataStoreID, dataPath + "[" + index + "]", index);
        link.parent = this;
        link.index = index;
        link.showSignWhenNoting = true;

        // currentSelect is 0 when no parent is set, so the first row gets the ring.
        if(currentSelect == index)
        {
            link.ShowRing(true);
        }
        else
        {
            link.ShowRing(false);
        }
		link.Sync();
	}

	public void OnItemClick(int index, InventoryItemDataLink node)
	{
		if(mParent != null)
			mParent.OnItemClick(index, node);
	}

	public void SetItemCount(int count)
	{
	}

    public void OnItemDrag(Vector2 delta)
    {
        mParent.OnItemDrag(delta);
    }

	//记录上次点击的node
	int mSelectIndex = 0;
	public void SetSelectIndex(int index)
	{
		mSelectIndex = index;
	}
}
