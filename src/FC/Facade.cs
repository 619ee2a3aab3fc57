/*
 * Creates the shared emitter and managers, publishes itself as the static Instance and routes
 * every "OnNetEvent" to the state manager. Update must run each frame. It drains network replies
 * before updating states, so a frame's store changes and callbacks land before OnUpdate.
 */
using Newtonsoft.Json.Linq;
using FC.DS;
using FC.Net;
using FC.State;
using FC.UI;

namespace FC
{
	public class Facade
	{
		public static Facade Instance { get; private set; }

		public EventEmitter emitter { get; private set; }
		public GameStateManager stateManager { get; private set; }
		public DataStoreManager dataStoreManager { get; private set; }
		public ScreensManager screensManager { get; private set; }
		public ApiEndPoint apiEndPoint { get; private set; }
		public bool SendDSVersion { get; set; }

		public Facade()
		{
			// Set before the managers are built; creating a later Facade replaces it.
			Instance = this;
			emitter = new EventEmitter();
			dataStoreManager = new DataStoreManager();
			screensManager = new ScreensManager();
			apiEndPoint = new ApiEndPoint();
			stateManager = new GameStateManager();
			emitter.On<ResponseHead, JToken>("OnNetEvent", stateManager.OnNetEvent);
		}

		public Request GetRequest(string cmd)
		{
			return NetEventsFactory.CreateRequest(cmd);
		}

		public void SendRequest(Request request, Action<Response> callback = null)
		{
			apiEndPoint.Service(request, callback);
		}

		public void Update()
		{
			apiEndPoint.Update();
			stateManager.Update();
		}
	}
}
