/*
 * Keeps a value under a store id and reaches into it by dotted paths with [index] parts. ParsePath
 * turns the path into string and int keys, and Walk follows them through Child, giving null as
 * soon as a step misses. DataStoreJson holds a JToken tree and makes missing containers when a
 * value is set. DataStoreClass<T> holds a typed object and sets its fields or properties by
 * reflection, converting the value to the member's type. Each SetValue ends with Changed, which
 * raises onChanged.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FC.DS
{
	public abstract class DataStore
	{
		public string id { get; private set; }
		public event Action<DataStore> onChanged;

		protected DataStore(string id)
		{
			this.id = id;
		}

		public abstract object GetValue(string path);
		public abstract void SetValue(string path, object value);

		/// <summary>
		/// A JSON null gives default(T). A token that already is a T is returned as it is, and any
		/// other token goes through ToObject. Non-token values are cast, or else converted with
		/// Convert.ChangeType.
		/// </summary>
		public T GetValue<T>(string path)
		{
			object v = GetValue(path);
			if (v is JToken j)
			{
				if (j.Type == JTokenType.Null) return default(T);
				if (j is T jt) return jt;
				return j.ToObject<T>();
			}
			if (v == null) return default(T);
			if (v is T t) return t;
			return (T)System.Convert.ChangeType(v, typeof(T));
		}

		protected void Changed()
		{
			if (onChanged != null) onChanged(this);
		}

		/// <summary>
		/// For example, "a.b[2][0]" gives ["a","b",2,0] and "[3]" gives [3]. A null or empty path
		/// gives no keys, which means the root.
		/// </summary>
		protected static List<object> ParsePath(string path)
		{
			List<object> keys = new List<object>();
			if (string.IsNullOrEmpty(path)) return keys;
			foreach (string part in path.Split('.'))
			{
				int b = part.IndexOf('[');
				string name = b < 0 ? part : part.Substring(0, b);
				if (name.Length > 0) keys.Add(name);
				while (b >= 0)
				{
					int e = part.IndexOf(']', b);
					keys.Add(int.Parse(part.Substring(b + 1, e - b - 1)));
					b = part.IndexOf('[', e);
				}
			}
			return keys;
		}

		/// <summary>
		/// An int key only indexes an IList, and an index out of range gives null. A string key
		/// reads a JObject property, gives null on any other JToken, and otherwise looks for a
		/// public field, then a property.
		/// </summary>
		protected static object Child(object o, object key)
		{
			if (o == null) return null;
			if (key is int i)
			{
				IList list = o as IList;
				return list != null && i >= 0 && i < list.Count ? list[i] : null;
			}
			string name = (string)key;
			if (o is JObject jo) return jo[name];
			if (o is JToken) return null;
			FieldInfo f = o.GetType().GetField(name);
			if (f != null) return f.GetValue(o);
			PropertyInfo p = o.GetType().GetProperty(name);
			return p != null ? p.GetValue(o) : null;
		}

		/// <summary>
		/// A count of keys.Count - 1 stops at the parent of the last key, which is how the setters
		/// reach it.
		/// </summary>
		protected static object Walk(object root, List<object> keys, int count = -1)
		{
			object cur = root;
			for (int k = 0; k < (count < 0 ? keys.Count : count) && cur != null; k++)
			{
				cur = Child(cur, keys[k]);
			}
			return cur;
		}
	}

	public class DataStoreJson : DataStore
	{
		public JToken root { get; private set; }

		public DataStoreJson(string id) : base(id)
		{
		}

		public override object GetValue(string path)
		{
			return Walk(root, ParsePath(path));
		}

		public override void SetValue(string path, object value)
		{
			List<object> keys = ParsePath(path);
			JToken v = value as JToken;
			if (v == null)
			{
				// A string is parsed as JSON text only when it is set at the root. Under a key it
				// is stored as a string value.
				v = value == null ? JValue.CreateNull() : (value is string s && keys.Count == 0 ? JToken.Parse(s) : JToken.FromObject(value));
			}
			if (keys.Count == 0)
			{
				// A token still attached to another tree is deep-cloned, so the root is not shared
				// with that tree.
				root = v.Parent != null ? v.DeepClone() : v;
			}
			else
			{
				// Missing containers follow the next key's kind. For example, "list[2].name" on an
				// empty store gives {list:[null,null,{name:v}]}.
				if (root == null || root.Type == JTokenType.Null) root = keys[0] is int ? (JToken)new JArray() : new JObject();
				JToken cur = root;
				for (int k = 0; k < keys.Count - 1; k++)
				{
					JToken next = Child(cur, keys[k]) as JToken;
					if (next == null || next.Type == JTokenType.Null)
					{
						next = keys[k + 1] is int ? (JToken)new JArray() : new JObject();
						Put(cur, keys[k], next);
					}
					cur = next;
				}
				Put(cur, keys[keys.Count - 1], v);
			}
			Changed();
		}

		static void Put(JToken container, object key, JToken v)
		{
			if (key is int i)
			{
				JArray a = (JArray)container;
				while (a.Count <= i) a.Add(JValue.CreateNull());
				// The array is first padded with nulls up to the index, so index 2 of an empty
				// array yields three entries.
				a[i] = v;
			}
			else
			{
				container[(string)key] = v;
			}
		}
	}

	public class DataStoreClass<T> : DataStore where T : class
	{
		public T value { get; private set; }

		public DataStoreClass(string id, T initial) : base(id)
		{
			value = initial;
		}

		public override object GetValue(string path)
		{
			return Walk(value, ParsePath(path));
		}

		public override void SetValue(string path, object v)
		{
			List<object> keys = ParsePath(path);
			if (keys.Count == 0)
			{
				value = (T)Convert(v, typeof(T));
			}
			else if (keys[keys.Count - 1] is int i)
			{
				// Unlike DataStoreJson, nothing is created here, so the list or parent object on
				// the path must already exist.
				IList list = (IList)Walk(value, keys, keys.Count - 1);
				System.Type type = list.GetType();
				list[i] = Convert(v, type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0]);
			}
			else
			{
				object parent = Walk(value, keys, keys.Count - 1);
				string key = (string)keys[keys.Count - 1];
				FieldInfo f = parent.GetType().GetField(key);
				if (f != null)
				{
					f.SetValue(parent, Convert(v, f.FieldType));
				}
				else
				{
					PropertyInfo p = parent.GetType().GetProperty(key);
					p.SetValue(parent, Convert(v, p.PropertyType));
				}
			}
			Changed();
		}

		/// <summary>
		/// Values that are null or already of the type pass through. JSON tokens are converted with
		/// ToObject, and a string is deserialized as JSON for types that are not IConvertible.
		/// </summary>
		static object Convert(object v, System.Type type)
		{
			if (v == null || type.IsInstanceOfType(v)) return v;
			if (v is JToken j) return j.ToObject(type);
			if (v is string s && !typeof(System.IConvertible).IsAssignableFrom(type)) return JsonConvert.DeserializeObject(s, type);
			return System.Convert.ChangeType(v, type);
		}
	}
}
