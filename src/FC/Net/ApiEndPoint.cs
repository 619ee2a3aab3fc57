/*
 * Posts commands as JSON on a worker thread and applies the replies on the calling thread when
 * Update runs. Service snapshots the request, the shared params and the url, then queues the
 * reply. Update drains the queue, writes any "ds" section into data stores and emits each event as
 * "OnNetEvent". Only after that does it call the request's callback.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using FC.DS;

namespace FC.Net
{
	public class ApiEndPoint
	{
		class Reply
		{
			public Request request;
			public JToken data;
			public System.Exception error;
		}

		static readonly HttpClient http_ = new HttpClient();
		Dictionary<string, object> params_ = new Dictionary<string, object>();
		/// <summary>
		/// Concurrent because worker tasks enqueue while Update dequeues.
		/// </summary>
		ConcurrentQueue<Reply> replies_ = new ConcurrentQueue<Reply>();

		public string url { get; set; }
		/// <summary>
		/// Raised in Service and lowered in Update for every reply, failed ones included.
		/// </summary>
		public int pending { get; private set; }

		public void AddData(string key, object value)
		{
			params_[key] = value;
		}

		public void DelData(string key)
		{
			params_.Remove(key);
		}

		public void Service(Request request, Action<Response> callback = null)
		{
			if (callback != null) request.callback = callback;
			JObject body = new JObject();
			body["cmd"] = request.id;
			body["data"] = request.data;
			body["params"] = JObject.FromObject(params_);
			string text = body.ToString(Newtonsoft.Json.Formatting.None);
			// Copied so that a later url change does not affect a request already in flight.
			string target = url;
			pending++;
			Facade.Instance.emitter.Emit<bool>("OnConnecting", true);
			Task.Run(async () =>
			{
				Reply r = new Reply { request = request };
				try
				{
					HttpResponseMessage msg = await http_.PostAsync(target, new StringContent(text, Encoding.UTF8, "application/json"));
					msg.EnsureSuccessStatusCode();
					r.data = JToken.Parse(await msg.Content.ReadAsStringAsync());
				}
				catch (System.Exception e)
				{
					r.error = e;
				}
				replies_.Enqueue(r);
			});
		}

		internal void Update()
		{
			while (replies_.TryDequeue(out Reply r))
			{
				pending--;
				Facade facade = Facade.Instance;
				facade.emitter.Emit<bool>("OnConnecting", false);
				// A failed request is logged and its callback is skipped.
				if (r.error != null)
				{
					Debug.LogError("request " + r.request.id + " failed: " + r.error.Message);
					continue;
				}
				Response response = new Response(r.data);
				if (response.ds != null)
				{
					foreach (JProperty p in response.ds.Properties())
					{
						DataStore ds = facade.dataStoreManager.GetDataStore(p.Name) ?? facade.dataStoreManager.CreateDataStoreJson(p.Name);
						// An empty path replaces the whole store with the sent value; a store that
						// does not exist yet is created as a JSON store.
						ds.SetValue("", p.Value);
					}
				}
				if (response.events != null)
				{
					foreach (JToken e in response.events)
					{
						facade.emitter.Emit<ResponseHead, JToken>("OnNetEvent", new ResponseHead(e), e["data"]);
					}
				}
				if (r.request.callback != null) r.request.callback(response);
			}
		}
	}
}
