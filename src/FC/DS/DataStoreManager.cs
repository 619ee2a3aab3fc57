/*
 * Keeps one data store per id and hands them out. The Create methods return the existing store
 * when it already has the requested type; otherwise they build a new one and register it over
 * whatever held that id.
 */
using System.Collections.Generic;

namespace FC.DS
{
	public class DataStoreManager
	{
		Dictionary<string, DataStore> stores_ = new Dictionary<string, DataStore>();

		public DataStore GetDataStore(string id)
		{
			// A null id gives null here instead of reaching the dictionary, which would throw on a
			// null key.
			return id != null && stores_.TryGetValue(id, out DataStore ds) ? ds : null;
		}

		public object GetValue(string store, string path)
		{
			DataStore ds = GetDataStore(store);
			return ds != null ? ds.GetValue(path) : null;
		}

		public void Register(DataStore ds)
		{
			stores_[ds.id] = ds;
		}

		public DataStoreJson CreateDataStoreJson(string id)
		{
			DataStoreJson ds = GetDataStore(id) as DataStoreJson;
			if (ds == null) Register(ds = new DataStoreJson(id));
			return ds;
		}

		public DataStoreClass<T> CreateDataStoreClass<T>(string id) where T : class, new()
		{
			DataStoreClass<T> ds = GetDataStore(id) as DataStoreClass<T>;
			if (ds == null) Register(ds = new DataStoreClass<T>(id, new T()));
			return ds;
		}

		public void DeleteDataStore(string id)
		{
			stores_.Remove(id);
		}
	}
}
