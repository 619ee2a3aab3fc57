/*
 * Binds a component to one value of a data store. Sync finds the store by id, moves the change
 * subscription to it if the store has changed, and passes the value at the path to the object
 * overload of OnDataChanged, which subclasses override. Bind sets up the component before that
 * first Sync. UIGeneralNodeLink hands each value, or its formatter's result, to its node.
 */
using UnityEngine;
using FC.DS;

namespace FC.UI
{
	public class UIDataLink : MonoBehaviour
	{
		protected string dataStoreID_;
		protected string dataPath_;
		DataStore bound_;

		public string dataStoreID { get { return dataStoreID_; } set { dataStoreID_ = value; } }
		public string dataPath { get { return dataPath_; } set { dataPath_ = value; } }
		public EventEmitter actions { get; set; } = new EventEmitter();

		public void Sync()
		{
			// The store is looked up again on each Sync, so an id that now maps to another store
			// rebinds here.
			DataStore ds = Facade.Instance.dataStoreManager.GetDataStore(dataStoreID_);
			if (ds != bound_)
			{
				Unbind();
				bound_ = ds;
				if (ds != null) ds.onChanged += OnStoreChanged;
			}
			OnDataChanged(ds);
		}

		public virtual void OnDataChanged(DataStore ds)
		{
			// With no store, the object overload still runs, with null.
			OnDataChanged(ds != null ? ds.GetValue(dataPath_) : null);
		}

		public virtual void OnDataChanged(object data)
		{
		}

		void OnStoreChanged(DataStore ds)
		{
			// Unity's == reports a destroyed component as null, so a handler still on the store
			// unsubscribes itself instead of updating the dead object.
			if (this == null)
			{
				Unbind();
				return;
			}
			OnDataChanged(ds);
		}

		void Unbind()
		{
			if (bound_ != null) bound_.onChanged -= OnStoreChanged;
			bound_ = null;
		}

		protected virtual void OnDestroy()
		{
			Unbind();
		}

		// The link of that type on the node (added if missing), set up by init, then bound to dsId/path.
		protected static UIDataLink Bind(UINode node, System.Type type, string dsId, string path, System.Action<UIDataLink> init)
		{
			UIDataLink link = node.GetComponent(type) as UIDataLink;
			if (link == null) link = node.gameObject.AddComponent(type) as UIDataLink;
			init(link);
			// Id and path are set after init and before Sync, which reads them.
			link.dataStoreID_ = dsId;
			link.dataPath_ = path;
			link.Sync();
			return link;
		}

		protected static T Bind<T>(UINode node, string dsId, string path, System.Action<T> init) where T : UIDataLink
		{
			return (T)Bind(node, typeof(T), dsId, path, l => init((T)l));
		}
	}

	public class UIGeneralNodeLink : UIDataLink
	{
		UINode node_;
		Function<object> formatter_;

		public static UIGeneralNodeLink Link(UINode node, string dsId, string path, Function<object> formatter = null)
		{
			return Bind<UIGeneralNodeLink>(node, dsId, path, l => { l.node_ = node; l.formatter_ = formatter; });
		}

		public override void OnDataChanged(object data)
		{
			node_.SetData(formatter_ != null ? formatter_() : data);
		}
	}
}
