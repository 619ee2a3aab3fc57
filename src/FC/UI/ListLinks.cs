/*
 * Links that connect data stores to UI nodes. The list links hand their value to their own node
 * and bind a link to each item. The callback links only call an action, either for one path or for
 * whole stores.
 */
using System.Collections.Generic;
using UnityEngine;
using FC.DS;

namespace FC.UI
{
	// Shows the collection at dataPath on its list node; the node calls LinkListItem for each item it shows.
	public class UIDataListLink : UIDataLink
	{
		protected UINode node_;

		public virtual void Start()
		{
		}

		public virtual void LinkListItem(UINode item, int index)
		{
		}

		public override void OnDataChanged(object data)
		{
			// The node is looked up once and then cached.
			if (node_ == null) node_ = GetComponent<UINode>();
			if (node_ != null) node_.SetData(data);
		}
	}

	public class UIGeneralListLink : UIDataListLink
	{
	}

	// Adds a customType link to each item, bound to path[i]; item actions are raised on this link's actions.
	public class UICustomListLink : UIGeneralListLink
	{
		protected System.Type customType_;

		public System.Type customType
		{
			get { return customType_; }
			set { customType_ = value; }
		}

		public static UICustomListLink Link<T>(UINode node, string dsId, string path) where T : UIDataLink
		{
			return Bind<UICustomListLink>(node, dsId, path, l => { l.customType = typeof(T); l.actions.Clear(); });
		}

		public override void LinkListItem(UINode item, int index)
		{
			// Example: dataPath "items" and index 2 bind the item to "items[2]"; every item is
			// given this link's own actions object.
			Bind(item, customType_, dataStoreID, dataPath + "[" + index + "]", l => l.actions = actions);
		}
	}

	public class UIGeneralCallbackLink : UIDataLink
	{
		Action callback_;

		public static UIGeneralCallbackLink Link(UINode node, string dsId, string path, Action callback)
		{
			return Bind<UIGeneralCallbackLink>(node, dsId, path, l => l.callback_ = callback);
		}

		public override void OnDataChanged(object data)
		{
			// The changed data itself is ignored.
			if (callback_ != null) callback_();
		}
	}

	// Calls back now and on every change of any of the given stores.
	public class UIGeneralCallbackForDSs : MonoBehaviour
	{
		Action callback_;
		string[] ids_;
		List<DataStore> bound_ = new List<DataStore>();

		public static UIGeneralCallbackForDSs Link(UINode node, Action callback, string[] dataStoreIds)
		{
			UIGeneralCallbackForDSs link = node.GetComponent<UIGeneralCallbackForDSs>();
			if (link == null) link = node.gameObject.AddComponent<UIGeneralCallbackForDSs>();
			link.callback_ = callback;
			link.ids_ = dataStoreIds;
			// Reusing an existing component replaces its callback and ids; Sync then runs the
			// callback once right away.
			link.Sync();
			return link;
		}

		public static void Sync(UINode node)
		{
			UIGeneralCallbackForDSs link = node.GetComponent<UIGeneralCallbackForDSs>();
			if (link != null) link.Sync();
		}

		public void Sync()
		{
			foreach (string id in ids_)
			{
				DataStore ds = Facade.Instance.dataStoreManager.GetDataStore(id);
				// Stores missing at this point are skipped, and a store is never subscribed twice,
				// so calling Sync again later picks up stores created since.
				if (ds == null || bound_.Contains(ds)) continue;
				ds.onChanged += OnStoreChanged;
				bound_.Add(ds);
			}
			if (callback_ != null) callback_();
		}

		void OnStoreChanged(DataStore ds)
		{
			// Unity's null check is true once the component is destroyed, so the handler
			// unsubscribes itself.
			if (this == null)
			{
				Unbind();
				return;
			}
			if (callback_ != null) callback_();
		}

		void Unbind()
		{
			foreach (DataStore ds in bound_) ds.onChanged -= OnStoreChanged;
			bound_.Clear();
		}

		void OnDestroy()
		{
			Unbind();
		}
	}
}
