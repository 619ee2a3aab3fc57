/*
 * Request carries a command id and a JSON payload; Response pulls the "ds" object and the "events"
 * array out of a reply, and ResponseHead reads an event's "id".
 */
using Newtonsoft.Json.Linq;

namespace FC.Net
{
	public class Request
	{
		public string id { get; private set; }
		public JObject data { get; private set; }
		public bool needRetry { get; set; }
		public Action<Response> callback { get; set; }

		public Request(string cmd)
		{
			id = cmd;
			data = new JObject();
		}

		public void AddData(string key, object value)
		{
			// A null value is stored as an explicit JSON null.
			data[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
		}
	}

	public class Response
	{
		public JObject ds { get; private set; }
		public JArray events { get; private set; }

		public Response(JToken reply)
		{
			// Either is null when the key is missing or holds another JSON type.
			ds = reply["ds"] as JObject;
			events = reply["events"] as JArray;
		}
	}

	public class ResponseHead
	{
		public string id { get; private set; }

		public ResponseHead(JToken reply)
		{
			id = reply.Value<string>("id");
		}
	}

	public static class NetEventsFactory
	{
		public static Request CreateRequest(string name)
		{
			return new Request(name);
		}
	}
}
