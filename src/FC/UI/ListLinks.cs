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
			UICustomListLink link = node.GetComponent<UICustomListLink>();
			if (link == null) link = node.gameObject.AddComponent<UICustomListLink>();
			link.customType = typeof(T);
			link.actions.Clear();
			link.dataStoreID = dsId;
			link.dataPath = path;
			link.Sync();
			return link;
		}

		public override void LinkListItem(UINode item, int index)
		{
			UIDataLink link = item.GetComponent(customType_) as UIDataLink;
			if (link == null) link = item.gameObject.AddComponent(customType_) as UIDataLink;
			link.dataStoreID = dataStoreID;
			link.dataPath = dataPath + "[" + index + "]";
			link.actions = actions;
			link.Sync();
		}
	}

	public class UIGeneralCallbackLink : UIDataLink
	{
		Action callback_;

		public static UIGeneralCallbackLink Link(UINode node, string dsId, string path, Action callback)
		{
			UIGeneralCallbackLink link = node.GetComponent<UIGeneralCallbackLink>();
			if (link == null) link = node.gameObject.AddComponent<UIGeneralCallbackLink>();
			link.callback_ = callback;
			link.dataStoreID = dsId;
			link.dataPath = path;
			link.Sync();
			return link;
		}

		public override void OnDataChanged(object data)
		{
			if (callback_ != null) callback_();
		}
	}

	// Calls back now and on every change of any of the given stores.
	public class UIGeneralCallbackForDSs : MonoBehaviour
	{
		Action callback_;
		string[] ids_ = new string[0];
		List<DataStore> bound_ = new List<DataStore>();

		public static UIGeneralCallbackForDSs Link(UINode node, Action callback, string[] dataStoreIds)
		{
			UIGeneralCallbackForDSs link = node.GetComponent<UIGeneralCallbackForDSs>();
			if (link == null) link = node.gameObject.AddComponent<UIGeneralCallbackForDSs>();
			link.callback_ = callback;
			link.ids_ = dataStoreIds ?? new string[0];
			link.Sync();
			return link;
		}

		public static void Sync(UINode node)
		{
			UIGeneralCallbackForDSs link = node != null ? node.GetComponent<UIGeneralCallbackForDSs>() : null;
			if (link != null) link.Sync();
		}

		public void Sync()
		{
			foreach (string id in ids_)
			{
				DataStore ds = Facade.Instance.dataStoreManager.GetDataStore(id);
				if (ds == null || bound_.Contains(ds)) continue;
				ds.onChanged += OnStoreChanged;
				bound_.Add(ds);
			}
			if (callback_ != null) callback_();
		}

		void OnStoreChanged(DataStore ds)
		{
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
