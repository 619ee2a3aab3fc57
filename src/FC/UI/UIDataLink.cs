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
			OnDataChanged(ds != null ? ds.GetValue(dataPath_) : (object)null);
		}

		public virtual void OnDataChanged(object data)
		{
		}

		void OnStoreChanged(DataStore ds)
		{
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
	}

	public class UIGeneralNodeLink : UIDataLink
	{
		UINode node_;
		Function<object> formatter_;

		public static UIGeneralNodeLink Link(UINode node, string dsId, string path, Function<object> formatter = null)
		{
			UIGeneralNodeLink link = node.GetComponent<UIGeneralNodeLink>();
			if (link == null) link = node.gameObject.AddComponent<UIGeneralNodeLink>();
			link.node_ = node;
			link.formatter_ = formatter;
			link.dataStoreID = dsId;
			link.dataPath = path;
			link.Sync();
			return link;
		}

		public override void OnDataChanged(object data)
		{
			node_.SetData(formatter_ != null ? formatter_() : data);
		}
	}
}
